/*
 * Holds the state of one print job as a bindable object: identity and queue data, estimates for
 * build time and for model and support material, part extents, progress readings and material
 * warning flags. Each settable property stores into a private field and, only when the value
 * actually changes, raises PropertyChanged through OnPropertyChanged. It also raises the names of
 * the computed properties that read that field. The computed properties (time remaining, estimated
 * completion, material remaining and the four completion fractions) are derived from the
 * estimates, the progress readings and CompletionDateTime on every read, so they hold no state of
 * their own. DeepCopy, ReportDiffs and ToString let callers snapshot a job, describe the fields
 * that differ between two snapshots, and dump its full state as text.
 */
using System;
using System.Text;
using System.ComponentModel;

namespace Telnedex.ServiceTypes.PrinterStatus
{
    public class JobItem : INotifyPropertyChanged
    {

        /// <summary>
        /// Each property name is kept in a constant so that the setters and the dependent
        /// notifications raise exactly the string a binding listens for. Renaming a property
        /// without also renaming its constant would leave bindings listening for a name that is
        /// never raised.
        /// </summary>
        private const string NamePropertyName = "Name";
        private string name;

        private const string OwnerPropertyName = "Owner";
        private string owner;

        private const string PackListPropertyName = "PackList";
        private string packList;

        private const string CommentPropertyName = "Comment";
        private string comment;

        private const string SubmitDateTimePropertyName = "SubmitDateTime";
        private DateTime submitDateTime;

        private const string QueueIndexPropertyName = "QueueIndex";
        /// <summary>
        /// Stays null until a queue position is assigned; as a nullable Int16 it can hold positions
        /// up to 32767.
        /// </summary>
        private Int16? queueIndex = null;

        private const string EstBuildTimeMinsPropertyName = "EstBuildTimeMins";
        /// <summary>
        /// Starts at 0. TimeRemainingMins and PctCompleteTime read it directly, and with a 0
        /// estimate any non-negative elapsed time counts as fully complete.
        /// </summary>
        private int estBuildTimeMins = 0;

        private const string EstModelMaterialVolPropertyName = "EstModelMaterialVol";
        /// <summary>
        /// Estimated volumes start at 0; the material fraction properties return 0 while the
        /// matching estimate is 0 instead of dividing by it.
        /// </summary>
        private double estModelMaterialVol = 0;

        private const string EstSupportMaterialVolPropertyName = "EstSupportMaterialVol";
        private double estSupportMaterialVol = 0;

        private const string TotalLayersPropertyName = "TotalLayers";
        /// <summary>
        /// Null until the layer count is known; PctCompleteLayer treats null or 0 as no progress,
        /// which also keeps it from dividing by zero.
        /// </summary>
        private Int16? totalLayers = null;

        private const string ModelTipPropertyName = "ModelTip";
        private string modelTip;

        private const string SupportTipPropertyName = "SupportTip";
        private string supportTip;

        private const string WrittenByPropertyName = "WrittenBy";
        private string writtenBy;

        private const string ModelMaterialPropertyName = "ModelMaterial";
        private string modelMaterial;

        private const string SupportMaterialPropertyName = "SupportMaterial";
        private string supportMaterial;

        private const string MinXPropertyName = "MinX";
        private double minX = 0;

        private const string MinYPropertyName = "MinY";
        private double minY = 0;

        private const string MinZPropertyName = "MinZ";
        private double minZ = 0;

        private const string MaxXPropertyName = "MaxX";
        private double maxX = 0;

        private const string MaxYPropertyName = "MaxY";
        private double maxY = 0;

        private const string MaxZPropertyName = "MaxZ";
        private double maxZ = 0;

        private const string StartDateTimePropertyName = "StartDateTime";
        /// <summary>
        /// Only recorded, compared and printed; no computed property reads the start time.
        /// </summary>
        private DateTime? startDateTime = null;

        private const string CompletionDateTimePropertyName = "CompletionDateTime";
        /// <summary>
        /// Acts as the finished marker. Once it is non-null, EstCompletionDateTime becomes null,
        /// TimeRemainingMins drops to 0 once elapsed time has been reported, and the
        /// material-remaining values drop to 0 once consumption has been reported.
        /// </summary>
        private DateTime? completionDateTime = null;

        private const string CompletionStatusPropertyName = "CompletionStatus";
        private string completionStatus;

        private const string ElapsedBuildTimeMinsPropertyName = "ElapsedBuildTimeMins";
        /// <summary>
        /// Null means no elapsed time has been reported yet; the time-based values then fall back
        /// to the full estimate and a 0 fraction.
        /// </summary>
        private int? elapsedBuildTimeMins = null;

        /// <summary>
        /// TimeRemainingMins and EstCompletionDateTime are computed, so these names have no backing
        /// field and are raised only as side effects of the setters whose fields they read.
        /// </summary>
        private const string TimeRemainingMinsPropertyName = "TimeRemainingMins";
        private const string EstCompletionDateTimePropertyName = "EstCompletionDateTime";

        private const string ModelMaterialConsumedPropertyName = "ModelMaterialConsumed";
        /// <summary>
        /// Null until consumption is reported; once it is set, the model remaining and fraction
        /// properties switch from the bare estimate to this reading.
        /// </summary>
        private double? modelMaterialConsumed = null;

        private const string SupportMaterialConsumedPropertyName = "SupportMaterialConsumed";
        private double? supportMaterialConsumed = null;

        /// <summary>
        /// Computed from the estimate, the consumption reading and completionDateTime, so only the
        /// setters of those three fields raise these names.
        /// </summary>
        private const string ModelMaterialRemainingPropertyName = "ModelMaterialRemaining";
        private const string SupportMaterialRemainingPropertyName = "SupportMaterialRemaining";

        private const string CurrentLayerPropertyName = "CurrentLayer";
        private int? currentLayer = null;

        /// <summary>
        /// The four completion values are fractions from 0 to 1, not percentages. They are computed
        /// on read, so these names are raised only by the setters of their inputs.
        /// </summary>
        private const string PctCompleteTimePropertyName = "PctCompleteTime";
        private const string PctCompleteLayerPropertyName = "PctCompleteLayer";
        private const string PctCompleteModelMaterialPropertyName = "PctCompleteModelMaterial";
        private const string PctCompleteSupportMaterialPropertyName = "PctCompleteSupportMaterial";

        private const string ModelOOMWarningPropertyName = "ModelOOMWarning";
        /// <summary>
        /// The eight warning and changeover flags are plain state set by the caller; no computed
        /// property here reads any of them.
        /// </summary>
        private bool modelOOMWarning = false;

        private const string ModelOOMNextCartWarningPropertyName = "ModelOOMNextCartWarning";
        private bool modelOOMNextCartWarning = false;

        private const string SupportOOMWarningPropertyName = "SupportOOMWarning";
        private bool supportOOMWarning = false;

        private const string SupportOOMNextCartWarningPropertyName = "SupportOOMNextCartWarning";
        private bool supportOOMNextCartWarning = false;

        private const string ModelWillAutoChangeoverPropertyName = "ModelWillAutoChangeover";
        private bool modelWillAutoChangeover = false;

        private const string SupportWillAutoChangeoverPropertyName = "SupportWillAutoChangeover";
        private bool supportWillAutoChangeover = false;

        private const string ModelLotMismatchWarningPropertyName = "ModelLotMismatchWarning";
        private bool modelLotMismatchWarning = false;

        private const string SupportLotMismatchWarningPropertyName = "SupportLotMismatchWarning";
        private bool supportLotMismatchWarning = false;

        /// <summary>
        /// Starts with an empty handler, so the event has an invocation target even before anyone
        /// subscribes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        /// <summary>
        /// Assigns through the public setters, so each argument passes the change check and may
        /// raise PropertyChanged, while only the empty default handler is attached. Owner,
        /// PackList, Comment, WrittenBy and CompletionStatus stay null, and the nullable progress
        /// fields stay null until a status update sets them.
        /// </summary>
        public JobItem(string name, DateTime submitDateTime, int estBuildTimeMins, double estModelMaterial, double estSupportMaterial, string modelTip, string supportTip, string modelMaterial, string supportMaterial)
        {
            this.Name = name;
            this.SubmitDateTime = submitDateTime;
            this.EstBuildTimeMins = estBuildTimeMins;

            this.EstModelMaterialVol = estModelMaterial;
            this.EstSupportMaterialVol = estSupportMaterial;

            this.ModelTip = modelTip;
            this.SupportTip = supportTip;

            this.ModelMaterial = modelMaterial;
            this.SupportMaterial = supportMaterial;
        }

        ///////////// Public Properties

        public string Name
        {
            get { return name; }
            // String != compares contents, so assigning an equal string raises nothing. The same
            // guard in every setter keeps repeated refreshes with unchanged data from producing
            // notifications.
            set
            {
                if (value != name)
                {
                    name = value;
                    OnPropertyChanged(NamePropertyName);
                }
            }

        }

        public string Owner
        {
            get { return owner; }
            set
            {
                if (value != owner)
                {
                    owner = value;
                    OnPropertyChanged(OwnerPropertyName);
                }
            }
        }

        public string PackList
        {
            get { return packList; }
            set
            {
                if (value != packList)
                {
                    packList = value;
                    OnPropertyChanged(PackListPropertyName);
                }
            }

        }

        public string Comment
        {
            get { return comment; }
            set
            {
                if (value != comment)
                {
                    comment = value;
                    OnPropertyChanged(CommentPropertyName);
                }
            }
        }

        public DateTime SubmitDateTime
        {
            get { return submitDateTime; }
            // DateTime equality compares ticks only, so a value that differs just in Kind counts
            // as unchanged and raises no notification.
            set
            {
                if (value != submitDateTime)
                {
                    submitDateTime = value;
                    OnPropertyChanged(SubmitDateTimePropertyName);
                }
            }

        }

        public Int16? QueueIndex
        {
            get { return queueIndex; }
            // Lifted nullable comparison: null to null is unchanged, while null to a value or a
            // value back to null is a change and raises the notification.
            set
            {
                if (value != queueIndex)
                {
                    queueIndex = value;
                    OnPropertyChanged(QueueIndexPropertyName);
                }
            }
        }


        public int EstBuildTimeMins
        {
            get { return estBuildTimeMins; }
            // Besides its own name, this raises the three computed values that read
            // estBuildTimeMins so bound views recompute them. Any new computed property that reads
            // this field must be added here as well.
            set
            {
                if (value != estBuildTimeMins)
                {
                    estBuildTimeMins = value;
                    OnPropertyChanged(EstBuildTimeMinsPropertyName);
                    OnPropertyChanged(TimeRemainingMinsPropertyName);
                    OnPropertyChanged(EstCompletionDateTimePropertyName);
                    OnPropertyChanged(PctCompleteTimePropertyName);

                }
            }
        }

        public double EstModelMaterialVol
        {
            get { return estModelMaterialVol; }
            // Raises the model remaining and model fraction names because both read this estimate.
            // For example, with 12.5 consumed, changing the estimate from 50 to 40 moves the
            // remaining value from 37.5 to 27.5.
            set
            {
                if (value != estModelMaterialVol)
                {
                    estModelMaterialVol = value;
                    OnPropertyChanged(EstModelMaterialVolPropertyName);
                    OnPropertyChanged(ModelMaterialRemainingPropertyName);
                    OnPropertyChanged(PctCompleteModelMaterialPropertyName);
                }
            }
        }

        public double EstSupportMaterialVol
        {
            get { return estSupportMaterialVol; }
            // Mirrors EstModelMaterialVol, for the support material.
            set
            {
                if (value != estSupportMaterialVol)
                {
                    estSupportMaterialVol = value;
                    OnPropertyChanged(EstSupportMaterialVolPropertyName);
                    OnPropertyChanged(SupportMaterialRemainingPropertyName);
                    OnPropertyChanged(PctCompleteSupportMaterialPropertyName);
                }
            }
        }

        public Int16? TotalLayers
        {
            get { return totalLayers; }
            // Only PctCompleteLayer depends on the layer total, so it is the single dependent name
            // raised.
            set
            {
                if (value != totalLayers)
                {
                    totalLayers = value;
                    OnPropertyChanged(TotalLayersPropertyName);
                    OnPropertyChanged(PctCompleteLayerPropertyName);
                }
            }
        }

        public string ModelTip
        {
            get { return modelTip; }
            set
            {
                if (value != modelTip)
                {
                    modelTip = value;
                    OnPropertyChanged(ModelTipPropertyName);
                }
            }

        }
        public string SupportTip
        {
            get { return supportTip; }
            set
            {
                if (value != supportTip)
                {
                    supportTip = value;
                    OnPropertyChanged(SupportTipPropertyName);
                }
            }
        }

        public string WrittenBy
        {
            get { return writtenBy; }
            set
            {
                if (value != writtenBy)
                {
                    writtenBy = value;
                    OnPropertyChanged(WrittenByPropertyName);
                }
            }
        }

        public string ModelMaterial
        {
            get { return modelMaterial; }
            set
            {
                if (value != modelMaterial)
                {
                    modelMaterial = value;
                    OnPropertyChanged(ModelMaterialPropertyName);
                }
            }
        }

        public string SupportMaterial
        {
            get { return supportMaterial; }
            set
            {
                if (value != supportMaterial)
                {
                    supportMaterial = value;
                    OnPropertyChanged(SupportMaterialPropertyName);
                }
            }
        }
        /// <summary>
        /// Each extent coordinate is stored and notified on its own; nothing here relates a minimum
        /// to its maximum.
        /// </summary>
        public double MinX
        {
            get { return minX; }
            set
            {
                if (value != minX)
                {
                    minX = value;
                    OnPropertyChanged(MinXPropertyName);
                }
            }
        }

        public double MinY
        {
            get { return minY; }
            set
            {
                if (value != minY)
                {
                    minY = value;
                    OnPropertyChanged(MinYPropertyName);
                }
            }
        }

        public double MinZ
        {
            get { return minZ; }
            set
            {
                if (value != minZ)
                {
                    minZ = value;
                    OnPropertyChanged(MinZPropertyName);
                }
            }
        }

        public double MaxX
        {
            get { return maxX; }
            set
            {
                if (value != maxX)
                {
                    maxX = value;
                    OnPropertyChanged(MaxXPropertyName);
                }
            }
        }

        public double MaxY
        {
            get { return maxY; }
            set
            {
                if (value != maxY)
                {
                    maxY = value;
                    OnPropertyChanged(MaxYPropertyName);
                }
            }
        }

        public double MaxZ
        {
            get { return maxZ; }
            set
            {
                if (value != maxZ)
                {
                    maxZ = value;
                    OnPropertyChanged(MaxZPropertyName);
                }
            }
        }

        public DateTime? StartDateTime
        {
            get { return startDateTime; }
            // Raises only its own name because no computed property reads the start time.
            set
            {
                if (value != startDateTime)
                {
                    startDateTime = value;
                    OnPropertyChanged(StartDateTimePropertyName);
                }
            }
        }

        public DateTime? CompletionDateTime
        {
            get { return completionDateTime; }
            // Setting or clearing the completion time changes every value that tests
            // completionDateTime, so all of them are raised with the completion name.
            // PctCompleteTime is included because it reads TimeRemainingMins.
            set
            {
                if (value != completionDateTime)
                {
                    completionDateTime = value;
                    OnPropertyChanged(CompletionDateTimePropertyName);
                    OnPropertyChanged(EstCompletionDateTimePropertyName);
                    OnPropertyChanged(TimeRemainingMinsPropertyName);
                    OnPropertyChanged(ModelMaterialRemainingPropertyName);
                    OnPropertyChanged(SupportMaterialRemainingPropertyName);
                    OnPropertyChanged(PctCompleteTimePropertyName);
                }
            }
        }

        public string CompletionStatus
        {
            get { return completionStatus; }
            // Free text stored as given; it does not influence any computed progress value.
            set
            {
                if (value != completionStatus)
                {
                    completionStatus = value;
                    OnPropertyChanged(CompletionStatusPropertyName);
                }
            }
        }

        public int? ElapsedBuildTimeMins
        {
            get { return elapsedBuildTimeMins; }
            // Raises the time-derived names. EstCompletionDateTime also depends on DateTime.Now,
            // so between elapsed updates it is not re-notified even though its value moves with
            // the clock.
            set
            {
                if (value != elapsedBuildTimeMins)
                {
                    elapsedBuildTimeMins = value;
                    OnPropertyChanged(ElapsedBuildTimeMinsPropertyName);
                    OnPropertyChanged(TimeRemainingMinsPropertyName);
                    OnPropertyChanged(EstCompletionDateTimePropertyName);
                    OnPropertyChanged(PctCompleteTimePropertyName);
                }
            }
        }

        /// <summary>
        /// Checks run in order. With no elapsed reading, it returns the full estimate even if a
        /// completion time is set. A recorded completion returns 0, and an overrun returns 0 rather
        /// than a negative number. Otherwise it returns the difference. Example: an estimate of 120
        /// with 45 elapsed gives 75; an estimate of 120 with 130 elapsed gives 0.
        /// </summary>
        public int TimeRemainingMins
        {
            get
            {
                if (elapsedBuildTimeMins == null)
                    return estBuildTimeMins;

                if (completionDateTime != null)
                    return 0;

                if (elapsedBuildTimeMins.Value > estBuildTimeMins)
                    return 0;

                return estBuildTimeMins - elapsedBuildTimeMins.Value;

            }
        }

        /// <summary>
        /// Null once the job has completed. Otherwise it is the current local time plus
        /// TimeRemainingMins, so two reads a minute apart differ by a minute unless a setter
        /// changed the inputs. Before any elapsed reading, it projects the whole estimate from now.
        /// </summary>
        public DateTime? EstCompletionDateTime
        {
            get
            {
                if (completionDateTime != null)
                    return null;

                return DateTime.Now.AddMinutes(TimeRemainingMins);
            }
        }
        public double? ModelMaterialConsumed
        {
            get { return modelMaterialConsumed; }
            // Raises the remaining and fraction names for model material, both of which read this
            // reading.
            set
            {
                if (value != modelMaterialConsumed)
                {
                    modelMaterialConsumed = value;
                    OnPropertyChanged(ModelMaterialConsumedPropertyName);
                    OnPropertyChanged(ModelMaterialRemainingPropertyName);
                    OnPropertyChanged(PctCompleteModelMaterialPropertyName);
                }
            }
        }
        public double? SupportMaterialConsumed
        {
            get { return supportMaterialConsumed; }
            // Raises the support remaining and support fraction names, which are derived from this
            // reading.
            set
            {
                if (value != supportMaterialConsumed)
                {
                    supportMaterialConsumed = value;
                    OnPropertyChanged(SupportMaterialConsumedPropertyName);
                    OnPropertyChanged(SupportMaterialRemainingPropertyName);
                    OnPropertyChanged(PctCompleteSupportMaterialPropertyName);
                }
            }
        }

        /// <summary>
        /// Order matters. Without a consumption reading, the full estimate is returned even for a
        /// completed job. With one, a recorded completion or consumption at or above the estimate
        /// gives 0, so the result never goes negative. Example: an estimate of 50.0 with 12.5
        /// consumed gives 37.5.
        /// </summary>
        public double ModelMaterialRemaining
        {
            get
            {
                if (modelMaterialConsumed == null)
                    return estModelMaterialVol;

                if (completionDateTime != null)
                    return 0;

                if (modelMaterialConsumed.Value >= estModelMaterialVol)
                    return 0;

                return estModelMaterialVol - modelMaterialConsumed.Value;

            }
        }

        /// <summary>
        /// Same rule as ModelMaterialRemaining, applied to the support fields.
        /// </summary>
        public double SupportMaterialRemaining
        {
            get
            {
                if (supportMaterialConsumed == null)
                    return estSupportMaterialVol;

                if (completionDateTime != null)
                    return 0;


                if (supportMaterialConsumed.Value >= estSupportMaterialVol)
                    return 0;

                return estSupportMaterialVol - supportMaterialConsumed.Value;
            }
        }

        public int? CurrentLayer
        {
            get { return currentLayer; }
            // Raises PctCompleteLayer, the only value derived from the current layer.
            set
            {
                if (value != currentLayer)
                {
                    currentLayer = value;
                    OnPropertyChanged(CurrentLayerPropertyName);
                    OnPropertyChanged(PctCompleteLayerPropertyName);
                }
            }
        }

        /// <summary>
        /// A fraction from 0 to 1. No elapsed reading gives 0. Elapsed time at or past the estimate
        /// gives 1, which also covers a 0 estimate before the division. A completed job gives 1
        /// through TimeRemainingMins returning 0. Example: 30 of 120 minutes gives 0.25.
        /// </summary>
        public double PctCompleteTime
        {
            get
            {
                if (elapsedBuildTimeMins == null)
                    return 0;

                if (elapsedBuildTimeMins.Value >= estBuildTimeMins)
                    return 1;

                if (TimeRemainingMins == 0)
                    return 1;

                // Both operands are cast to double so the division is not integer division, which
                // would truncate 30/120 to 0.
                return ((double)elapsedBuildTimeMins.Value / (double)estBuildTimeMins);
            }
        }

        /// <summary>
        /// A null on either side or a total of 0 gives 0, which avoids division by zero; at or past
        /// the total the value is capped at 1. Example: layer 150 of 600 gives 0.25.
        /// </summary>
        public double PctCompleteLayer
        {
            get
            {
                if (currentLayer == null || totalLayers == null || totalLayers.Value == 0)
                    return 0;

                // Comparing an int with an Int16? lifts the comparison; totalLayers is already
                // known to be non-null here.
                if (currentLayer.Value >= totalLayers)
                    return 1;

                return ((double)currentLayer.Value / (double)totalLayers.Value);
            }
        }

        /// <summary>
        /// Unlike ModelMaterialRemaining, this ignores completionDateTime, so a finished job that
        /// used less than its estimate reports below 1. A 0 estimate gives 0 rather than dividing,
        /// and consumption at or above the estimate caps at 1. Example: 12.5 of 50.0 gives 0.25.
        /// </summary>
        public double PctCompleteModelMaterial
        {
            get
            {
                if (modelMaterialConsumed == null || estModelMaterialVol == 0)
                    return 0;

                if (modelMaterialConsumed.Value >= estModelMaterialVol)
                    return 1;

                return (modelMaterialConsumed.Value / estModelMaterialVol);
            }
        }

        /// <summary>
        /// Same rule as PctCompleteModelMaterial, applied to the support fields.
        /// </summary>
        public double PctCompleteSupportMaterial
        {
            get
            {
                if (supportMaterialConsumed == null || estSupportMaterialVol == 0)
                    return 0;

                if (supportMaterialConsumed.Value >= estSupportMaterialVol)
                    return 1;

                return (supportMaterialConsumed.Value / estSupportMaterialVol);
            }
        }

        public bool ModelOOMWarning
        {
            get { return modelOOMWarning; }
            // Flag setters raise only their own names because nothing here derives from the flags.
            set
            {
                if (value != modelOOMWarning)
                {
                    modelOOMWarning = value;
                    OnPropertyChanged(ModelOOMWarningPropertyName);
                }
            }
        }

        public bool ModelOOMNextCartWarning
        {
            get { return modelOOMNextCartWarning; }
            set
            {
                if (value != modelOOMNextCartWarning)
                {
                    modelOOMNextCartWarning = value;
                    OnPropertyChanged(ModelOOMNextCartWarningPropertyName);
                }
            }
        }

        public bool SupportOOMWarning
        {
            get { return supportOOMWarning; }
            set
            {
                if (value != supportOOMWarning)
                {
                    supportOOMWarning = value;
                    OnPropertyChanged(SupportOOMWarningPropertyName);
                }
            }
        }

        public bool SupportOOMNextCartWarning
        {
            get { return supportOOMNextCartWarning; }
            set
            {
                if (value != supportOOMNextCartWarning)
                {
                    supportOOMNextCartWarning = value;
                    OnPropertyChanged(SupportOOMNextCartWarningPropertyName);
                }
            }
        }

        public bool ModelWillAutoChangeover
        {
            get { return modelWillAutoChangeover; }
            set
            {
                if (value != modelWillAutoChangeover)
                {
                    modelWillAutoChangeover = value;
                    OnPropertyChanged(ModelWillAutoChangeoverPropertyName);
                }
            }
        }

        public bool SupportWillAutoChangeover
        {
            get { return supportWillAutoChangeover; }
            set
            {
                if (value != supportWillAutoChangeover)
                {
                    supportWillAutoChangeover = value;
                    OnPropertyChanged(SupportWillAutoChangeoverPropertyName);
                }
            }
        }

        public bool ModelLotMismatchWarning
        {
            get { return modelLotMismatchWarning; }
            set
            {
                if (value != modelLotMismatchWarning)
                {
                    modelLotMismatchWarning = value;
                    OnPropertyChanged(ModelLotMismatchWarningPropertyName);
                }
            }
        }

        public bool SupportLotMismatchWarning
        {
            get { return supportLotMismatchWarning; }
            set
            {
                if (value != supportLotMismatchWarning)
                {
                    supportLotMismatchWarning = value;
                    OnPropertyChanged(SupportLotMismatchWarningPropertyName);
                }
            }
        }



        ///////////// Public Methods

        public JobItem DeepCopy()
        {
            // MemberwiseClone copies every field. Here they are all value types, nullables or
            // immutable strings, so later sets on either object do not affect the other. The
            // event's backing delegate is copied too, so handlers attached to the original at copy
            // time also receive the copy's notifications.
            JobItem ji = (JobItem)this.MemberwiseClone();
            return ji;
        }

        /// <summary>
        /// Compares the raw fields of two jobs, reading the private fields directly rather than the
        /// properties. It appends one "Label - first/second, " entry per difference in field order,
        /// with date values in square brackets. Computed properties are not compared because they
        /// derive from compared fields and, for EstCompletionDateTime, from the clock. Neither
        /// argument may be null, as the first field read would throw a NullReferenceException.
        /// </summary>
        public static string ReportDiffs(JobItem ji1, JobItem ji2)
        {
            StringBuilder s = new StringBuilder();

            // String fields are compared through ServiceLayerExtensions.StringsDiff rather than
            // !=, so its rules decide what counts as a string difference.
            if (ServiceLayerExtensions.StringsDiff(ji1.name, ji2.name))
                s.AppendFormat("Name - {0}/{1}, ", ji1.name, ji2.name);

            if (ServiceLayerExtensions.StringsDiff(ji1.owner, ji2.owner))
                s.AppendFormat("Owner - {0}/{1}, ", ji1.owner, ji2.owner);

            if (ServiceLayerExtensions.StringsDiff(ji1.packList, ji2.packList))
                s.AppendFormat("PackList - {0}/{1}, ", ji1.packList, ji2.packList);

            if (ServiceLayerExtensions.StringsDiff(ji1.comment, ji2.comment))
                s.AppendFormat("Comment - {0}/{1}, ", ji1.comment, ji2.comment);

            if (ji1.submitDateTime != ji2.submitDateTime)
                s.AppendFormat("SubmitDateTime - [{0}]/[{1}], ", ji1.submitDateTime, ji2.submitDateTime);

            // Nullable fields compare with lifted !=, and a null side formats as an empty string,
            // so a change from null to 3 reads "QueueIndex - /3, ".
            if (ji1.queueIndex != ji2.queueIndex)
                s.AppendFormat("QueueIndex - {0}/{1}, ", ji1.queueIndex, ji2.queueIndex);

            if (ji1.estBuildTimeMins != ji2.estBuildTimeMins)
                s.AppendFormat("EstBuildTimeMins - {0}/{1}, ", ji1.estBuildTimeMins, ji2.estBuildTimeMins);

            if (ji1.estModelMaterialVol != ji2.estModelMaterialVol)
                s.AppendFormat("EstModelMaterialVol - {0}/{1}, ", ji1.estModelMaterialVol, ji2.estModelMaterialVol);

            if (ji1.estSupportMaterialVol != ji2.estSupportMaterialVol)
                s.AppendFormat("EstSupportMaterialVol - {0}/{1}, ", ji1.estSupportMaterialVol, ji2.estSupportMaterialVol);

            if (ji1.totalLayers != ji2.totalLayers)
                s.AppendFormat("TotalLayers - {0}/{1}, ", ji1.totalLayers, ji2.totalLayers);

            if (ServiceLayerExtensions.StringsDiff(ji1.modelTip, ji2.modelTip))
                s.AppendFormat("ModelTip - {0}/{1}, ", ji1.modelTip, ji2.modelTip);

            if (ServiceLayerExtensions.StringsDiff(ji1.supportTip, ji2.supportTip))
                s.AppendFormat("SupportTipe - {0}/{1}, ", ji1.supportTip, ji2.supportTip);

            if (ServiceLayerExtensions.StringsDiff(ji1.writtenBy, ji2.writtenBy))
                s.AppendFormat("WrittenBy - {0}/{1}, ", ji1.writtenBy, ji2.writtenBy);

            if (ServiceLayerExtensions.StringsDiff(ji1.modelMaterial, ji2.modelMaterial))
                s.AppendFormat("ModelMaterial - {0}/{1}, ", ji1.modelMaterial, ji2.modelMaterial);

            if (ServiceLayerExtensions.StringsDiff(ji1.supportMaterial, ji2.supportMaterial))
                s.AppendFormat("SupportMaterial - {0}/{1}, ", ji1.supportMaterial, ji2.supportMaterial);

            if (ji1.minX != ji2.minX)
                s.AppendFormat("MinX - {0}/{1}, ", ji1.minX, ji2.minX);

            if (ji1.minY != ji2.minY)
                s.AppendFormat("MinY - {0}/{1}, ", ji1.minY, ji2.minY);

            if (ji1.minZ != ji2.minZ)
                s.AppendFormat("MinZ - {0}/{1}, ", ji1.minZ, ji2.minZ);

            if (ji1.maxX != ji2.maxX)
                s.AppendFormat("MaxX - {0}/{1}, ", ji1.maxX, ji2.maxX);

            if (ji1.maxY != ji2.maxY)
                s.AppendFormat("MaxY - {0}/{1}, ", ji1.maxY, ji2.maxY);

            if (ji1.maxZ != ji2.maxZ)
                s.AppendFormat("MaxZ - {0}/{1}, ", ji1.maxZ, ji2.maxZ);

            if (ji1.startDateTime != ji2.startDateTime)
                s.AppendFormat("StartDateTime - [{0}]/[{1}], ", ji1.startDateTime, ji2.startDateTime);

            if (ji1.completionDateTime != ji2.completionDateTime)
                s.AppendFormat("CompletionDateTime - [{0}]/[{1}], ", ji1.completionDateTime, ji2.completionDateTime);

            if (ServiceLayerExtensions.StringsDiff(ji1.completionStatus, ji2.completionStatus))
                s.AppendFormat("CompletionStatus - {0}/{1}, ", ji1.completionStatus, ji2.completionStatus);

            if (ji1.elapsedBuildTimeMins != ji2.elapsedBuildTimeMins)
                s.AppendFormat("ElapsedBuildTimeMins - {0}/{1}, ", ji1.elapsedBuildTimeMins, ji2.elapsedBuildTimeMins);

            if (ji1.modelMaterialConsumed != ji2.modelMaterialConsumed)
                s.AppendFormat("ModelMaterialConsumed - {0}/{1}, ", ji1.modelMaterialConsumed, ji2.modelMaterialConsumed);

            if (ji1.supportMaterialConsumed != ji2.supportMaterialConsumed)
                s.AppendFormat("SupportMaterialConsumed - {0}/{1}, ", ji1.supportMaterialConsumed, ji2.supportMaterialConsumed);

            if (ji1.currentLayer != ji2.currentLayer)
                s.AppendFormat("CurrentLayer - {0}/{1}, ", ji1.currentLayer, ji2.currentLayer);

            // The explicit ToString() calls produce the same True/False text that the other flag
            // entries get from formatting.
            if (ji1.modelOOMWarning != ji2.modelOOMWarning)
                s.AppendFormat("ModelOOMWarning - {0}/{1}, ", ji1.modelOOMWarning.ToString(), ji2.modelOOMWarning.ToString());

            if (ji1.modelOOMNextCartWarning != ji2.modelOOMNextCartWarning)
                s.AppendFormat("ModelOOMNextCartWarning - {0}/{1}, ", ji1.modelOOMNextCartWarning, ji2.modelOOMNextCartWarning);

            if (ji1.supportOOMWarning != ji2.supportOOMWarning)
                s.AppendFormat("SupportOOMWarning - {0}/{1}, ", ji1.supportOOMWarning, ji2.supportOOMWarning);

            if (ji1.supportOOMNextCartWarning != ji2.supportOOMNextCartWarning)
                s.AppendFormat("SupportOOMNextCartWarning - {0}/{1}, ", ji1.supportOOMNextCartWarning, ji2.supportOOMNextCartWarning);

            if (ji1.modelWillAutoChangeover != ji2.modelWillAutoChangeover)
                s.AppendFormat("ModelWillAutoChangeover - {0}/{1}, ", ji1.modelWillAutoChangeover, ji2.modelWillAutoChangeover);

            if (ji1.supportWillAutoChangeover != ji2.supportWillAutoChangeover)
                s.AppendFormat("SupportWillAutoChangeover - {0}/{1}, ", ji1.supportWillAutoChangeover, ji2.supportWillAutoChangeover);

            if (ji1.modelLotMismatchWarning != ji2.modelLotMismatchWarning)
                s.AppendFormat("ModelLotMismatchWarning - {0}/{1}, ", ji1.modelLotMismatchWarning, ji2.modelLotMismatchWarning);

            if (ji1.supportLotMismatchWarning != ji2.supportLotMismatchWarning)
                s.AppendFormat("SupportLotMismatchWarning - {0}/{1}, ", ji1.supportLotMismatchWarning, ji2.supportLotMismatchWarning);

            // Returns null, not an empty string, when nothing differs, so callers must test for
            // null. Every entry ends with ", ", so a non-empty result carries that trailing
            // separator. For example, if a build estimate of 120 versus 90 is the only difference
            // reported, the result is "EstBuildTimeMins - 120/90, ".
            if (s.Length > 0)
            {
                return s.ToString();
            }

            else
                return null;
        }

        public override String ToString()
        {
            // Builds a multi-line dump with stored fields first, then computed values read through
            // their properties, so TimeRemainingMins and EstCompletionDateTime reflect the clock
            // at the moment of the call. The last four groups are appended without line breaks, so
            // they share one line.
            StringBuilder sb = new StringBuilder($"JobItem.  Name=[{this.name}]");

            sb.AppendFormat(", SubmitDateTime=[{0}]", submitDateTime);
            sb.AppendFormat(", EstBuildTimeMins=[{0}]", estBuildTimeMins);
            sb.AppendFormat(", EstModelMaterialVol=[{0}]", estModelMaterialVol);
            sb.AppendFormat(", EstSupportMaterialVol=[{0}]", estSupportMaterialVol);
            sb.AppendFormat(", ModelTip=[{0}]", modelTip);
            sb.AppendFormat(", SupportTip=[{0}]", supportTip);
            sb.AppendFormat(", ModelMaterial=[{0}]", modelMaterial);
            sb.AppendFormat(", SupportMaterial=[{0}]", supportMaterial);
            sb.AppendLine();
            sb.AppendFormat("  Owner=[{0}]", owner);
            sb.AppendFormat(", PackList=[{0}]", packList);
            sb.AppendLine();
            sb.AppendFormat("  Comment=[{0}]", comment);
            sb.AppendFormat(", QueueIndex=[{0}]", queueIndex);
            sb.AppendFormat(", TotalLayers=[{0}]", totalLayers);
            sb.AppendFormat(", WrittenBy=[{0}]", writtenBy);
            sb.AppendLine();
            sb.AppendFormat("  MinX={0}, MinY={1}, MinZ={2}", minX, minY, minZ);
            sb.AppendFormat(", MaxX={0}, MaxY={1}, MaxZ={2}", maxX, maxY, maxZ);
            sb.AppendLine();
            // Reading TimeRemainingMins here runs the property's branch logic, so a job with no
            // elapsed reading shows its full estimate.
            sb.AppendFormat("  StartDateTime=[{0}], ElapsedBuildTimeMins=[{1}], TimeRemainingMins=[{2}]", startDateTime, elapsedBuildTimeMins, TimeRemainingMins);
            sb.AppendLine();
            sb.AppendFormat("  EstCompletionDateTime=[{0}], CompletionDateTime[{1}], ModelMaterialConsumed=[{2}], SupportMaterialConsumed=[{3}]", EstCompletionDateTime, CompletionDateTime, ModelMaterialConsumed, SupportMaterialConsumed);
            sb.AppendLine();
            sb.AppendFormat("  CompletionStatus=[{0}]", CompletionStatus);
            sb.AppendLine();
            sb.AppendFormat("  ModelMaterialRemaining=[{0}], SupportMaterialRemaining=[{1}]", ModelMaterialRemaining, SupportMaterialRemaining);
            sb.AppendLine();
            sb.AppendFormat("  CurrentLayer=[{0}], PctCompleteTime=[{1}], PctCompleteLayer=[{2}]", CurrentLayer, PctCompleteTime, PctCompleteLayer);
            sb.AppendLine();
            sb.AppendFormat("  PctCompleteModelMaterial=[{0}], PctCompleteSupportMaterial=[{1}]", PctCompleteModelMaterial, PctCompleteSupportMaterial);
            // The flag groups carry only a two-space prefix, no comma, so they follow the material
            // fractions directly on the same line.
            sb.AppendFormat("  ModelOOMWarning=[{0}], SupportOOMWarning=[{1}]", ModelOOMWarning, SupportOOMWarning);
            sb.AppendFormat("  ModelWillAutoChangeover=[{0}], SupportWillAutoChangeover=[{1}]", ModelWillAutoChangeover, SupportWillAutoChangeover);
            sb.AppendFormat("  ModelLotMismatchWarning=[{0}], SupportLotMismatchWarning=[{1}]", ModelLotMismatchWarning, SupportLotMismatchWarning);
            return sb.ToString();
        }

        /// <summary>
        /// Creates a new PropertyChangedEventArgs for each call and invokes every subscriber
        /// synchronously on the calling thread. Handlers therefore run inside the setter, one
        /// dependent name after another, before the setter returns.
        /// </summary>
        private void OnPropertyChanged(string prop)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
    }


}
