/*
 * Holds a schedule gap as a start time and a duration in a CSLA business object. The setters
 * assign the fields directly without calling PropertyHasChanged, so changing Start or Duration
 * does not mark the object dirty.
 */
using System;
using Csla;

namespace OBDAVIA.Library
{
	/// <summary>
	/// A gap in a schedule, given by its start and duration. 
	/// </summary>
	[Serializable()]
	public class ScheduleGap : BusinessBase<ScheduleGap>
	{
		private System.DateTime gapStart;
		private TimeSpan gapDuration;

		#region Constructors

        public ScheduleGap(System.DateTime start, TimeSpan duration)
        {
            gapStart = start;
            gapDuration = duration;
        }

		private ScheduleGap()
		{}
		#endregion // Constructors
		
		#region Properties

        protected override object GetIdValue()
        {
            return string.Empty;
        }

        public System.DateTime Start
        {
            get { return gapStart; }
            set { gapStart = value; }
        }	
       
        public TimeSpan Duration
        {
            get { return gapDuration; }
            set { gapDuration = value; }
        }	

		#endregion // Properties
	}
}
