/*
 * Reads cassette status text into CassetteStatus values and ranks those values by activity. Parse
 * matches the text case-insensitively with all spaces removed. MoreActive compares the members'
 * underlying numbers, so the declaration order of the enum is the ranking.
 */
using System;

namespace Telnedex
{
   /// <summary>
   /// Cassette active status
   /// </summary>
   public enum CassetteStatus
   {
      // Unknown and the is* states (reported when a cassette is absent or out of place) rank
      // below every working state in MoreActive.
      Unknown, isNotPresent, isEjected, isInLimbo, isInZone2,
      /// <summary>
      /// The ranking runs upward from Idle (5) to UnloadWarming (13), so moving or inserting a
      /// member changes MoreActive results.
      /// </summary>
      Idle, Active, Loaded, NotLoaded, Empty, LoadWarming, Loading, Unloading,
      UnloadWarming
   }

   public static class CassetteStatusExtensions
   {
      public static CassetteStatus Parse(string status)
      {
         // Stripping spaces lets "Not Loaded" reach the notloaded case. A null status throws here
         // and text matching no case throws below, so Parse never returns Unknown.
         switch(status.ToLower().Replace(" ", string.Empty))
         {
            case "active":
               return CassetteStatus.Active;
            case "loaded":
               return CassetteStatus.Loaded;
            case "notloaded":
            case "":
               return CassetteStatus.NotLoaded;
            case "idle":
               return CassetteStatus.Idle;
            case "empty":
               return CassetteStatus.Empty;
            case "loadwarming":
               return CassetteStatus.LoadWarming;
            case "loading":
               return CassetteStatus.Loading;
            case "unloading":
               return CassetteStatus.Unloading;
            case "unloadwarming":
               return CassetteStatus.UnloadWarming;
            case "isnotpresent":
               return CassetteStatus.isNotPresent;
            case "isejected":
               return CassetteStatus.isEjected;
            case "isinlimbo":
               return CassetteStatus.isInLimbo;
            case "isinzone2":
               return CassetteStatus.isInZone2;
            default:
               throw new ApplicationException(
                  string.Format("Unrecognized cassette status in Parse method: [{0}]", status));
         }
      }

      public static bool MoreActive(this CassetteStatus stat1, CassetteStatus stat2)
      {
         // The comparison is strictly greater, so equal states give false; for example, Loading
         // (11) against Active (6) gives true.
         return stat1 > stat2;
      }
   }
}
