using System;

namespace Telnedex
{
   /// <summary>
   /// Cassette active status
   /// </summary>
   public enum CassetteStatus
   {
      Idle, Active, Loaded, NotLoaded, Empty, LoadWarming, Loading, Unloading,
      UnloadWarming
   }

   public static class CassetteStatusExtensions
   {
      public static CassetteStatus Parse(string status)
      {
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
            default:
               throw new ApplicationException(
                  string.Format("Unrecognized cassette status in Parse method: [{0}]", status));
         }
      }

      public static bool MoreActive(this CassetteStatus stat1, CassetteStatus stat2)
      {
         return stat1 > stat2;
      }
   }
}
