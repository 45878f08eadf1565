using System.Collections;

namespace Telnedex
{
   /// <summary>
   /// What a printer is: its type, the model string its UDN starts with, the label shown for it,
   /// its build envelope and the print settings it allows.
   /// </summary>
   public class PrinterGender
   {
      public PrinterTypes Type { get; private set; }
      public string Model { get; private set; }
      public string TypeLabel { get; private set; }
      public BuildEnvelope Envelope { get; set; }

      /// <summary>
      /// Settings lists filled by the service layer (their item types live there).
      /// </summary>
      public IEnumerable ValidSupportStyles { get; set; }
      public object DefaultSupportStyle { get; set; }
      public IEnumerable ValidPartInteriorStyles { get; set; }
      public object DefaultPartInteriorStyle { get; set; }
      public IEnumerable ValidSliceHeights { get; set; }
      public object DefaultSliceHeight { get; set; }

      public static PrinterGender FromPrinterType(PrinterTypes type)
      {
         string model = type.ToUnmString();
         return new PrinterGender { Type = type, Model = model, TypeLabel = model };
      }
   }
}
