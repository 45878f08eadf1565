/*
 * Converts printer type values to and from their text names. The type 200mc is written _200mc,
 * since a C# identifier cannot start with a digit. ToUnmString strips the underscore, and both
 * string-taking methods add it back before matching names.
 */
using System;
using System.Collections.Generic;

namespace Telnedex
{
   /// <summary>
   /// Types of printers (product lines)
   /// </summary>
   public enum PrinterTypes { kaia, kai, hana, kaila, paia, molokai, lanai, 
      kapalua, mala, maui, _200mc, quantum, caesara, caesarb,
      caesarc, caesarx, lornedorreplicator, kiyo, lahaina,
      Connex, AF2, Solo, Unknown, F900, F9002, F360MC, F360MC2 }

   public static class PrinterTypesExtensions
   {
      public static string ToUnmString(this PrinterTypes type)
      {
         string unmString = type.ToString();
         if(unmString[0] == '_')
            unmString = unmString.Substring(1, unmString.Length-1);
         return unmString;
      }

      public static PrinterTypes Parse(string printerType)
      {
         // Unrecognized or wrongly cased text is not treated as an error here; it leaves the
         // result at hana.
         PrinterTypes pt = PrinterTypes.hana;
         if(printerType == "200mc") printerType = "_200mc";
         if(Enum.IsDefined(typeof(PrinterTypes), printerType))
            pt = (PrinterTypes)Enum.Parse(typeof(PrinterTypes), printerType, ignoreCase: false);
         return pt;
      }

      public static bool PrinterTypeInDictionary(string printerType, IDictionary<PrinterTypes, string> dictionary)
      {
         if(printerType == "200mc") printerType = "_200mc";
         bool inTable;
         // Unlike Parse, an unrecognized name gives false instead of a default type.
         if(!Enum.IsDefined(typeof(PrinterTypes), printerType))
         {
            inTable = false;
         }
         else
         {
            PrinterTypes pt = (PrinterTypes)Enum.Parse(typeof(PrinterTypes), printerType, ignoreCase: false);
            inTable = dictionary.ContainsKey(pt);
         }
         return inTable;
      }
   }

}
