/*
 * Carries the Job that a selection event refers to; it is set by the constructor and is read-only
 * afterward.
 */
using System;
using OBDAVIA.Library;

namespace OBDAVIA.UI.ILog {
    public class JobSelectedEventArgs : EventArgs {
        private Job job;

        public JobSelectedEventArgs(Job job) {
            this.job = job;
        }
        public Job Job {
            get { return job; }
        }
    }
}
