/*
 * Converts lengths and volumes between the internal unit system and the system chosen for display.
 * A table gives, for each kind of displayed quantity, the unit of each system, and both methods
 * pick a source and a target unit from it and pass them to a UnitConverter.
 */
using Telnedex.Units;
using System;


namespace Telnedex 
{
   #region Display Units

   public static class DisplayUnits
   {
      #region Unit format string
      /// <summary>
      /// Other uses the same units as English in every entry.
      /// </summary>
      static DisplayUnitTable<DisplayUnitTypes> dut = new DisplayUnitTable<DisplayUnitTypes>()
      {
         { 
            DisplayUnitTypes.STLUnits, 
            new DisplayUnitCollection()
               { {UnitSystems.English, "in"},
                 {UnitSystems.Metric,  "mm" },
                 {UnitSystems.Other,   "in" } }
         },
         { 
            DisplayUnitTypes.MaterialVolumeUnits, 
            new DisplayUnitCollection()
               { {UnitSystems.English, "in³"},
                 {UnitSystems.Metric,  "cm³" },
                 {UnitSystems.Other,   "in³" } }
         },
         { 
            DisplayUnitTypes.SliceHeightUnits, 
            new DisplayUnitCollection()
               { {UnitSystems.English, "in"},
                 {UnitSystems.Metric,  "mm" },
                 {UnitSystems.Other,   "in" } }
         }
      };
      #endregion

      /// <summary>
      /// The conversion runs from internal to display, and dispUnits is the target unit's Name, so
      /// the text and the number always describe the same unit.
      /// </summary>
      public static void ConvertFromInternalToDisplay(UnitSystems systemDisplay, 
         DisplayUnitTypes displayUnitType, double value, out double dispValue, out string dispUnits)
      {
         Unit outsystemIn = dut[displayUnitType][UnitSystems.Internal];
         Unit inSystemOut = dut[displayUnitType][systemDisplay];

         Telnedex.Units.UnitConverter dispConvert = new Telnedex.Units.UnitConverter();
         dispValue = dispConvert.Convert(value, outsystemIn, inSystemOut); 
         dispUnits = inSystemOut.Name; 
      }

      /// <summary>
      /// Converts 1.0 from the chosen system's unit to the internal unit, which gives the internal
      /// amount that one display unit equals.
      /// </summary>
      public static double ScaleToInternal(DisplayUnitTypes displayUnitType, UnitSystems unitSystem)
      {
         Unit outsystemIn = dut[displayUnitType][unitSystem];
         Unit inSystemOut = dut[displayUnitType][UnitSystems.Internal];

         Telnedex.Units.UnitConverter dispConvert = new Telnedex.Units.UnitConverter();
         return dispConvert.Convert(1.0, outsystemIn, inSystemOut); 
      }
   }
   #endregion
}
