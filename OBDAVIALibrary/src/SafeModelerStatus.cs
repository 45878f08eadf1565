/*
 * Wraps the typed modeler status DataSet in flat read-only properties and adds job matching on top
 * of them. Most properties go through one of four internal row accessors (CurrentJob, PreviousJob,
 * ExtractedStatus, GeneralStatus), each of which returns the first row of its table or null. The
 * property then returns a field of that row or a neutral default. Job identity rests on two
 * derived keys: an integer parsed from the tail of the job name, and a queue id built from the
 * ticks of the submit time. IsCurrentJob, IsCurrentBuildingJob and GetQueueItemIndex compare the
 * keys a caller supplies with these, and fall back to the previous job in the state that
 * UsePreviousJob detects.
 */
using System;
using ModelServer.Data;

namespace OBDAVIA.Library
{
    /// <summary>
    /// Extends the ModelerStatus DataSet class with properties representing
    /// the fields in the DataSet object. This makes it easier for client
    /// code to access and display status information
    /// </summary>

    [Serializable()]
    public class SafeModelerStatus : ModelerStatus
    {
        /// <summary>
        /// Adds nothing to base construction; the properties below only read whatever rows the
        /// tables hold at the moment they are called.
        /// </summary>
        public SafeModelerStatus()
        {
        }

        /// <summary>
        /// Deserialization constructor for a Serializable DataSet-derived type. The base
        /// constructor rebuilds the tables from info, and without this overload a serialized
        /// SafeModelerStatus could not be read back.
        /// </summary>
        protected SafeModelerStatus(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }

        #region Status Read-Only Properties

        /// <summary>
        /// Each accessor reads the first row of its table and falls back to an empty string,
        /// DateTime.MinValue or 0 when that table has no rows, so a status with missing sections
        /// can still be displayed.
        /// </summary>
        public string Status
        {
            get
            {
                if (ExtractedStatus != null)
                {
                     // UsePreviousJob and IsCurrentBuildingJob compare this text exactly with
                     // "Part Done" and "Building", so any difference in case or spacing here
                     // changes how jobs are matched.
                     return ExtractedStatus.modelerState;
                }
                return(string.Empty);
            }
        }

        public string ExplanationType
        {
            get
            {
                if (ExtractedStatus != null)
                {
                    return ExtractedStatus.explanationType;
                }
                return (string.Empty);
            }
        }

        public string Explanation
        {
            get
            {
                // Unlike ExplanationType, this text comes from the General table, so one of the
                // two can be empty while the other is filled.
                if (GeneralStatus != null)
                {

                    return GeneralStatus.modelerExplanation;
                }
                return (string.Empty);
            }
        }
        
        /// <summary>
        /// Like its neighbours this falls back to an empty string when the ExtractedStatus table is
        /// empty.
        /// </summary>
        public string CurrentModelerName
        {
            get { return ExtractedStatus != null ? ExtractedStatus.currentModeler : string.Empty; }
        }

        public string PartName
        {
            get
            {
                if (ExtractedStatus != null)
                {
                    return ExtractedStatus.partName;
                }
                return (string.Empty);
            }
        }

        public DateTime StartTimeRaw
        {
            get
            {
                if (ExtractedStatus != null)
                {
                    // StartTimeRaw comes from the extracted status row; JobStartTime below reads
                    // the current job row instead.
                    return ExtractedStatus.startTimeRaw;
                }
                return (DateTime.MinValue);
            }
        }

        public string JobProgress
        {
            get
            {
                if (ExtractedStatus != null)
                {
                    return ExtractedStatus.jobProgress;
                }
                return (string.Empty);
            }
        }

        public string GenModelerStatus
        {
            get
            {
                if (GeneralStatus != null)
                {
                    // This is the General table's modelerStatus, separate from Status, which reads
                    // modelerState from the extracted status row.
                    return GeneralStatus.modelerStatus;
                }
                return (string.Empty);
            }
        }

        public DateTime ServerTime
        {
            get
            {
                if (GeneralStatus != null)
                {
                    // A DateTime.MinValue result marks a missing General row, unless the row
                    // itself holds that value.
                    return GeneralStatus.serverTime;
                }
                return (DateTime.MinValue);
            }
        }

        public string PrevJobID
        {
            get
            {
                if (PreviousJob != null)
                {
                    // Returns the stored jobId text unchanged. PreviousOBDAVIAJobID instead parses
                    // a number out of the previous job name, so the two are separate identifiers.
                    return PreviousJob.jobId;
                }
                return (string.Empty);
            }
        }

        /// <summary>
        /// Like its neighbours this falls back to an empty string when the General table is empty.
        /// </summary>
        public string CurrentModelerType
        {
            get
            {
                return GeneralStatus != null ? GeneralStatus.modelerType : string.Empty;
            }
        }

        public string CurrentJobID
        {
            get
            {
                // Any exception from reading the row's jobid is swallowed and reported as an empty
                // id.
                try
                {
                    // UsePreviousJob compares this text with "0". The empty fallback never equals
                    // it, so a missing row or a failed read keeps the previous-job fallback off.
                    return (CurrentJob == null ? string.Empty : CurrentJob.jobid);
                }
                catch
                {                   
                }
                return (string.Empty);
            }
        }

        /// <summary>
        /// Derived from the numeric suffix of the current job name; 0 means no OBDAVIA job id could be
        /// found.
        /// </summary>
        public int CurrentOBDAVIAJobID
        {
            get
            {
               // Example: a current job name ending in Job.Suffix followed by 42 gives 42; a
               // missing current row gives an empty JobName and therefore 0.
               return GetOBDAVIAJobID(JobName);
            }
        }

        public int PreviousOBDAVIAJobID
        {
            get
            {
                // IsCurrentJob consults this only when UsePreviousJob holds; with no previous row
                // it is 0 and never matches.
                return GetOBDAVIAJobID(PreviousJobName);
            }
        }

        /// <summary>
        /// The queue id is the submit time in ticks, so a job with no current row gets the ticks of
        /// DateTime.MinValue, which is "0".
        /// </summary>
        public string CurrentQueueID
        {
            get
            {
                return GetQueueID(JobSubmitTime);
            }
        }

        public string PreviousQueueID
        {
            get
            {
                // Built from PreviousJobSubmitTime the same way, so a missing previous row yields
                // "0".
                return GetQueueID(PreviousJobSubmitTime);
            }
        }


        public string JobName
        {
            get
            {
                // JobName feeds CurrentOBDAVIAJobID, and its empty fallback is what makes that id
                // 0 when there is no current row.
                if (CurrentJob != null)
                {
                    return CurrentJob.jobName;
                }
                return(string.Empty);
            }
        }

        public string PreviousJobName
        {
            get
            {
                if (PreviousJob != null)
                {
                    return PreviousJob.jobName;
                }
                return (string.Empty);
            }
        }

        public string JobOwner
        {
            get
            {
                if (CurrentJob != null)
                {
                    return CurrentJob.owner;
                }
                return (string.Empty);
            }
        }

        public DateTime JobSubmitTime
        {
            get
            {
                if (CurrentJob != null)
                {
                    // This is the source of CurrentQueueID, so the exact ticks stored here decide
                    // whether a queue row matches by queue id.
                    return CurrentJob.submitTime;
                }
                return (DateTime.MinValue);
            }
        }

        public string JobBuildTime
        {
            get
            {
                if (CurrentJob != null)
                {
                    return CurrentJob.buildTime;
                }
                return (string.Empty);
            }
        }

        public string JobEstBuildTime
        {
            get
            {
                if (CurrentJob != null)
                {
                    return CurrentJob.estimatedBuildTime;
                }
                return (string.Empty);
            }
        }

        public string JobCompletionStatus
        {
            get
            {
                if (CurrentJob != null)
                {
                    return CurrentJob.completionStatus;
                }
                return (string.Empty);
            }
        }

        /// <summary>
        /// Int32.Parse throws on an empty or non-numeric layer string; only a missing row yields 0.
        /// </summary>
        public int JobCurrentLayer
        {
            get
            {
                if (CurrentJob != null)
                {
                    return Int32.Parse(CurrentJob.currentLayer);
                }
                return (0);
            }
        }

        public int JobTotalLayers
        {
            get
            {
                if (CurrentJob != null)
                {
                    // totalLayers is parsed under the same rule as JobCurrentLayer.
                    return Int32.Parse(CurrentJob.totalLayers);
                }
                return (0);
            }
        }

        public DateTime PreviousJobSubmitTime
        {
            get
            {
                if (PreviousJob != null)
                {
                    return PreviousJob.submitTime;
                }
                return (DateTime.MinValue);
            }
        }

        public string PreviousJobBuildTime
        {
            get
            {
                if (PreviousJob != null)
                {
                    return PreviousJob.buildTime;
                }
                return (string.Empty);
            }
        }

        public string PreviousJobEstBuildTime
        {
            get
            {
                if (PreviousJob != null)
                {
                    return PreviousJob.estimatedBuildTime;
                }
                return (string.Empty);
            }
        }

        public string PreviousJobCompletionStatus
        {
            get
            {
                if (PreviousJob != null)
                {
                    return PreviousJob.completionStatus;
                }
                return (string.Empty);
            }
        }

        public int PreviousJobCurrentLayer
        {
            get
            {
                if (PreviousJob != null)
                {
                    // The previous job's layer text is parsed the same way: a missing previous row
                    // gives 0, but malformed text throws instead of returning 0.
                    return Int32.Parse(PreviousJob.currentLayer);
                }
                return (0);
            }
        }

        public int PreviousJobTotalLayers
        {
            get
            {
                if (PreviousJob != null)
                {
                    return Int32.Parse(PreviousJob.totalLayers);
                }
                return (0);
            }
        }

        public DateTime JobStartTime
        {
            get
            {
                if (CurrentJob != null)
                {
                    return CurrentJob.startTime;
                }
                return (DateTime.MinValue);
            }
        }

        public DateTime JobEndTime
        {
            get
            {
                if (CurrentJob != null)
                {
                    return CurrentJob.endTime;
                }
                return (DateTime.MinValue);
            }
        }

        public DateTime PreviousJobStartTime
        {
            get
            {
                if (PreviousJob != null)
                {
                    return PreviousJob.startTime;
                }
                return (DateTime.MinValue);
            }
        }

        public DateTime PreviousJobEndTime
        {
            get
            {
                if (PreviousJob != null)
                {
                    return PreviousJob.endTime;
                }
                return (DateTime.MinValue);
            }
        }

        public string PreviousOwner
        {
            get
            {
                if (PreviousJob != null)
                {
                    return PreviousJob.owner;
                }
                return (string.Empty);
            }
        }

        public string PartTip
        {
            get
            {
                // Part and support tips come from the General table, while the material names
                // beside them come from the extracted status row.
                if (GeneralStatus != null)
                {
                    return GeneralStatus.partTip;
                }
                return (string.Empty);
            }
        }

        public string ModelMaterial
        {
            get
            {
                if (ExtractedStatus != null)
                {
                    return ExtractedStatus.modelMaterialName;
                }
                return (string.Empty);
            }
        }

        public string SupportMaterial
        {
            get
            {
                if (ExtractedStatus != null)
                {
                    return ExtractedStatus.supportMaterialName;
                }
                return (string.Empty);
            }
        }

        public string SupportTip
        { 
            get
            {
                if (GeneralStatus != null)
                {
                    return GeneralStatus.supportTip;
                }
                return (string.Empty);
            }
        }

        public string ElapsedTime
        {
            get
            {
                if (ExtractedStatus != null)
                {
                    // This is the one accessor that converts its field: the raw jobElapsedTime
                    // text goes through GetElapsedTime, and the result is returned as it comes
                    // back.
                    return GetElapsedTime(ExtractedStatus.jobElapsedTime);
                }
                return (string.Empty);
            }
        }

        private string GetElapsedTime(string elapsedTime)
        {
            // Delegates entirely to commonnet.RaldezaUtil.LocalizeElapsedTime. Nothing here checks
            // the input first, so that helper alone decides how empty or unusual text is handled.
            return (commonnet.RaldezaUtil.LocalizeElapsedTime(elapsedTime));
        }

        public string TimeRemaining
        {
            get
            {
                if (ExtractedStatus != null)
                {
                    return ExtractedStatus.timeRemaining;
                }
                return (string.Empty);
            }
        }

        public string Layer
        {
            get
            {
                if (ExtractedStatus != null)
                {
                    // Layer is the raw text from the extracted status; the integer layer counts
                    // come from the current job row through JobCurrentLayer and JobTotalLayers.
                    return ExtractedStatus.layer;
                }
                return (string.Empty);
            }
        }

        public float ModelMaterialTotalPart 
        { 
            get
            {
                if (ExtractedStatus != null)
                {
                    // Material figures are floats taken straight from the extracted row, and 0
                    // stands both for a missing row and for a real zero reading, so callers cannot
                    // tell the two apart.
                    return ExtractedStatus.modelMatlTotalPart;
                }
                return (0);
            }
        }

        public float ModelMaterialRemainingPart
        {
            get
            {
                if (ExtractedStatus != null)
                {
                    return ExtractedStatus.modelMatlRemainingPart;
                }
                return (0);
            }
        }

        public float ModelMaterialRemainingSpool
        {
            get
            {
                if (ExtractedStatus != null)
                {
                    return ExtractedStatus.modelMatlRemainingSpool;
                }
                return (0);
            }
        }

        public float ModelMaterialConsumed
        {
            get
            {
                if (CurrentJob != null)
                {
                    // Consumed amounts come from the current job row, not from the extracted
                    // status like the total and remaining figures. They can therefore be 0 while
                    // those are set.
                    return CurrentJob.partConsumed;
                }
                return (0);
            }
        }

        public float SupportMaterialTotalPart
        {
            get
            {
                if (ExtractedStatus != null)
                {
                    return ExtractedStatus.supportMatlTotalPart;
                }
                return (0);
            }
        }

        public float SupportMaterialRemainingPart
        {
            get
            {
                if (ExtractedStatus != null)
                {
                    return ExtractedStatus.supportMatlRemainingPart;
                }
                return (0);
            }
        }

        public float SupportMaterialRemainingSpool
        {
            get
            {
                if (ExtractedStatus != null)
                {
                    return ExtractedStatus.supportMatlRemainingSpool;
                }
                return (0);
            }
        }

        public float SupportMaterialConsumed
        {
            get
            {
                if (CurrentJob != null)
                {
                    return CurrentJob.supportConsumed;
                }
                return (0);
            }
        }

        /// <summary>
        /// Throws if the modCount text is not a whole number.
        /// </summary>
        public int ModCount
        {
            get
            {
                if (GeneralStatus != null)
                {
                    return Int32.Parse(GeneralStatus.modCount);
                }
                return (0);
            }
        }

        public int QueueIndexAdjust
        {
            get
            {
                if (ExtractedStatus != null)
                {
                    // Parsed like ModCount: a missing extracted row gives 0, but malformed text
                    // throws.
                    return Int32.Parse(ExtractedStatus.queueIndexAdjust);
                }
                return (0);
            }
        }

        public string controllerCMBVersion
        {
            get
            {
                if (ExtractedStatus != null)
                {
                    return ExtractedStatus.controllerCMBVersion;
                }
                return (string.Empty);
            }
        }

        /// <summary>
        /// Only the first row counts; any further rows in these tables are ignored.
        /// </summary>
        internal MachineStatusCurrentJobRow CurrentJob
        {
            get
            {
                if (MachineStatusCurrentJob.Rows.Count != 0)
                {
                    return (MachineStatusCurrentJob[0]);
                }
                return (null);
            }
        }

        internal MachineStatusPreviousJobRow PreviousJob
        {
            get
            {
                // Uses the same first-row rule as CurrentJob, and this null is what every Previous
                // property tests before falling back.
                if (MachineStatusPreviousJob.Rows.Count != 0)
                {
                    return (MachineStatusPreviousJob[0]);
                }
                return (null);
            }
        }

        internal ExtractedStatusRow ExtractedStatus
        {
            get
            {
                // The row property shares its name with the base table property, so inside this
                // class ExtractedStatus means the first row. The base qualifier is needed to reach
                // the table itself; without it the name would point back at this row property.
                if (base.ExtractedStatus.Rows.Count != 0)
                {
                    return (base.ExtractedStatus[0]);
                }
                return (null);
            }
        }

        internal ModelerStatus.GeneralRow GeneralStatus
        {
            get
            {
                if (General.Rows.Count != 0)
                {
                    // General is the base table, and GeneralStatus hands out only its first row.
                    return (General[0]);
                }
                return (null);
            }
        }

        internal QueueItemDataTable Queue
        {
            get
            {
                // Exposes the whole QueueItem table rather than a single row; GetQueueItemIndex
                // walks every row of it.
                return (QueueItem);
            }
        }

        #endregion // Status Read-Only Properties

        #region Methods

        /// <summary>
        /// True when the machine reports "Part Done" with current job id "0" on a "quantum"
        /// modeler. In that state the finished job is the previous one, so matching falls back to
        /// it.
        /// </summary>
        public bool UsePreviousJob()
        {
            // Example: Status "Part Done", CurrentJobID "0" and CurrentModelerType "quantum" give
            // true. "part done" or a type of "Quantum" give false, because all three comparisons
            // are exact and case-sensitive.
            return (Status == "Part Done" && CurrentJobID == "0" && CurrentModelerType == "quantum");
        }

        /// <summary>
        /// A job matches by OBDAVIA job id or by queue id. A zero or negative job id, or an empty queue
        /// id, never matches on its own, so an unknown value on both sides cannot match by
        /// accident.
        /// </summary>
        public bool IsCurrentJob(int jobID, string queueID)
        {
            // The current job is tested first by job id and then by queue id, and the previous job
            // is consulted only after both fail. Example: jobID 42 with an empty queueID, against
            // a current name ending in the suffix and 7, fails both current tests. It then matches
            // if UsePreviousJob holds and the previous name ends in the suffix and 42.
            if (jobID == CurrentOBDAVIAJobID && jobID > 0)
            {
                return (true);
            }
            // CurrentQueueID is never null, so a null queueID fails the equality test before
            // Length is read.
            if (queueID == CurrentQueueID && queueID.Length > 0)
            {
                return (true);
            }
            if (UsePreviousJob())
            {
                if (jobID == PreviousOBDAVIAJobID && jobID > 0)
                {
                    return (true);
                }
                if (queueID == PreviousQueueID && queueID.Length > 0)
                {
                    return (true);
                }
            }
            return(false);
        }

        /// <summary>
        /// A job only counts as building when it matches and the modeler state is exactly
        /// "Building".
        /// </summary>
        public bool IsCurrentBuildingJob(int jobID, string queueID)
        {
            // Matching may succeed through the previous job, but the state checked is still the
            // modeler's current Status. In the "Part Done" state that enables previous-job
            // matching, this therefore returns false.
            return (IsCurrentJob(jobID, queueID)
                && Status == "Building");
        }

        public QueueItemRow GetQueueItem(int jobID, string queueID)
        {
            // A negative index means no queue row matched, and null is returned.
            int i = GetQueueItemIndex(jobID, queueID);
            if (i >= 0)
            {
                return(Queue[i]);
            }
            return (null);
        }

        /// <summary>
        /// Returns the first row that matches on either key, in table order, so a queue row
        /// matching only by queue id can be returned before a later row matching by job id.
        /// </summary>
        public int GetQueueItemIndex(int jobID, string queueID)
        {
            // Each pass parses the row's job name and formats its submit ticks, so the cost grows
            // with the length of the queue.
            for (int i = 0; i < Queue.Count; i++)
            {
                QueueItemRow row = Queue[i];
                // Each row's job id comes from its jobName through the same parser used for the
                // current job, so rows and status agree on what the number means.
                if (GetOBDAVIAJobID(row) == jobID && jobID > 0)
                {
                    return (i);
                }
                // GetQueueID(row) is never null, so a null queueID fails here without reading
                // Length.
                if (GetQueueID(row) == queueID && queueID.Length > 0)
                {
                    return (i);
                }
            }
            // -1 is the no-match signal that GetQueueItem turns into null.
            return (-1);
        }


        internal static string GetQueueID(QueueItemRow queueItemRow)
        {
            // A queue row's id is derived from its submitTime the same way CurrentQueueID is
            // derived from the current job, which is what allows the two to be compared as
            // strings.
            return (GetQueueID(queueItemRow.submitTime));
        }

        /// <summary>
        /// Ticks make the id exact to 100 ns. Example: 0001-01-01 00:00:01 gives "10000000".
        /// </summary>
        internal static string GetQueueID(DateTime submitTime)
        {
            // Formatting a long with "{0}" writes plain digits without group separators. Ticks are
            // never negative, so the result is always a non-empty digit string.
            return (string.Format("{0}", submitTime.Ticks));
        }

        internal static int GetOBDAVIAJobID(QueueItemRow queueItemRow)
        {
            // The queue row's jobName goes through the same string parser as JobName and
            // PreviousJobName.
            return GetOBDAVIAJobID(queueItemRow.jobName);
        }

        /// <summary>
        /// Reads the integer after the last occurrence of Job.Suffix. Returns 0 for a null or empty
        /// name, a missing suffix, or a tail that is not a valid Int32 such as an empty or
        /// overflowing one.
        /// </summary>
        public static int GetOBDAVIAJobID(string jobName)
        {
            // Job.Suffix is read on each call and not kept here.
            string suffix = Job.Suffix;
            if (jobName == null || jobName.Length == 0)
            {
                return (0);
            }
            // LastIndexOf makes a name that contains the suffix twice use the text after the last
            // occurrence. Example: with a suffix written as S, the name "aS1S23" yields 23.
            int index = jobName.LastIndexOf(suffix);
            if (index == -1)
            {
                return (0);
            }
            int jobID = 0;
            try
            {
                // Convert.ToInt32 on the text after the suffix; an exception leaves jobID at 0.
                jobID = Convert.ToInt32(jobName.Substring(index + suffix.Length));
            }
            catch
            {                
            }
            // A tail such as "-5" converts to -5, and the callers above treat any value not above
            // 0 as no id.
            return (jobID);
        }



        #endregion // Methods

    }
}
