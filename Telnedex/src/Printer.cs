/*
 * Holds a printer's kind, name, location and address, fixed by the constructor, plus UDN and
 * serial number, which stay settable afterwards.
 */
using System.Net;

namespace Telnedex
{
   /// <summary>
   /// A printer jobs are sent to
   /// </summary>
   public class Printer
   {
      public PrinterGender Gender { get; private set; }
      public string Name { get; private set; }
      public string Location { get; private set; }
      public IPAddress IPAddress { get; private set; }
      public string UDN { get; set; }
      public string SerialNumber { get; set; }

      public Printer(PrinterGender gender, string name, string location, IPAddress ipAddress)
      {
         this.Gender = gender;
         this.Name = name;
         this.Location = location;
         this.IPAddress = ipAddress;
      }

      public override string ToString()
      {
         // A null Gender prints an empty model, and an unset SerialNumber prints as empty text.
         return string.Format("Printer {0} ({1}) at {2}, location {3}, serial number {4}",
            Name, Gender == null ? "" : Gender.Model, IPAddress, Location, SerialNumber);
      }
   }
}
