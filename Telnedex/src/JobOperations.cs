/*
 * Names the steps of job processing and gives each step a localized label and a localized error
 * message. Several members are aliases that share a value with a main step, so a value reached
 * through any alias finds the same dictionary entry. Both lookups fall back to a marked-up name
 * for values that have no entry.
 */
using System.Collections.Generic;
using GartaDex.GlobalResources;

namespace Telnedex
{
   /// <summary>
   /// Job operations
   /// </summary>
   public enum JobOperations
   {
      UNKNOWN, DetectSupportBottom, FindInteriorArea, GenerateSupports, GenerateToolpaths,
      MergeSTLs, SaveCMBFile, Slice, SendCMB,
      // Spellings of the other parts (the job processor, the engines' progress reports)
      None = UNKNOWN, Merge = MergeSTLs, Support = GenerateSupports,
      /// <summary>
      /// Section and SupportBottom both equal DetectSupportBottom (1), so at run time they cannot
      /// be told apart from it, and ToString on that shared value may return any of these names.
      /// </summary>
      SupportBottom = DetectSupportBottom, Section = DetectSupportBottom,
      InteriorArea = FindInteriorArea, Interior = FindInteriorArea,
      GenToolpath = GenerateToolpaths, Toolpath = GenerateToolpaths,
      WriteCMB = SaveCMBFile, Serialize = SaveCMBFile, CreateCMB = SaveCMBFile,
      Send = SendCMB, CMB = SendCMB
   }

   /// <summary>
   /// The two tables below are filled once, when this class is first used, so their resource
   /// strings are read at that point. Adding an alias as a second key would throw during that
   /// initialization, because the alias duplicates an existing key.
   /// </summary>
   public static class JobOperationsExtensions
   {
      #region Localized strings
      /// <summary>
      /// Localized strings for the JobOperations
      /// </summary>
      private static Dictionary<JobOperations, string> operStringLookup =
         new Dictionary<JobOperations, string>()
         {
               { JobOperations.DetectSupportBottom, Resources.Enum_JobOp_DetSuppBott},
               { JobOperations.FindInteriorArea, Resources.Enum_JobOp_FindInt},
               { JobOperations.GenerateSupports, Resources.Enum_JobOp_SuppGen},
               { JobOperations.GenerateToolpaths, Resources.Enum_JobOp_ToolpathGen},
               { JobOperations.MergeSTLs, Resources.Enum_JobOp_MergeSTLs},
               { JobOperations.SaveCMBFile, Resources.Enum_JobOp_SaveCMB},
               { JobOperations.SendCMB, Resources.Enum_JobOp_SendCMB},
               { JobOperations.Slice, Resources.Enum_JobOp_Slicing},
               { JobOperations.UNKNOWN, "Unknown"}
         };

      /// <summary>
      /// Localized error strings for the JobOperations
      /// </summary>
      private static Dictionary<JobOperations, string> errorDuringOperation =
         new Dictionary<JobOperations, string>()
         {
            {JobOperations.DetectSupportBottom, Resources.Enum_JobOp_DetSuppBott_Error },
            {JobOperations.FindInteriorArea, Resources.Enum_JobOp_FindInt_Error },
            {JobOperations.GenerateSupports, Resources.Enum_JobOp_SuppGen_Error },
            {JobOperations.GenerateToolpaths, Resources.Enum_JobOp_ToolpathGen_Error },
            {JobOperations.MergeSTLs, Resources.Enum_JobOp_MergeSTLs_Error },
            {JobOperations.SaveCMBFile, Resources.Enum_JobOp_SaveCMB_Error },
            {JobOperations.SendCMB, Resources.Enum_JobOp_SendCMB_Error },
            {JobOperations.Slice, Resources.Enum_JobOp_Slicing_Error },
            {JobOperations.UNKNOWN, "Error."}
         };
      #endregion

      public static string ToLocalizedString(this JobOperations operation)
      {
         try
         {
            // Both tables hold all nine distinct values, so the fallback is reached only for a
            // value cast from outside the range; for example, (JobOperations)9 gives "??9??".
            return operStringLookup[operation];
         }
         catch
         {
            return string.Format("??{0}??", operation.ToString());
         }
      }

      public static string ToLocalizedErrorString(this JobOperations operation)
      {
         try
         {
            return errorDuringOperation[operation];
         }
         catch
         {
            return string.Format("??{0}??", operation.ToString());
         }
      }
   }
}
