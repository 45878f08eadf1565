/*
 * A CSLA list of ScheduleGap objects that is filled from GapMgr's in-memory store, keyed by
 * modeler name, rather than from the database.
 */
using System;
using Csla;
using OBDAVIA.Library.Data;

namespace OBDAVIA.Library
{
    /// <summary>
    /// Required to fix data mapping between our DB and VB6 code.
    /// </summary>
    [Serializable]
    public class GapsList : BusinessBindingListBase<GapsList, ScheduleGap>
    {
        public GapsList()
            : base()
        { }

        public static GapsList GetGaps(string modelerName)
        {
            return DataPortal.Fetch<GapsList>( new Criteria(modelerName) );
        }

        /// <summary>
        /// GapMgr.Gaps returns a fresh list in start-time order, or an empty one when the modeler
        /// has no stored gaps.
        /// </summary>
        private void DataPortal_Fetch(Criteria criteria)
        {
            foreach (ScheduleGap g in GapMgr.Instance.Gaps(criteria.ModelerName))
                this.Add(g);
        }

        [Serializable]
        private class Criteria
        {
            private string modelerName;

            public Criteria(string modelerName)
            {
                this.ModelerName = modelerName;
            }

            public string ModelerName
            {
                get { return modelerName; }
                set { modelerName = value; }
            }
        }
    }
}
