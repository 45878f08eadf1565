using System;
using System.Collections;

namespace ILOG.Views.Gantt.Windows.Forms {

    /// <summary>
    /// This class allows to perform a time interval change action
    /// in an animated fashion. It is used to perform a zoom-in or
    /// zoom-out action in a TimeControl. 
    /// </summary>
    internal class ZoomAnimator {

        TimeControl _timeControl;
        int _interval;

        public ZoomAnimator(TimeControl tc) {
            _timeControl = tc;
            Interval = 50;
        }

        /// <summary>
        /// The time interval (in milli seconds) between two zooms.
        /// </summary>
        public int Interval {
            get {
                return _interval;
            }
            set {
                _interval = value;
            }
        }

        /// <summary>
        /// Changes the time interval in an animated fashion. This method
        /// is blocking and returns when the animation is complete.
        /// </summary>
        public void SetTimeInterval(DateTime startTime, DateTime endTime) {
            // Zero steps means no animation: the interval is set at once and TimeLine.Adjusting is
            // left alone.
            if (_timeControl.ZoomAnimationSteps == 0) {
                _timeControl.SetTimeInterval(startTime, endTime);
                return;
            }

            // freeze auto scroll and adjust the time line
            bool adjusting = _timeControl.TimeLine.Adjusting;
            // Adjusting is held true for the whole animation and restored to its earlier value
            // afterwards. An exception thrown partway would leave it true.
            _timeControl.TimeLine.Adjusting = true;

            // compute the intervals
            ICollection intervals = CreateIntervalList(
                _timeControl.FirstVisibleTime, _timeControl.VisibleDuration,
                startTime, endTime.Subtract(startTime));

            // display the intervals, and sleep between each change
            foreach (DateTimeInterval interval in intervals) {
                // Frames are spaced so each one takes about Interval milliseconds. The time spent
                // drawing is subtracted, and no sleep happens when drawing overran.
                int t = Environment.TickCount;
                _timeControl.SetTimeInterval(interval.Start, interval.End);
                // Forces a synchronous repaint, since this loop blocks the UI thread and normal
                // painting would not run.
                _timeControl.Update();
                int sleep = Interval - (Environment.TickCount - t);
                if (sleep > 0) {
                    System.Threading.Thread.Sleep(sleep);
                }
            }

            // reset adjusting to its previous value
            _timeControl.TimeLine.Adjusting = adjusting;
        }

        /// <summary>
        /// The list ends with the exact target interval; intermediate steps move linearly and may
        /// drift by integer rounding. It is empty when the target equals the current view.
        /// </summary>
        private ICollection CreateIntervalList(DateTime oldTime, 
            TimeSpan oldDuration, DateTime newTime, TimeSpan newDuration) {
            ArrayList result = new ArrayList();
            long tStart = oldTime.Ticks;
            long tDuration = oldDuration.Ticks;
            DateTimeInterval newInterval = 
                new DateTimeInterval(newTime, newDuration);
            // tests if there is something to do
            long startDiff = newInterval.Start.Ticks - tStart;
            long durationDiff = newInterval.Duration.Ticks - tDuration;
            if (startDiff == 0 && durationDiff == 0) {
                // nothing to do
                return result;
            }
            // computes the delta step size
            int steps = _timeControl.ZoomAnimationSteps + 1;
            // because we don't want the listener to handle too long time spans
            // at a time, we check how many zoom steps are required to keep the
            // changes at a 1 percent zoom factor.
            const float precision = 0.01f; // 1 percent
            // Steps are capped so each step moves by at least one percent of the old duration.
            // Example: duration 100 h, shift 3 h, so 3/(100*0.01) gives 3 steps. A zero old
            // duration divides by zero as a float, and the cast result is then capped by Math.Min.
            int shiftSteps = 
                Math.Min(steps, (int)(Math.Abs(startDiff)/(tDuration*precision)));
            int zoomSteps = 
                Math.Min(steps, (int)(Math.Abs(durationDiff)/(tDuration*precision)));
            // At least one step, so the division below is safe and the target is still added.
            steps = Math.Max(1, Math.Max(shiftSteps, zoomSteps));
            // computes the deltas for each step
            long tSDelta = startDiff/steps;
            long tDDelta = durationDiff/steps;
            // Runs steps-1 times; the last step is the exact newInterval added afterwards.
            for (int i = 1; i < steps; i++) {
                // incrementally change the visible time bounds
                tStart += tSDelta;
                tDuration += tDDelta;
                result.Add(new DateTimeInterval(new DateTime(tStart), new TimeSpan(tDuration)));
            }
            result.Add(newInterval);
            return result;
        }

    }
}
