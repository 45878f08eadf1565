/*
 * Describes one scheduling attempt for a job and formats it as a tab-separated log line. The
 * constructor fills defaults for a first, successful attempt with an unknown color, and the public
 * setters allow changes before OutputEntry is read. The job name, modeler and ID are read from the
 * wrapped job each time they are used.
 */
using System;
using System.Text;
using OBDAVIA.Utilities.Logging;

namespace OBDAVIA.Library.AutoScheduling
{
    public class ScheduleJobLogEntry
    {
        private Job Job { get; set; }
       
        public DateTime ScheduleAttemptTime { get; set; }

        public Boolean ScheduleSuccess { get; set; }

        public int Attempt { get; set; }

        public MaterialUtil.SupportedColors Color { get; set; }

     

        public string Cmb { get; set; }
        
        public ScheduleJobLogEntry(Job scheduledJob)
        {
            this.Job = scheduledJob;
            ScheduleAttemptTime = DateTime.Now;
            ScheduleSuccess = true;
            Attempt = 1;
            Color = MaterialUtil.SupportedColors.UNKOWNN;
            // A null job throws here, because Job.JobFile is read right after the job is stored; a
            // job without a JobFile gets an empty Cmb.
            Cmb = Job.JobFile != null ? Job.JobFile.Filename : "";
        }

        public string JobName
        {
            get
            {
                return Job.Name;
            }
        }

        public string ModelerName
        {
            get
            {
                return Job.ModelerName;
            }
        }

        private string ScheduleSuccessOrFailString
        {
            get
            {
                if (!ScheduleSuccess)
                {
                    return "FAILED";
                }
                return "Success";
            }
        }

        public string OutputEntry
        {
            get
            {
                string returnString = "";
                try
                {

                        StringBuilder sb = new StringBuilder();

                        // The fields are attempt time, job name, modeler name, job ID, Success or
                        // FAILED, attempt number, color and CMB name; the time uses the current
                        // culture's default format.
                        sb.Append(string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}", ScheduleAttemptTime, Job.Name, Job.ModelerName,
                                                Job.JobID, ScheduleSuccessOrFailString, Attempt, Color, Cmb));
                        returnString = sb.ToString();
                   
                }
                catch (Exception exc)
                {
                    // On any formatting error the message is logged and the empty string is
                    // returned, so the caller gets an empty string rather than an exception.
                    Log.Write(LogLevel.ErrorsOnly, string.Format("EXCEPTION - ScheduleJobLogEntry OutputEntry Message: {0}", exc.Message));

                }
                return returnString; 
               
            }
        }
    }
}
