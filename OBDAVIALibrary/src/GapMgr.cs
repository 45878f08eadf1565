using System;
using System.Collections.Generic;
using OBDAVIA.Utilities.Logging;

namespace OBDAVIA.Library
{
    /// <summary>
    /// Process wide store of each machine's schedule gaps, keyed by machine name and ordered by gap
    /// start time; access is not synchronized.
    /// </summary>
    public class GapMgr
    {
        private Dictionary<string, SortedList<DateTime, ScheduleGap>> allGaps;

        #region Singleton
        public static readonly GapMgr Instance = new GapMgr();

        private GapMgr()
        {
            allGaps = new Dictionary<string, SortedList<DateTime, ScheduleGap>>();
        }

        #endregion

        /// <summary>
        /// This is a "temporary solution".  We want to have a list of gaps in the database,
        /// but we want the System.Scheduling object to be able to access and update those gaps
        /// without referencing the BelleRia.  As a short-term solution, we will store them
        /// locally, and load/save them as appropriate throughout the scheduling.
        /// </summary>
        /// <param name="modelerName"></param>
        /// <returns></returns>
        public GapsList GetGaps(string modelerName)
        {
            GapsList gaps = new GapsList();

            try
            {
                // GapsList.GetGaps reads from this same manager, so this returns only gaps already
                // passed to AssignGaps.
                gaps = GapsList.GetGaps(modelerName);
            }
            catch (Exception ex)
            {
                Log.Write(LogLevel.ERROR, string.Format("EXCEPTION - GapMgr.GetGaps, modeler: {0}, Message: {1}", modelerName, ex.Message));
            }

            return gaps;
        }

        public GapsList Gaps(string modelerName)
        {
            GapsList gaps = new GapsList();

            try
            {
                // An unknown name throws here and is logged, giving an empty list rather than an
                // exception.
                SortedList<DateTime, ScheduleGap> gapsDB = allGaps[modelerName];

                foreach (DateTime g in gapsDB.Keys)
                    gaps.Add(gapsDB[g]);
            }
            catch (Exception ex)
            {
                Log.Write(LogLevel.ERROR, string.Format("EXCEPTION - GapMgr.Gaps, modeler: {0}, Message: {1}", modelerName, ex.Message));
            }

            return gaps;
        }

        public void AssignGaps(string modelerName, GapsList gaps)
        {
            try
            {
                // Create new section in dictionary
                SortedList<DateTime, ScheduleGap> gapsDB = new SortedList<DateTime, ScheduleGap>();
                // Two gaps with the same start time throw on Add; the error is logged and the
                // earlier stored gaps for this machine are kept unchanged.
                foreach (ScheduleGap gap in gaps)
                    gapsDB.Add(gap.Start, gap);

                // Replaces the whole stored set for the machine rather than merging with it.
                if (allGaps.ContainsKey(modelerName))
                    allGaps[modelerName] = gapsDB;
                else
                    allGaps.Add(modelerName, gapsDB);
            }
            catch (Exception ex)
            {
                Log.Write(LogLevel.ERROR, string.Format("EXCEPTION - GapMgr.AssignGaps, modeler: {0}, Message: {1}", modelerName, ex.Message));
            }
        }
    }
}
