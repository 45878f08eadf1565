using System;

namespace OBDAVIA.Library.AutoScheduling
{
    /// <summary>
    /// A job of an automation order waiting to be scheduled again, as the text of its ".retry"
    /// file: the order folder and the job name, tab-separated (OutputEntry is what the
    /// constructor reads back).
    /// </summary>
    public class RetryEntry
    {
        public string OrderFolder { get; private set; }

        public string JobName { get; private set; }

        public RetryEntry(string content)
        {
            string[] fields = (content ?? string.Empty).Trim().Split('\t');
            OrderFolder = fields[0];
            JobName = fields.Length > 1 ? fields[1] : string.Empty;
        }

        public string OutputEntry
        {
            get { return string.Format("{0}\t{1}", OrderFolder, JobName); }
        }
    }
}
