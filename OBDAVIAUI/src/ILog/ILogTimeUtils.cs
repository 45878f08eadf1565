using System;
using ILOG.Views.Gantt;

namespace OBDAVIA.UI.ILog
{
    public class ILogTimeUtils
    {
        /// <summary>
        /// Rounds to the nearer of the snap controller's previous and next times; a tie goes to
        /// the next time. Without a snap controller the time is returned unchanged.
        /// </summary>
        public static DateTime SnapTime(ITimeIterator snapController, DateTime time)
        {
            if (snapController == null)
                return time;
            DateTime prevTime = snapController.GetPreviousTime(time);
            DateTime nextTime = snapController.GetNextTime(time);
            return (time - prevTime) < (nextTime - time) ? prevTime : nextTime;
        }
    }
}
