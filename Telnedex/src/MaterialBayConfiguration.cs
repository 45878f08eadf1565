/*
 * Derives a printer's material bay layout from its type and cassette count, and turns an enum name
 * string back into a layout. Parse checks the count first and then the type's group, so one type
 * can give either a four-canister or a two-canister layout.
 */
using System;
using System.Linq;

namespace Telnedex
{
   public enum MaterialBayConfiguration
   {
      UNKNOWN, HorizontalTwoCanister, HorizontalFourCanister, VerticalFourCanister, 
      VerticalTwoCanister, HorizontalTwoCanisterOverUnder
   }

   public static class MaterialBayConfigurationExtensions
   {
      /// <summary>
      /// Parse a MaterialBayConfiguration from a gender and #cassettes
      /// </summary>
      /// <param name="gender">Printer gender</param>
      /// <param name="numCassettes">Number of cassettes in printer</param>
      /// <returns>The MaterialBayConfiguration for a printer gender and #cassettes
      ///          (or UNKNOWN if cannot be determined)</returns>
      public static MaterialBayConfiguration Parse(PrinterTypes gender, int numCassettes)
      {
         MaterialBayConfiguration mbConfig = MaterialBayConfiguration.UNKNOWN;
         try
         {
            // Only a count of exactly 4 selects a four-canister layout; any other count, including
            // 0 or a negative number, falls into the two-canister branch.
            if(numCassettes == 4)
            {
               // This six-type list is repeated in the two-canister branch, so the two copies must
               // change together. Any other type, such as quantum, gets the vertical layout here.
               if(new PrinterTypes[]{PrinterTypes.hana, PrinterTypes.kaila, 
                  PrinterTypes.paia, PrinterTypes.molokai, PrinterTypes.kapalua,
                  PrinterTypes.lahaina}.Contains(gender))
                  mbConfig = MaterialBayConfiguration.HorizontalFourCanister;
               else
                  mbConfig = MaterialBayConfiguration.VerticalFourCanister;
            }
            else
            {  
               // Types in neither list, Unknown included, get the over-under layout; for example,
               // quantum with 2 cassettes gives VerticalTwoCanister.
               if(new PrinterTypes[]{PrinterTypes.hana, PrinterTypes.kaila, 
                  PrinterTypes.paia, PrinterTypes.molokai, PrinterTypes.kapalua,
                  PrinterTypes.lahaina}.Contains(gender))
                  mbConfig = MaterialBayConfiguration.HorizontalTwoCanister;
               else if(new PrinterTypes[]{PrinterTypes.quantum, PrinterTypes.caesara,
                  PrinterTypes.caesarb, PrinterTypes.caesarc, PrinterTypes.caesarx}.Contains(gender))
                  mbConfig = MaterialBayConfiguration.VerticalTwoCanister;
               else
                  mbConfig = MaterialBayConfiguration.HorizontalTwoCanisterOverUnder;
            }
         }
         catch
         {
            System.Diagnostics.Trace.WriteLine(string.Format("*** Exception in Telnedex.MaterialBayConfigurationExtensions.Parse for gender {0}, numCassettes={1}",
               gender, numCassettes));
         }
         return mbConfig;
      }

      public static MaterialBayConfiguration EnumStringToMaterialBayConfiguration(this string matbayString)
      {
         MaterialBayConfiguration mbConfig = MaterialBayConfiguration.UNKNOWN;
         // IsDefined with a string matches member names exactly and case-sensitively, so
         // "verticaltwocanister" or a number such as "1" gives UNKNOWN, and a null string throws.
         if(Enum.IsDefined(typeof(MaterialBayConfiguration), matbayString))
            mbConfig = (MaterialBayConfiguration)Enum.Parse(typeof(MaterialBayConfiguration), matbayString, ignoreCase: false);
         return mbConfig;
      }
   }
}
