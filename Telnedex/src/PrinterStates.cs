/*
 * Maps printer states to icon name suffixes and localized labels, and turns state text into
 * PrinterStates values. There are two parsers: ToPrinterState lowercases free-form status text and
 * looks the whole string up in a phrase table, while EnumStringToPrinterState accepts only exact
 * member names. Each lookup falls back to a default value instead of throwing when a key is
 * unknown.
 */
using System;
using System.Collections.Generic;
using GartaDex.GlobalResources;

namespace Telnedex
{
   /// <summary>
   /// Printer state values
   /// </summary>
   public enum PrinterStates
   {
      AutoChangeover, Building, Calibrating, Connecting, CoolDown, Disconnected, 
      Error, Idle, InvalidModeler, Maintenance, ModelerNeedsSetup, NA, OutOfMaterial, 
      PartDone, Pause, PendingStart, Rebooting, RecheckingModelerType, 
      /// <summary>
      /// Paused and Alert, below, share the values of Pause and Error, so they reach the same
      /// entries in every table and are not separate keys.
      /// </summary>
      UNKNOWN, Upgrade, WaitingForPart,
      // Spellings of the printer status items
      Paused = Pause, Alert = Error
   }

   /// <summary>
   /// Each of the three tables is built once, when the class is first used, and its collection
   /// initializer throws if a key appears twice. That includes adding Paused or Alert next to Pause
   /// or Error.
   /// </summary>
   public static class PrinterStatesExtensions
   {
      /// <summary>
      /// Lookup of icon name suffixes for each PrinterStates value
      /// </summary>
      private static Dictionary<PrinterStates, string> iconSuffixLookup =
         new Dictionary<PrinterStates, string>()
         {
               {PrinterStates.AutoChangeover, "Unavailable"},
               {PrinterStates.Building, "Printing"},
               {PrinterStates.Calibrating, "Unavailable"},
               {PrinterStates.Connecting, "Unavailable"},
               {PrinterStates.CoolDown, "Unavailable"},
               {PrinterStates.Disconnected, "Offline"},
               {PrinterStates.Error, "Error"},
               {PrinterStates.Idle, "Idle"},
               {PrinterStates.InvalidModeler, "Error"},
               {PrinterStates.Maintenance, "Unavailable"},
               {PrinterStates.ModelerNeedsSetup, "Error"},
               {PrinterStates.NA, ""},
               {PrinterStates.OutOfMaterial, "OOM"},
               {PrinterStates.PartDone, "PartDone"},
               {PrinterStates.Pause, "Paused"},
               {PrinterStates.PendingStart, "Idle"},
               {PrinterStates.Rebooting, "Error"},
               {PrinterStates.RecheckingModelerType, "Error"},
               {PrinterStates.UNKNOWN, "?Unknown Status?"},
               {PrinterStates.Upgrade, "Unavailable"},
               {PrinterStates.WaitingForPart, "Idle"}
         };

      /// <summary>
      /// Keys must stay lowercase, because ToPrinterState lowercases its input before the lookup,
      /// so a key containing a capital letter could never match.
      /// </summary>
      private static Dictionary<string, PrinterStates> printerStateLookup = 
         new Dictionary<string, PrinterStates>()
         {
            { "unable to establish", PrinterStates.Disconnected },
            { "unable to get", PrinterStates.Disconnected },
            { "not connected", PrinterStates.Disconnected },
            { "disconnected", PrinterStates.Disconnected },
            { "not responding", PrinterStates.Disconnected },
            { "connecting", PrinterStates.Connecting },
            { "building", PrinterStates.Building },
            { "pause", PrinterStates.Pause },
            { "upgrade", PrinterStates.Upgrade },
            { "upgrading", PrinterStates.Upgrade },
            { "rebooting", PrinterStates.Rebooting },
            { "part done", PrinterStates.PartDone },
            { "pending start", PrinterStates.PendingStart },
            { "auto changeover", PrinterStates.AutoChangeover },
            { "cooldown", PrinterStates.CoolDown },
            { "out of material", PrinterStates.OutOfMaterial },
            { "idle", PrinterStates.Idle },
            { "waiting for part", PrinterStates.WaitingForPart },
            { "maintenance", PrinterStates.Maintenance },
            { "calibrating", PrinterStates.Calibrating },
            { "invalid modeler", PrinterStates.InvalidModeler },
            { "invalid printer", PrinterStates.InvalidModeler },
            { "rechecking modeler type", PrinterStates.RecheckingModelerType },
            { "modeler needs setup", PrinterStates.ModelerNeedsSetup },
            { "error", PrinterStates.Error },
            { "error loss of position", PrinterStates.Error },
            { "", PrinterStates.NA }
         };

      /// <summary>
      /// For localization these are lookups from the PrinterStates values
      /// to localizable strings
      /// </summary>
      private static Dictionary<PrinterStates, string> stateStringLookup =
         new Dictionary<PrinterStates, string>()
         {
               {PrinterStates.AutoChangeover, Resources.PSE_State_AutoChangeover},
               {PrinterStates.Building, Resources.PSE_State_Printing},
               {PrinterStates.Calibrating, Resources.PSE_State_Calibrating},
               {PrinterStates.Connecting, Resources.PSE_State_Connecting},
               {PrinterStates.CoolDown, Resources.PSE_State_CoolDown},
               {PrinterStates.Disconnected, Resources.PSE_State_Offline},
               {PrinterStates.Error, Resources.PSE_State_Error},
               {PrinterStates.Idle, Resources.PSE_State_Idle},
               {PrinterStates.InvalidModeler, Resources.PSE_State_InvalidPrinter},
               {PrinterStates.Maintenance, Resources.PSE_State_Maintenance},
               {PrinterStates.ModelerNeedsSetup, Resources.PSE_State_PrinterNeedsSetup},
               {PrinterStates.NA, "..."},
               {PrinterStates.OutOfMaterial, Resources.PSE_State_OutOfMaterial},
               {PrinterStates.PartDone, Resources.PSE_State_PartDone},
               {PrinterStates.Pause, Resources.PSE_State_Paused},
               {PrinterStates.PendingStart, Resources.PSE_State_PendingStart},
               {PrinterStates.Rebooting, Resources.PSE_State_Rebooting},
               {PrinterStates.RecheckingModelerType, Resources.PSE_State_RecheckingType},
               {PrinterStates.UNKNOWN, Resources.PSE_State_Unknown},
               {PrinterStates.Upgrade, Resources.PSE_State_Upgrade},
               {PrinterStates.WaitingForPart, Resources.PSE_State_WaitingForPart}
         };
     
      public static string IconSuffix(this PrinterStates state)
      {
         try
         {
            // Several states share a suffix; for example, six of them give "Unavailable". A value
            // with no entry, such as one cast from an out-of-range number, returns its bare
            // ToString text, without the ?? markers that the label lookups add.
            return iconSuffixLookup[state];
         }
         catch
         {
            return string.Format("{0}", state.ToString());
         }
      }

      public static string ToLocalizedString(this PrinterStates state)
      {
         try
         {
            // Some labels differ from the member name: Building shows the printing text,
            // Disconnected shows the offline text and InvalidModeler shows the invalid-printer
            // text, while NA shows "...".
            return stateStringLookup[state];
         }
         catch
         {
            return string.Format("??{0}??", state.ToString());
         }
      }

      /// <summary>
      /// Convert a printer state as reported by the firmware into a PrinterStates enum value
      /// </summary>
      /// <param name="state">Printer state string from firmware</param>
      /// <param name="debugInfo">Printer-specific debugging info</param>
      /// <returns>The PrinterStates value for the state string or PrinterStates.UNKNOWN
      /// if there was an error in parsing.
      /// </returns>
      public static PrinterStates ToPrinterState(this string state, string debugInfo)
      {
         try
         {  
            // The whole lowercased string must equal a key, with no trimming or partial matching.
            // "Part Done" gives PartDone and "Error Loss Of Position" gives Error, but "Idle "
            // with a trailing space gives UNKNOWN. A null state throws inside the try and also
            // ends as UNKNOWN.
            return printerStateLookup[state.ToLower()];
         }
         catch
         {
            return PrinterStates.UNKNOWN;
         }
      }

      public static PrinterStates EnumStringToPrinterState(this string stateString)
      {
         PrinterStates state = PrinterStates.UNKNOWN;
         // Member names are matched exactly and case-sensitively, alias names included, so
         // "Paused" gives Pause. However, "building" and "Part Done" give UNKNOWN here even though
         // ToPrinterState accepts them.
         if(Enum.IsDefined(typeof(PrinterStates), stateString))
            state = (PrinterStates)Enum.Parse(typeof(PrinterStates), stateString, ignoreCase: false);
         return state;
      }
   }
}
