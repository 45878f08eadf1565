/*
 * Holds one printer's latest reported state as a data-contract object: job, material volumes,
 * temperatures, tip odometers, cassettes and job queue. Each setter raises PropertyChanged for its
 * property and, in many cases, for derived labels that read it. Derived text such as
 * PrinterStatusSummary, the volume labels and the estimate labels is computed on every read from
 * the stored fields and DateTime.Now. Several comparisons of different strictness decide what
 * counts as a change: Equals, EqualsDataModelSubset with its volume and temperature tolerances,
 * EqualsDataModelStateSubset with six fields, and ReportDiffs, which spells out every exact
 * difference as text. CopyFromWithoutPrinter and DeepCopy duplicate state and deep-copy the
 * cassette, queue and current-job items, while ClearAndDefaultDisconnected resets state through
 * the setters so observers are notified.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net;
using System.Runtime.Serialization;
using System.Text;
using System.Windows.Media.Imaging;

using Telnedex.ServiceTypes.GlobalResources;
using Telnedex.Units;

namespace Telnedex.ServiceTypes.PrinterStatus
{
    /// <summary>
    /// This class encapsulates a PrinterStatusItem. When any properties change, property change events are
    /// raised.
    /// Because this is a DataContract, we can't can't use the INotifyPropertyChanged() attribute -- we have to
    /// implement the interface ourselves.
    /// </summary>
    [DataContract]
    public class PrinterStatusItem : INotifyPropertyChanged, IEquatable<PrinterStatusItem>
    {
        /// <summary>
        /// Volumes within 0.01 of each other count as unchanged. A difference must be strictly
        /// greater than this before a setter stores a new remaining-material value or
        /// MatVolCloseToEqual reports a difference. Example: with 12.30 stored, an incoming 12.305
        /// differs by 0.005, so nothing is stored and no event fires; an incoming 12.32 is stored.
        /// </summary>
        const double MaterialVolumeTolerance = 0.01;
        /// <summary>
        /// Only EqualsDataModelSubset uses this, through TempCloseToEqual, for the envelope and
        /// head temperatures. The setters, Equals and ReportDiffs compare temperatures exactly. A
        /// gap of exactly 2.0, such as 210.0 against 212.0, still counts as equal.
        /// </summary>
        const double TemperatureTolerance = 2.0; // degrees C
        /// <summary>
        /// Starts with an empty handler, so raising the event needs no subscribers. Instances
        /// created by DataContractSerializer skip field initializers, which is why
        /// OnPropertyChanged still checks for null.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = (e,w) => { };

        /// <summary>
        /// Fills the displayed values from an already-parsed status report. Every assignment goes
        /// through a property setter, so any value that differs from the field default raises
        /// notifications, but only to the empty default handler, because nothing can have
        /// subscribed yet. StatusExplanation and ExplanationType are not set here and stay null,
        /// unlike in the shorter constructor.
        /// </summary>
        public PrinterStatusItem(PrinterTypes printerType, string name, string location, IPAddress ipAddress,
                                 Uri image, Uri imageNoStatus, Uri imageSmall, string status, string jobName,
                                 int pctCompl, TimeSpan timeRemaining, bool willRunOut, BitmapSource jobImage,
                                 int modelRemaining, int supportRemaining, Uri oomWarningImage)
        {
            // Printer is the identity part of the item: CopyFromWithoutPrinter leaves it alone,
            // SetStatus reads its Name, and ReportDiffs hands its comparison to
            // PrinterItem.ReportDiffs.
            Printer = new PrinterItem(printerType, name, location, ipAddress);
            Image = image;
            ImageNoStatus = imageNoStatus;
            ImageSmall = imageSmall;
            // The raw status text is turned into a PrinterStates value by the ToPrinterState
            // extension. The second argument is a text naming this call site and the printer,
            // passed along with the raw text.
            Status = status.ToPrinterState("from PrinterStatusItem constructor with Printer=[" + name + "]"); 
            JobName = jobName;
            PctComplete = pctCompl;
            TimeRemaining = timeRemaining;
            WillRunOut = willRunOut;
            JobImage = jobImage;
            // The integer volumes pass through the tolerance-checked setters, so an incoming 0
            // leaves the field at its default without raising anything, because the gap is 0.
            ModelMaterialRemaining = modelRemaining;
            SupportMaterialRemaining = supportRemaining;
            OOMWarningImage = oomWarningImage;
            CurrentControllerVersion = "";

            // Cassettes and Queue expose these collections through getters only, so the instance
            // created here is the one observers see until CopyFromWithoutPrinter or DeepCopy puts
            // a new collection object in its place.
            cassettes = new ObservableCollection<CassetteItem>();
            queue = new ObservableCollection<JobItem>();
        }

        /// <summary>
        /// Builds a placeholder for a printer that has not reported yet. Status comes from an empty
        /// string, and the time, job name and explanations are blank. Material capacities stay 0,
        /// so PctModelMaterial and PctSupportMaterial return 0 through their zero-capacity branch.
        /// Fields such as ModelTip, the material types, CurrentControllerVersion and the images are
        /// left null.
        /// </summary>
        public PrinterStatusItem(PrinterTypes printerType, string name, string location, IPAddress ipAddress)
        {
            Printer = new PrinterItem(printerType, name, location, ipAddress);
            // An empty string is handed to ToPrinterState; that extension decides which state it
            // yields.
            Status = "".ToPrinterState("from PrinterStatusItem constructor (empty status) with Printer=[" +
                                       name + "]");
            TimeRemaining = new TimeSpan();
            JobName = "";
            JobImage = null;
            StatusExplanation = "";
            ExplanationType = "";

            cassettes = new ObservableCollection<CassetteItem>();
            queue = new ObservableCollection<JobItem>();
        }

        /// <summary>
        /// Is this PSI the same as the passed-in object?
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Any object that is not a PrinterStatusItem, including null, becomes null through the
            // as-cast and so compares unequal in the typed overload.
            return Equals(obj as PrinterStatusItem);
        }

        /// <summary>
        /// Is this PSI the sameas the passed-in PSI? (Used for detecting redundant change events.)
        /// </summary>
        /// <param name="psi"></param>
        /// <returns></returns>
        public bool Equals(PrinterStatusItem psi)
        {
            // A null argument returns false before any field of psi is read.
            if (psi == null)
            {
                return false;
            }

            // Two items are equal when the job, status, explanation, time remaining, bay
            // configuration, printer clock, odometers, tips, material types, setpoints and
            // temperatures match exactly, and all six material volumes lie within
            // MaterialVolumeTolerance. Nullable fields compare equal when both are null. Printer
            // identity, images, JobImageHash, WillRunOut, unit system, controller version,
            // cassettes, queue, current job, the four change warnings, IAmConfirmingRemove and the
            // status, error/pause and offline times are not compared. Two items for different
            // printers with the same readings are therefore equal.
            return  (jobName == psi.jobName) &&
                 (status == psi.status) &&
                 (pctComplete == psi.pctComplete) &&
                (statusExplanation == psi.statusExplanation) &&
                (explanationType == psi.explanationType) &&
                 (timeRemaining == psi.timeRemaining) &&
                 (materialBayConfig == psi.materialBayConfig) &&
                 (printerSystemTime == psi.printerSystemTime) &&
                 (modelTipOdometerCubicInches == psi.modelTipOdometerCubicInches) &&
                 (supportTipOdometerCubicInches == psi.supportTipOdometerCubicInches) &&
                 (buildTimeOdometerMinutes == psi.buildTimeOdometerMinutes) &&
                 (tipOdometerMinutes == psi.tipOdometerMinutes) &&
                 (modelTip == psi.modelTip) &&
                 (supportTip == psi.supportTip) &&
                 (modelMaterialType == psi.modelMaterialType) &&
                 (supportMaterialType == psi.supportMaterialType) &&
                 MatVolCloseToEqual(modelMaterialCapacity, psi.modelMaterialCapacity) &&
                 MatVolCloseToEqual(supportMaterialCapacity, psi.supportMaterialCapacity) &&
                MatVolCloseToEqual(modelMaterialRemaining, psi.modelMaterialRemaining) &&
                 MatVolCloseToEqual(supportMaterialRemaining, psi.supportMaterialRemaining) &&
                 MatVolCloseToEqual(modelMaterialRemainingPart, psi.modelMaterialRemainingPart) &&
                 MatVolCloseToEqual(supportMaterialRemainingPart, psi.supportMaterialRemainingPart) &&
                 (envelopeTemp == psi.envelopeTemp) &&
                 (envelopeSetpoint == psi.envelopeSetpoint) &&
                 (modelHeadTemp == psi.modelHeadTemp) &&
                 (modelHeadSetpoint == psi.modelHeadSetpoint) &&
                 (supportHeadTemp == psi.supportHeadTemp) &&
                 (supportHeadSetpoint == psi.supportHeadSetpoint);
        }

        /// <summary>
        /// Each backing field is paired with a constant that holds the property name sent in
        /// PropertyChanged. Constants without a field name derived values that are recomputed on
        /// read and announced only when one of their inputs changes.
        /// </summary>
        const string StatusDateTimePropertyName = "StatusDateTime";
        /// <summary>
        /// Set only through StatusDateTime or by copying; ClearAndDefaultDisconnected resets it to
        /// DateTime.MinValue.
        /// </summary>
        DateTime statusDateTime;

        const string IAmConfirmingRemovePropertyName = "IAmConfirmingRemove";
        /// <summary>
        /// Not part of Equals or either subset comparison. It is serialized, copied by
        /// CopyFromWithoutPrinter and listed by ReportDiffs.
        /// </summary>
        bool iAmConfirmingRemove;

        /// <summary>
        /// Both labels are computed from TimeRemaining and DateTime.Now, and the TimeRemaining
        /// setter raises both. No event marks the passage of time, so their text can go stale
        /// between updates while TimeRemaining stays the same.
        /// </summary>
        const string EstCompleteLabelPropertyName = "EstCompleteLabel";
        const string EstOOMLabelPropertyName = "EstOOMLabel";

        const string ImagePropertyName = "Image";
        /// <summary>
        /// Uri defines value equality for == and !=, so the setters treat a new Uri with the same
        /// address as unchanged.
        /// </summary>
        Uri image;

        const string ImageNoStatusPropertyName = "ImageNoStatus";
        Uri imageNoStatus;

        const string ImageSmallPropertyName = "ImageSmall";
        Uri imageSmall;

        const string JobImagePropertyName = "JobImage";
        BitmapSource jobImage;

        const string JobNamePropertyName = "JobName";
        /// <summary>
        /// An empty job name means no job to EstCompleteLabel and PrinterStatusSummary. The
        /// constructors and ClearAndDefaultDisconnected set "" rather than null.
        /// </summary>
        string jobName;

        const string ModelMaterialCapacityPropertyName = "ModelMaterialCapacity";
        /// <summary>
        /// Capacity, remaining and remaining-part volumes are kept in internal units. ModelVolLabel
        /// and SupportVolLabel convert only the remaining values for display.
        /// </summary>
        double modelMaterialCapacity;

        const string ModelMaterialRemainingPropertyName = "ModelMaterialRemaining";
        double modelMaterialRemaining;

        const string ModelMaterialRemainingPartPropertyName = "ModelMaterialRemainingPart";
        double modelMaterialRemainingPart;

        const string ModelMaterialTypePropertyName = "ModelMaterialType";
        string modelMaterialType;

        const string ModelVolLabelPropertyName = "ModelVolLabel";

        const string OOMWarningImagePropertyName = "OOMWarningImage";
        Uri oomWarningImage;

        const string PctCompletePropertyName = "PctComplete";
        int pctComplete;

        const string PctCompleteLabelPropertyName = "PctCompleteLabel";

        /// <summary>
        /// None of these three names has a field. They are raised by the setters of the capacity,
        /// remaining, job, completion, status, time and run-out values that the getters read.
        /// </summary>
        const string PctModelMaterialPropertyName = "PctModelMaterial";
        const string PctSupportMaterialPropertyName = "PctSupportMaterial";
        const string PrinterStatusSummaryPropertyName = "PrinterStatusSummary";

        const string StatusPropertyName = "Status";
        /// <summary>
        /// Compared by value in all equality helpers and rendered through ToLocalizedString for
        /// display.
        /// </summary>
        PrinterStates status;

        const string StatusExplanationPropertyName = "StatusExplanation";
        /// <summary>
        /// Part of Equals and EqualsDataModelSubset, while explanationType is compared only by
        /// Equals and ReportDiffs.
        /// </summary>
        string statusExplanation;

        const string ExplanationTypePropertyName = "ExplanationType";
        string explanationType;

        const string StatusStringPropertyName = "StatusString";

        const string SupportMaterialCapacityPropertyName = "SupportMaterialCapacity";
        double supportMaterialCapacity;

        const string SupportMaterialRemainingPropertyName = "SupportMaterialRemaining";
        double supportMaterialRemaining;

        const string SupportMaterialTypePropertyName = "SupportMaterialType";
        string supportMaterialType;

        const string SupportMaterialRemainingPartPropertyName = "SupportMaterialRemainingPart";
        double supportMaterialRemainingPart;

        const string SupportVolLabelPropertyName = "SupportVolLabel";

        const string TimeRemainingPropertyName = "TimeRemaining";
        TimeSpan timeRemaining;

        /// <summary>
        /// Has no property-name constant. Its setter raises only ModelVolLabel and SupportVolLabel,
        /// the two values here that are formatted from it.
        /// </summary>
        UnitSystems unitSystem;

        const string WillRunOutPropertyName = "WillRunOut";
        bool willRunOut;

        const string CurrentControllerVersionPropertyName = "CurrentControllerVersion";
        /// <summary>
        /// Set to empty by the first constructor and by ClearAndDefaultDisconnected, left null by
        /// the second constructor, and absent from every equality check.
        /// </summary>
        string currentControllerVersion;

        const string MaterialBayConfigPropertyName = "MaterialBayConfig";
        /// <summary>
        /// Compared with == in Equals and != in its setter and in ReportDiffs, so what counts as a
        /// match is decided by MaterialBayConfiguration.
        /// </summary>
        MaterialBayConfiguration materialBayConfig;

        const string PrinterSystemTimePropertyName = "PrinterSystemTime";
        /// <summary>
        /// These nullable readings start out null and are reset to null. The lifted comparisons
        /// treat two nulls as equal and a null against a value as different.
        /// </summary>
        DateTime? printerSystemTime;

        const string ModelTipOdometerCubicInchesPropertyName = "ModelTipOdometerCubicInches";
        double? modelTipOdometerCubicInches;

        const string SupportTipOdometerCubicInchesPropertyName = "supportTipOdometerCubicInches";
        double? supportTipOdometerCubicInches;

        const string BuildTimeOdometerMinutesPropertyName = "BuildTimeOdometerMinutes";
        /// <summary>
        /// Odometer readings take part in Equals and ReportDiffs but not in either subset
        /// comparison.
        /// </summary>
        int? buildTimeOdometerMinutes;

        const string TipOdometerMinutesPropertyName = "TipOdometerMinutes";
        int? tipOdometerMinutes;

        const string ModelTipPropertyName = "ModelTip";
        /// <summary>
        /// Tip values are kept as text. Every equality check compares them exactly as strings, and
        /// ClearAndDefaultDisconnected resets them to empty rather than null.
        /// </summary>
        string modelTip;

        const string SupportTipPropertyName = "SupportTip";
        string supportTip;

        const string EnvelopeTempPropertyName = "EnvelopeTemp";
        double envelopeTemp;

        const string EnvelopeSetpointPropertyName = "EnvelopeSetpoint";
        double envelopeSetpoint;

        const string ModelHeadTempPropertyName = "ModelHeadTemp";
        double modelHeadTemp;

        const string ModelHeadSetpointPropertyName = "ModelHeadSetpoint";
        double modelHeadSetpoint;

        const string SupportHeadTempPropertyName = "SupportHeadTemp";
        double supportHeadTemp;

        const string SupportHeadSetpointPropertyName = "SupportHeadSetpoint";
        double supportHeadSetpoint;

        const string CassettesPropertyName = "Cassettes";
        /// <summary>
        /// Order matters. The Match properties compare each qualifying cassette with earlier
        /// qualifying ones in this order, and ReportDiffs pairs cassettes by index.
        /// </summary>
        ObservableCollection<CassetteItem> cassettes;

        const string QueuePropertyName = "Queue";
        /// <summary>
        /// EqualsQueue and ReportDiffs compare jobs by position, so the same jobs in a different
        /// order count as a change.
        /// </summary>
        ObservableCollection<JobItem> queue;
 
        // This is set by the PrinterStatusSvc after receiving a status update through the
        // StateChangeSubscription service. We can't reliably get a job's opG file until after we've got the job's
        // state.
        const string CurrentJobPropertyName = "CurrentJob";
        JobItem currentJob;

        const string ErrorOrPauseTimePropertyName = "ErrorOrPauseTime";
        DateTime? errorOrPauseTime;

        const string OfflineDateTimePropertyName = "OfflineTime"; // server offline or printer status unknown; stored in UTC
        DateTime? offlineDateTime;

// Derived properties -----------------------------------------
        /// <summary>
        /// Remaining model material memory from oldest non-empty mat cassette.
        /// </summary>
        const string ActiveModelMaterialRemainingPropertyName = "ActiveModelMaterialRemaining";

        /// <summary>
        ///  Remaining support material memory from oldest non-empty mat cassette.
        /// </summary>
        const string ActiveSupportMaterialRemainingPropertyName = "ActiveSupportMaterialRemaining";

        /// <summary>
        /// Setters here follow one pattern: store and notify only when the value differs, so
        /// assigning the same value again raises nothing.
        /// </summary>
        [DataMember]
        public DateTime StatusDateTime
        {
            get
            {
                return statusDateTime;
            }
            set
            {
                if (value != statusDateTime)
                {
                    statusDateTime = value;
                    OnPropertyChanged(StatusDateTimePropertyName);
                }
            }
        }

        [DataMember]
        public bool IAmConfirmingRemove
        {
            get
            {
                return iAmConfirmingRemove;
            }
            set
            {
                if (value != iAmConfirmingRemove)
                {
                    iAmConfirmingRemove = value;
                    OnPropertyChanged(IAmConfirmingRemovePropertyName);
                }
            }
        }

        /// <summary>
        /// The four change-warning flags carry [DataMember] on the fields, while their properties
        /// further down carry none. CopyFromWithoutPrinter copies them and
        /// ClearAndDefaultDisconnected resets them to false.
        /// </summary>
        const string ChangeModelTipWarningPropertyName = "ChangeModelTipWarning";
        [DataMember]
        bool changeModelTipWarning;

        const string ChangeSupportTipWarningPropertyName = "ChangeSupportTipWarning";
        [DataMember]
        bool changeSupportTipWarning;

        const string ChangeModelMaterialWarningPropertyName = "ChangeModelMaterialWarning";
        [DataMember]
        bool changeModelMaterialWarning;

        const string ChangeSupportMaterialWarningPropertyName = "ChangeSupportMaterialWarning";
        [DataMember]
        bool changeSupportMaterialWarning;

        /// <summary>
        /// Get the est complete label, taking into account zero cases.
        /// </summary>
        public string EstCompleteLabel
        {
            get
            {
                // Without a job name the label is empty, whereas EstOOMLabel always builds text. A
                // null JobName passes this test, because null is not equal to "".
                if (JobName != "")
                {
                    DateTime now = DateTime.Now;
                    // Completion is the local time now plus TimeRemaining, so a negative
                    // TimeRemaining gives a time in the past.
                    var completionDateTime = now.Add(TimeRemaining);
                    var sb = new StringBuilder(String.Format("{0}:  ", Resources.PSI_EstCompl));
                    bool needComma = false;

                    // Worked example: at 10:00 PM on a Monday with 3 hours left, completion falls
                    // on the next day. The weekday is written, then ", 1:00 AM", giving the
                    // prefix, two spaces and "Tue, 1:00 AM". From 10:00 AM with 2 hours left the
                    // dates match, and only "12:00 PM" follows the prefix. The texts follow the
                    // current culture.
                    if (now.Date != completionDateTime.Date)
                    {
                        sb.AppendFormat("{0}", completionDateTime.ToString("ddd"));
                        needComma = true;       
                    }

                    // If the est comp time is six or more days away, add the month & date.
                    if (TimeRemaining.TotalHours >= 6 * 24)
                    {
                        // At 144 hours or more the completion date always differs from today, so
                        // the weekday is already present. This adds a space and the d-MMM
                        // day-month text before the comma and time. Below 144 hours only the
                        // weekday is shown.
                        sb.AppendFormat(" {0}", completionDateTime.ToString("d-MMM"));
                        needComma = true;
                    }

                    // needComma separates whatever day text was written from the clock time. When
                    // completion is today neither branch ran, and the time follows the prefix
                    // directly.
                    if (needComma)
                    {
                        sb.Append(", ");
                    }

                    // "h:mm tt" gives a 12-hour clock without a leading zero plus the designator,
                    // e.g. "9:05 PM". In cultures with no AM/PM designators the tt part is empty.
                    sb.Append(completionDateTime.ToString("h:mm tt"));
                    return sb.ToString();
                }
                
                return "";
            }
        }

        /// <summary>
        /// Gets the string to be used in the est OOM label.
        /// </summary>
        /// <returns></returns>
        public string EstOOMLabel
        {
            // Builds the same day, date and time layout as EstCompleteLabel from the same
            // TimeRemaining. It differs only in the resource prefix and in having no JobName
            // check. PrinterStatusSummary picks between the two by WillRunOut.
            get
            {
                DateTime now = DateTime.Now;
                var completionDateTime = now.Add(TimeRemaining);
                var sb = new StringBuilder(String.Format("{0}:  ", Resources.PSI_EstOOM));
                bool needComma = false;

                if (now.Date != completionDateTime.Date)
                {
                    sb.AppendFormat("{0}", completionDateTime.ToString("ddd"));
                    needComma = true;
                }

                // If the est comp time is six or more days away, add the month & date.
                if (TimeRemaining.TotalHours >= 6 * 24)
                {
                    sb.AppendFormat(" {0}", completionDateTime.ToString("d-MMM"));
                    needComma = true;
                }

                if (needComma)
                {
                    sb.Append(", ");
                }

                sb.Append(completionDateTime.ToString("h:mm tt"));
                return sb.ToString();
            }
        }

        [DataMember]
        public Uri Image
        {
            get
            {
                return image;
            }
            set
            {
                if (value != image)
                {
                    image = value;
                    OnPropertyChanged(ImagePropertyName);
                }
            }
        }

        [DataMember]
        public Uri ImageNoStatus
        {
            get
            {
                return imageNoStatus;
            }
            set
            {
                if (value != imageNoStatus)
                {
                    imageNoStatus = value;
                    OnPropertyChanged(ImageNoStatusPropertyName);
                }
            }
        }

        [DataMember]
        public Uri ImageSmall
        {
            get
            {
                return imageSmall;
            }
            set
            {
                if (value != imageSmall)
                {
                    imageSmall = value;
                    OnPropertyChanged(ImageSmallPropertyName);
                }
            }
        }

        /// <summary>
        /// JobImage compares references, so a new BitmapSource with identical pixels still counts
        /// as a change. SetJobImage assigns it only when JobImageHash differs.
        /// </summary>
        [DataMember]
        public BitmapSource JobImage
        {
            get
            {
                return jobImage;
            }
            set
            {
                if (value != jobImage)
                {
                    jobImage = value;
                    OnPropertyChanged(JobImagePropertyName);
                }
            }
        }

        // Used to detect job image changes.
        [DataMember]
        public int JobImageHash
        {
            // Auto-property with no notification. SetJobImage and ReportDiffs read it and
            // CopyFromWithoutPrinter copies it, but ClearAndDefaultDisconnected does not reset it.
            // After a clear, a SetJobImage call with the old hash therefore does nothing and
            // JobImage stays null.
            get;
            set;
        }

        [DataMember]
        public string JobName
        {
            get
            {
                return jobName;
            }
            set
            {
                // Only JobName and PrinterStatusSummary are announced. EstCompleteLabel also reads
                // JobName but gets its notification from the TimeRemaining setter.
                if (value != jobName)
                {
                    jobName = value;
                    OnPropertyChanged(JobNamePropertyName);
                    OnPropertyChanged(PrinterStatusSummaryPropertyName);
                }
            }
        }

        [DataMember]
        public double ModelMaterialCapacity
        {
            get
            {
                return modelMaterialCapacity;
            }
            set
            {
                // Capacity uses an exact comparison, unlike the remaining-material setters, so any
                // difference at all is stored and announced.
                if (value != modelMaterialCapacity)
                {
                    modelMaterialCapacity = value;
                    OnPropertyChanged(ModelMaterialCapacityPropertyName);
                    OnPropertyChanged(PctModelMaterialPropertyName);
                    OnPropertyChanged(PrinterStatusSummaryPropertyName);
                }
            }
        }

        /// <summary>
        /// Model material remaining, in internal units (cubic inches)
        /// </summary>
        [DataMember]
        public double ModelMaterialRemaining
        {
            get
            {
                return modelMaterialRemaining;
            }
            set
            {
                // Tolerance added because InfoPad is reporting varying rounding errors.
                if (Math.Abs(value - modelMaterialRemaining) > MaterialVolumeTolerance)
                {
                    modelMaterialRemaining = value;
                    // These announcements cover the label, percentage and summary that read this
                    // field. ActiveModelMaterialRemaining reads the cassettes instead and is not
                    // tied to this value.
                    OnPropertyChanged(ModelMaterialRemainingPropertyName);
                    OnPropertyChanged(ModelVolLabelPropertyName);
                    OnPropertyChanged(PctModelMaterialPropertyName);
                    OnPropertyChanged(PrinterStatusSummaryPropertyName);
                }
            }
        }

        [DataMember]
        public double ModelMaterialRemainingPart
        {
            get
            {
                return modelMaterialRemainingPart;
            }
            set
            {
                // Same tolerance rule as ModelMaterialRemaining, but only this property is
                // announced, since no derived value here reads it.
                if (Math.Abs(value - modelMaterialRemainingPart) > MaterialVolumeTolerance) // Tolerance added because InfoPad is reporting varying rounding errors.
                {
                    modelMaterialRemainingPart = value;
                    OnPropertyChanged(ModelMaterialRemainingPartPropertyName);
                }
            }
        }

        [DataMember]
        public string ModelMaterialType
        {
            get
            {
                return modelMaterialType;
            }
            set
            {
                if (value != modelMaterialType)
                {
                    modelMaterialType = value;
                    OnPropertyChanged(ModelMaterialTypePropertyName);
                }
            }
        }

        public string ModelVolLabel
        {
            get
            {
                double vol;
                string units;
                // ConvertFromInternalToDisplay yields the number and unit text for the current
                // unitSystem. Only the remaining volume is shown, not the capacity.
                DisplayUnits.ConvertFromInternalToDisplay(unitSystem, DisplayUnitTypes.Volume,
                                                          modelMaterialRemaining,
                                                          out vol, out units);
                // Metric values show up to two decimals without grouping, so 1234.567 becomes
                // "1234.57". Other systems show at most one decimal with a thousands separator,
                // giving "1,234.6". Both come after the resource label and " - ", and the
                // separators follow the current culture.
                var formatStr = unitSystem == UnitSystems.Metric ? "{0} - {1:0.##} {2}" : "{0} - {1:#,0.#} {2}";
                return String.Format(formatStr, Resources.PSI_Model, vol, units);
            }
        }

        [DataMember]
        public Uri OOMWarningImage
        {
            get
            {
                return oomWarningImage;
            }
            set
            {
                if (value != oomWarningImage)
                {
                    oomWarningImage = value;
                    OnPropertyChanged(OOMWarningImagePropertyName);
                }
            }
            
        }

        [DataMember]
        public int PctComplete
        {
            get
            {
                return pctComplete;
            }
            set
            {
                // The percentage is stored as given, with no clamping to 0–100, and
                // PctCompleteLabel formats the raw number.
                if (value != pctComplete)
                {
                    pctComplete = value;
                    OnPropertyChanged(PctCompletePropertyName);
                    OnPropertyChanged(PctCompleteLabelPropertyName);
                    OnPropertyChanged(PrinterStatusSummaryPropertyName);
                }
            }
        }

        public string PctCompleteLabel
        {
            get
            {
                // The resource text is used as a composite format with the integer as argument
                // {0}.
                return String.Format(Resources.PSI_PctComplete, PctComplete);
            }
        }

        /// <summary>
        /// Percentage of model material remaining, relative to capacity.
        /// </summary>
        public int PctModelMaterial
        {
            get
            {
                // A zero capacity returns 0 before any division, so an item with no capacity
                // reported shows 0 instead of dividing by zero.
                if (modelMaterialCapacity == 0)
                {
                    return 0;
                }
                
                // Remaining at or above capacity is clamped to 100, and a negative remaining is
                // clamped to 0.
                if (modelMaterialRemaining >= modelMaterialCapacity)
                {
                    return 100;
                }

                if (modelMaterialRemaining < 0)
                {
                    return 0;
                }

                // The ratio is truncated, not rounded. 35.6 remaining of 56.3 capacity gives
                // 63.23, which becomes 63, and 0.5 of 100 gives 0 even though some material is
                // left.
                return (int) ((modelMaterialRemaining/modelMaterialCapacity)*100);
            }
        }

        /// <summary>
        /// Percentage of support material remaining, relative to capacity.
        /// </summary>
        public int PctSupportMaterial
        {
            // Same zero-capacity check, clamps and truncation as PctModelMaterial, applied to the
            // support capacity and remaining values.
            get
            {
                if (supportMaterialCapacity == 0)
                {
                    return 0;
                }

                if (supportMaterialRemaining >= supportMaterialCapacity)
                {
                    return 100;
                }

                if (supportMaterialRemaining < 0)
                {
                    return 0;
                }

                return (int) ((supportMaterialRemaining/supportMaterialCapacity)*100);
            }
        }

        // This is the value reported by the server; it needs some translation before it's displayable.
        [DataMember]
        public PrinterItem Printer { get; protected set; }

        /// <summary>
        /// Get the printer status as a summary string (used in the background image tooltip).
        /// </summary>
        public string PrinterStatusSummary
        {
            // Builds the tooltip text line by line. The status line always appears. A job line
            // with the completion percent appears when JobName is non-empty. An estimate line
            // appears when there is a job and the status is not Error, Alert or Paused. Material
            // percentages appear unless the status is Disconnected. Every line ends with a
            // newline, including the last, so a Disconnected printer with no job yields just the
            // status line and a line break.
            get
            {
                var summary = new StringBuilder();
                summary.AppendFormat("{0}:  {1}", Resources.PSI_Status, Status.ToLocalizedString());
                summary.AppendLine();
                
                if (JobName != "")
                {
                    // PctCompleteLabel adds the localized percent text, so this line reads the
                    // resource label, the job name, a comma and the percent label.
                    summary.AppendFormat("{0}:  {1}, {2}", Resources.PSI_Job, JobName, PctCompleteLabel);
                    summary.AppendLine();
                }

                if ((JobName != "") && (Status != PrinterStates.Error) && (Status != PrinterStates.Alert) && (Status != PrinterStates.Paused))
                {
                    // WillRunOut picks EstOOMLabel, otherwise EstCompleteLabel. Both are built
                    // from the same TimeRemaining, so only the prefix differs.
                    if (WillRunOut)
                    {
                        summary.Append(EstOOMLabel);
                    }
                    else
                    {
                        summary.Append(EstCompleteLabel);
                    }
                    summary.AppendLine();
                }

                // The material resource strings take the truncated percentage as {0}.
                if (Status != PrinterStates.Disconnected)
                {
                    summary.AppendFormat(Resources.PSI_ModelMaterialRemaining, PctModelMaterial);
                    summary.AppendLine();

                    summary.AppendFormat(Resources.PSI_SupportMaterialRemaining, PctSupportMaterial);
                    summary.AppendLine();
                }

                return summary.ToString();
            }
        }

        /// <summary>
        /// The text of the last opG status update.
        /// </summary>
        [DataMember]
        public PrinterStates Status
        {
            get
            {
                return status;
            }
            set
            {
                // Besides Status itself, the summary and StatusString are announced, since both
                // read status. A status change here leaves StatusExplanation, ExplanationType and
                // ErrorOrPauseTime as they are.
                if (value != status)
                {
                    status = value;
                    OnPropertyChanged(StatusPropertyName);
                    OnPropertyChanged(PrinterStatusSummaryPropertyName);
                    OnPropertyChanged(StatusStringPropertyName);
                }
            }
        }

        /// <summary>
        /// Status explanation details for Alert, Error, and PauseByUser states
        /// </summary>
        [DataMember]
        public string StatusExplanation
        {
            get
            {
                return statusExplanation;
            }
            set
            {
                if (value != statusExplanation)
                {
                    statusExplanation = value;
                    OnPropertyChanged(StatusExplanationPropertyName);
                }
            }
        }

        /// <summary>
        /// Status explanation type for Alert, Error, and PauseByUser states
        /// </summary>
        [DataMember]
        public string ExplanationType
        {
            get
            {
                return explanationType;
            }
            set
            {
                if (value != explanationType)
                {
                    explanationType = value;
                    OnPropertyChanged(ExplanationTypePropertyName);
                }
            }
        }

        public string StatusString
        {
            get
            {
                // The localized name of the current state, the same text the summary's first line
                // uses.
                return status.ToLocalizedString();
            }
        }

        /// <summary>
        /// Support material capacity, stored in internal units (cubic inches).
        /// </summary>
        [DataMember]
        public double SupportMaterialCapacity
        {
            get
            {
                return supportMaterialCapacity;
            }
            set
            {
                if (value != supportMaterialCapacity)
                {
                    supportMaterialCapacity = value;
                    OnPropertyChanged(SupportMaterialCapacityPropertyName);
                    OnPropertyChanged(PctSupportMaterialPropertyName);
                    OnPropertyChanged(PrinterStatusSummaryPropertyName);
                }
            }
        }

        /// <summary>
        /// Support material remaining, stored in internal units (cubic inches).
        /// </summary>
        [DataMember]
        public double SupportMaterialRemaining
        {
            get
            {
                return supportMaterialRemaining;
            }
            set
            {
                // Same strictly-greater-than-0.01 rule as ModelMaterialRemaining, with the support
                // label, percentage and summary announced.
                if (Math.Abs(value - supportMaterialRemaining) > MaterialVolumeTolerance) // Tolerance added because InfoPad is reporting varying rounding errors.
                {
                    supportMaterialRemaining = value;
                    OnPropertyChanged(SupportMaterialRemainingPropertyName);
                    OnPropertyChanged(SupportVolLabelPropertyName);
                    OnPropertyChanged(PctSupportMaterialPropertyName);
                    OnPropertyChanged(PrinterStatusSummaryPropertyName);
                }
            }
        }

        /// <summary>
        /// Support material type string, per the opG schema
        /// </summary>
        [DataMember]
        public string SupportMaterialType
        {
            get
            {
                return supportMaterialType;
            }
            set
            {
                if (value != supportMaterialType)
                {
                    supportMaterialType = value;
                    OnPropertyChanged(SupportMaterialTypePropertyName);
                }
            }
        }

        [DataMember]
        public double SupportMaterialRemainingPart
        {
            get
            {
                return supportMaterialRemainingPart;
            }
            set
            {
                if (Math.Abs(value - supportMaterialRemainingPart) > MaterialVolumeTolerance) // Tolerance added because InfoPad is reporting varying rounding errors.
                {
                    supportMaterialRemainingPart = value;
                    OnPropertyChanged(SupportMaterialRemainingPartPropertyName);
                }
            }
        }

        public string SupportVolLabel
        {
            get
            {
                double vol;
                string units;
                // Mirrors ModelVolLabel, using the support remaining volume and the support
                // resource label.
                DisplayUnits.ConvertFromInternalToDisplay(unitSystem, DisplayUnitTypes.Volume,
                                                          supportMaterialRemaining,
                                                          out vol, out units);
                var formatStr = unitSystem == UnitSystems.Metric ? "{0} - {1:0.##} {2}" : "{0} - {1:#,0.#} {2}";
                return String.Format(formatStr, Resources.PSI_Support, vol, units);
            }
        }

        /// <summary>
        /// How long until build is expected/estimated to complete.
        /// No longer obtained from current job; all printer statuses are queried periodically for the latest number.
        /// </summary>
        [DataMember]
        public TimeSpan TimeRemaining
        {
            get
            {
                return timeRemaining;
            }
            set
            {
                // TimeSpan.Equals compares tick counts exactly, so even a one-tick difference
                // counts. All three derived texts that read TimeRemaining are announced before the
                // property itself.
                if (!TimeSpan.Equals(value, timeRemaining))
                {
                    timeRemaining = value;
                    OnPropertyChanged(EstCompleteLabelPropertyName);
                    OnPropertyChanged(EstOOMLabelPropertyName);
                    OnPropertyChanged(PrinterStatusSummaryPropertyName);
                    OnPropertyChanged(TimeRemainingPropertyName);
                }
            }
        }

        /// <summary>
        /// Whether print job is expected/estimated to complete before or after printer runs out of material.
        /// </summary>
        [DataMember]
        public bool WillRunOut
        {
            get
            {
                return willRunOut;
            }
            set
            {
                if (value != willRunOut)
                {
                    willRunOut = value;
                    OnPropertyChanged(WillRunOutPropertyName);
                    OnPropertyChanged(PrinterStatusSummaryPropertyName);
                }
            }
        }

        /// <summary>
        /// The unit system to be used in displaying volumes.
        /// </summary>
        [DataMember]
        public UnitSystems UnitSystem
        {
            get
            {
                return unitSystem;
            }
            set
            {
                // Changing the unit system alters only display text. The stored volumes stay in
                // internal units and are not converted.
                if (value != unitSystem)
                {
                    unitSystem = value;
                    OnPropertyChanged(ModelVolLabelPropertyName);
                    OnPropertyChanged(SupportVolLabelPropertyName);
                }
            }
        }

        [DataMember]
        public string CurrentControllerVersion
        {
            get
            {
                return currentControllerVersion;
            }
            set
            {
                if (value != currentControllerVersion)
                {
                    currentControllerVersion = value;
                    OnPropertyChanged(CurrentControllerVersionPropertyName);
                }
            }
        }

        [DataMember]
        public MaterialBayConfiguration MaterialBayConfig
        {
            get
            {
                return materialBayConfig;
            }
            set
            {
                if (value != materialBayConfig)
                {
                    materialBayConfig = value;
                    OnPropertyChanged(MaterialBayConfigPropertyName);
                }
            }
        }

        [DataMember]
        public DateTime? PrinterSystemTime
        {
            get
            {
                return printerSystemTime;
            }
            set
            {
                if (value != printerSystemTime)
                {
                    printerSystemTime = value;
                    OnPropertyChanged(PrinterSystemTimePropertyName);
                }
            }
        }

        /// <summary>
        /// The odometer value for model tip useage, in internal units (cubic inches)
        /// </summary>
        [DataMember]
        public double? ModelTipOdometerCubicInches
        {
            get
            {
                return modelTipOdometerCubicInches;
            }
            set
            {
                // Lifted != on nullable values: null to null counts as unchanged, and null to a
                // number counts as a change.
                if (value != modelTipOdometerCubicInches)
                {
                    modelTipOdometerCubicInches = value;
                    OnPropertyChanged(ModelTipOdometerCubicInchesPropertyName);
                }
            }
        }

        /// <summary>
        /// The odometer value for support tip useage, stored in internal units (cubic inches)
        /// </summary>
        [DataMember]
        public double? SupportTipOdometerCubicInches
        {
            get
            {
                return supportTipOdometerCubicInches;
            }
            set
            {
                if (value != supportTipOdometerCubicInches)
                {
                    supportTipOdometerCubicInches = value;
                    OnPropertyChanged(SupportTipOdometerCubicInchesPropertyName);
                }
            }
        }

        /// <summary>
        /// The odometer value for total useGetters printing time, in autosecond version 'minutes',
        /// i.e, the number of printed-on, 30-second intervals in the total printing time.
        /// </summary>
        [DataMember]
        public int? BuildTimeOdometerMinutes
        {
            get
            {
                return buildTimeOdometerMinutes;
            }
            set
            {
                if (value != buildTimeOdometerMinutes)
                {
                    buildTimeOdometerMinutes = value;
                    OnPropertyChanged(BuildTimeOdometerMinutesPropertyName);
                }
            }
        }

        /// <summary>
        /// The odometer value for printhead tip time, either model or support, in autosecond version
        /// 'minutes', i.e, the number of printed-on, 30-second intervals in the printing tip time.
        /// </summary>
        [DataMember]
        public int? TipOdometerMinutes
        {
            get
            {
                return tipOdometerMinutes;
            }
            set
            {
                if (value != tipOdometerMinutes)
                {
                    tipOdometerMinutes = value;
                    OnPropertyChanged(TipOdometerMinutesPropertyName);
                }
            }
        }

        /// <summary>
        /// Model head tip life, as a percentage in the range [0-100], or "" if not yet known
        /// </summary>
        [DataMember]
        public string ModelTip
        {
            get
            {
                return modelTip;
            }
            set
            {
                if (value != modelTip)
                {
                    modelTip = value;
                    OnPropertyChanged(ModelTipPropertyName);
                }
            }
        }

        /// <summary>
        /// Support head tip life, as a percentage in the range [0-100], or "" if not yet known
        /// </summary>
        [DataMember]
        public string SupportTip
        {
            get
            {
                return supportTip;
            }
            set
            {
                if (value != supportTip)
                {
                    supportTip = value;
                    OnPropertyChanged(SupportTipPropertyName);
                }
            }
        }

        /// <summary>
        /// Temperatures and setpoints are stored and announced on any exact change. Only
        /// EqualsDataModelSubset applies the 2.0-degree tolerance, and only to the three
        /// temperatures, not the setpoints.
        /// </summary>
        [DataMember]
        public double EnvelopeTemp
        {
            get
            {
                return envelopeTemp;
            }
            set
            {
                if (value != envelopeTemp)
                {
                    envelopeTemp = value;
                    OnPropertyChanged(EnvelopeTempPropertyName);
                }
            }
        }

        [DataMember]
        public double EnvelopeSetpoint
        {
            get
            {
                return envelopeSetpoint;
            }
            set
            {
                if (value != envelopeSetpoint)
                {
                    envelopeSetpoint = value;
                    OnPropertyChanged(EnvelopeSetpointPropertyName);
                }
            }
        }

        [DataMember]
        public double ModelHeadTemp
        {
            get
            {
                return modelHeadTemp;
            }
            set
            {
                if (value != modelHeadTemp)
                {
                    modelHeadTemp = value;
                    OnPropertyChanged(ModelHeadTempPropertyName);
                }
            }
        }

        [DataMember]
        public double ModelHeadSetpoint
        {
            get
            {
                return modelHeadSetpoint;
            }
            set
            {
                if (value != modelHeadSetpoint)
                {
                    modelHeadSetpoint = value;
                    OnPropertyChanged(ModelHeadSetpointPropertyName);
                }
            }
        }

        [DataMember]
        public double SupportHeadTemp
        {
            get
            {
                return supportHeadTemp;
            }
            set
            {
                if (value != supportHeadTemp)
                {
                    supportHeadTemp = value;
                    OnPropertyChanged(SupportHeadTempPropertyName);
                }
            }
        }

        [DataMember]
        public double SupportHeadSetpoint
        {
            get
            {
                return supportHeadSetpoint;
            }
            set
            {
                if (value != supportHeadSetpoint)
                {
                    supportHeadSetpoint = value;
                    OnPropertyChanged(SupportHeadSetpointPropertyName);
                }
            }
        }
        
        /// <summary>
        /// No setter. The contents change through the collection itself, which raises its own
        /// CollectionChanged, and this class never raises PropertyChanged for this name. The
        /// cassette-derived values, such as ActiveModelMaterialRemaining and the Match properties,
        /// are not announced when the contents change.
        /// </summary>
        [DataMember]
        public ObservableCollection<CassetteItem> Cassettes
        {
            get
            {
                return cassettes;
            }
        }

        /// <summary>
        /// Same arrangement as Cassettes: changes arrive only as collection events, and EqualsQueue
        /// reads this collection by position.
        /// </summary>
        [DataMember]
        public ObservableCollection<JobItem> Queue
        {
            get
            {
                return queue;
            }
        }

        [DataMember]
        public JobItem CurrentJob
        {
            get
            {
                return currentJob;
            }
            set
            {
                // The != here uses JobItem's equality operator if it defines one, and reference
                // identity otherwise. DeepCopy assigns the copied job through this setter.
                if (value != currentJob)
                {
                    currentJob = value;
                    OnPropertyChanged(CurrentJobPropertyName);
                }
            }
        }

        [DataMember]
        public DateTime? ErrorOrPauseTime
        {
            get
            {
                return errorOrPauseTime;
            }
            set
            {
                if (value != errorOrPauseTime)
                {
                    errorOrPauseTime = value;
                    // The Status setter does not touch this value. Only this setter, copying and
                    // ClearAndDefaultDisconnected change it.
                    OnPropertyChanged(ErrorOrPauseTimePropertyName);
                }
            }
        }

        [DataMember]
        public DateTime? OfflineDateTime
        {
            get
            {
                return offlineDateTime;
            }
            set
            {
                if (value != offlineDateTime) 
                {
                    offlineDateTime = value;
                    OnPropertyChanged(OfflineDateTimePropertyName);
                }
            }
        }

        /// <summary>
        /// Model material remaining in the currently active cassette. If >1 cassettes loaded, has no filling material,
        /// and has material loaded, then reports that cassette's numbers; else, looks for the next older cassette.
        /// </summary>
        public double ActiveModelMaterialRemaining
        {
            // Could cache this, but this is a rarely accessed property.
            get
            {
                // Scans all cassettes and keeps the remaining volume of the model cassette whose
                // status wins under MoreActive against the best status so far, starting from
                // Unknown. Cassettes without a RemainingMaterial value are skipped and do not
                // raise the bar. With no qualifying cassette the result is 0, the same as a
                // cassette that reports empty. Whether a later cassette with an equal status
                // replaces an earlier one depends on MoreActive.
                double materialRemaining = 0;
                CassetteStatus mostActive = CassetteStatus.Unknown;
                foreach (CassetteItem cass in cassettes)
                {
                    if ((cass.MaterialType == MaterialTypes.Model) && (cass.Status.MoreActive(mostActive)))
                    {
                        if (cass.RemainingMaterial != null)
                        {
                            materialRemaining = cass.RemainingMaterial.Value;
                            // mostActive is updated only together with materialRemaining, so the
                            // returned volume always belongs to the cassette that holds the
                            // winning status.
                            mostActive = cass.Status;
                        }
                    }
                }
                return materialRemaining;
            }
        }

        public double ActiveSupportMaterialRemaining
        {
            // Could cache this, but this is a rarely accessed property.
            get
            {
                // Same scan as ActiveModelMaterialRemaining, restricted to support cassettes.
                double materialRemaining = 0;
                var mostActive = CassetteStatus.Unknown;
                foreach (CassetteItem cass in cassettes)
                {
                    if ((cass.MaterialType == MaterialTypes.Support) && (cass.Status.MoreActive(mostActive)))
                    {
                        if (cass.RemainingMaterial != null)
                        {
                            materialRemaining = cass.RemainingMaterial.Value;
                            mostActive = cass.Status;
                        }
                    }
                }
                return materialRemaining;
            }
        }

        public int NumCassettesWithModelMaterial
        {
            get
            {
                // Counts model cassettes whose RemainingMaterial is known and strictly above zero.
                // A null or zero remaining is not counted, and an empty collection gives 0.
                var numCassettingWithModelMaterial = 0;
                foreach (CassetteItem item in cassettes)
                {
                    if (item.MaterialType == MaterialTypes.Model)
                    {
                        if (item.RemainingMaterial != null)
                        {
                            if (item.RemainingMaterial > 0)
                            {
                                numCassettingWithModelMaterial++;
                            }
                        }
                    }
                }
                return numCassettingWithModelMaterial;
            }
        }

        public int NumCassettesWithSupportMaterial
        {
            get
            {
                // Same count as NumCassettesWithModelMaterial, for support cassettes.
                var numCassettingWithSupportMaterial = 0;
                foreach (CassetteItem item in cassettes)
                {
                    if (item.MaterialType == MaterialTypes.Support)
                    {
                        if (item.RemainingMaterial != null)
                        {
                            if (item.RemainingMaterial > 0)
                            {
                                numCassettingWithSupportMaterial++;
                            }
                        }
                    }
                }
                return numCassettingWithSupportMaterial;
            }
        }

        public bool ModelCassettesMaterialMatch
        {
            get
            {
                // Walks the model cassettes that have material above zero in collection order,
                // remembering the name of the latest one whose name is non-empty. A cassette
                // matches when its name equals that remembered name. The test runs before the name
                // is updated, otherwise every cassette would match itself. Names A, B, A give
                // false, because the third is compared only with B. Names A, A, B give true. An
                // unnamed cassette between two A cassettes does not break their match.
                var anyMatch = false;
                string modelCassetteName = "";
                foreach (CassetteItem item in cassettes)
                {
                    if (item.MaterialType == MaterialTypes.Model)
                    {
                        if (item.RemainingMaterial != null)
                        {
                            if (item.RemainingMaterial > 0 && !String.IsNullOrEmpty(modelCassetteName) && item.Name == modelCassetteName)
                            {
                                anyMatch = true;
                            }
                        }
                    }

                    if (item.MaterialType == MaterialTypes.Model)
                    {
                        if (item.RemainingMaterial != null)
                        {
                            if (item.RemainingMaterial > 0 && !String.IsNullOrEmpty(item.Name))
                            {
                                modelCassetteName = item.Name;
                            }
                        }
                    }
                }
                return anyMatch;
            }
        }

        public bool SupportCassettesMaterialMatch
        {
            get
            {
                // Mirrors ModelCassettesMaterialMatch for support cassettes.
                var anyMatch = false;
                string supportCassetteName = "";
                foreach (CassetteItem item in cassettes)
                {
                    if (item.MaterialType == MaterialTypes.Support)
                    {
                        if (item.RemainingMaterial != null)
                        {
                            if (item.RemainingMaterial > 0 && !String.IsNullOrEmpty(supportCassetteName) && item.Name == supportCassetteName)
                            {
                                anyMatch = true;
                            }
                        }
                    }

                    if (item.MaterialType == MaterialTypes.Support)
                    {
                        if (item.RemainingMaterial != null)
                        {
                            if (item.RemainingMaterial > 0 && !String.IsNullOrEmpty(item.Name))
                            {
                                supportCassetteName = item.Name;
                            }
                        }
                    }
                }
                return anyMatch;
            }
        }

        public bool ModelCassettesMaterialAndLotMatch
        {
            get
            {
                // Like ModelCassettesMaterialMatch, but a cassette must also have a ManufacLot
                // equal to the remembered lot. Name and lot are remembered separately, each from
                // the latest earlier qualifying cassette where that value was non-empty, so they
                // can come from different cassettes. For example, A with lot L1, then an unnamed
                // cassette with lot L2, then A with lot L2 gives true.
                var anyMatch = false;
                string modelCassetteName = "";
                string modelCassetteManufacturingLot = "";
                foreach (CassetteItem item in cassettes)
                {
                    if (item.MaterialType == MaterialTypes.Model)
                    {
                        if (item.RemainingMaterial != null)
                        {
                            if (item.RemainingMaterial > 0 && !String.IsNullOrEmpty(modelCassetteName) && item.Name == modelCassetteName &&
                                !String.IsNullOrEmpty(modelCassetteManufacturingLot) && item.ManufacLot == modelCassetteManufacturingLot)
                            {
                                anyMatch = true;
                            }
                        }
                    }

                    if (item.MaterialType == MaterialTypes.Model)
                    {
                        if (item.RemainingMaterial != null)
                        {
                            if (item.RemainingMaterial > 0 && !String.IsNullOrEmpty(item.Name))
                            {
                                modelCassetteName = item.Name;
                            }
                        }
                    }

                    if (item.MaterialType == MaterialTypes.Model)
                    {
                        if (item.RemainingMaterial != null)
                        {
                            if (item.RemainingMaterial > 0 && !String.IsNullOrEmpty(item.ManufacLot))
                            {
                                modelCassetteManufacturingLot = item.ManufacLot;
                            }
                        }
                    }
                }
                return anyMatch;
            }
        }

        public bool SupportCassettesMaterialAndLotMatch
        {
            get
            {
                // Mirrors ModelCassettesMaterialAndLotMatch for support cassettes.
                var anyMatch = false;
                string supportCassetteName = "";
                string supportCassetteManufacturingLot = "";
                foreach (CassetteItem item in cassettes)
                {
                    if (item.MaterialType == MaterialTypes.Support)
                    {
                        if (item.RemainingMaterial != null)
                        {
                            if (item.RemainingMaterial > 0 && !String.IsNullOrEmpty(supportCassetteName) && item.Name == supportCassetteName &&
                                !String.IsNullOrEmpty(supportCassetteManufacturingLot) && item.ManufacLot == supportCassetteManufacturingLot)
                            {
                                anyMatch = true;
                            }
                        }
                    }

                    if (item.MaterialType == MaterialTypes.Support)
                    {
                        if (item.RemainingMaterial != null)
                        {
                            if (item.RemainingMaterial > 0 && !String.IsNullOrEmpty(item.Name))
                            {
                                supportCassetteName = item.Name;
                            }
                        }
                    }

                    if (item.MaterialType == MaterialTypes.Support)
                    {
                        if (item.RemainingMaterial != null)
                        {
                            if (item.RemainingMaterial > 0 && !String.IsNullOrEmpty(item.ManufacLot))
                            {
                                supportCassetteManufacturingLot = item.ManufacLot;
                            }
                        }
                    }
                }
                return anyMatch;
            }
        }

        /// <summary>
        /// A plain flag with change notification. It is not part of Equals or either subset
        /// comparison, but ReportDiffs lists it.
        /// </summary>
        public bool ChangeModelTipWarning
        {
            get
            {
                return changeModelTipWarning;
            }
            set
            {
                if(value != changeModelTipWarning)
                {
                    changeModelTipWarning = value;
                    OnPropertyChanged(ChangeModelTipWarningPropertyName);
                }
            }
        }

        public bool ChangeSupportTipWarning
        {
            get
            {
                return changeSupportTipWarning;
            }
            set
            {
                if (value != changeSupportTipWarning)
                {
                    changeSupportTipWarning = value;
                    OnPropertyChanged(ChangeSupportTipWarningPropertyName);
                }
            }
        }

        /// <summary>
        /// Indicates if we are using the next ModelCassette (nonempty and the oldest
        /// non-empty Model cassette.
        /// </summary>
        public bool ChangeModelMaterialWarning
        {
            // A plain flag like ChangeModelTipWarning. Nothing in this class sets it to true,
            // since ClearAndDefaultDisconnected only resets it and CopyFromWithoutPrinter only
            // copies it.
            get
            {
                return changeModelMaterialWarning;
            }
            set
            {
                if (value != changeModelMaterialWarning)
                {
                    changeModelMaterialWarning = value;
                    OnPropertyChanged(ChangeModelMaterialWarningPropertyName);
                }
            }
        }

        /// <summary>
        /// Indicates if we are using the next OldestSupportCassette (nonempty and the oldest
        /// non-empty Support cassette.
        /// </summary>
        public bool ChangeSupportMaterialWarning
        {
            get
            {
                return changeSupportMaterialWarning;
            }
            set
            {
                if (value != changeSupportMaterialWarning)
                {
                    changeSupportMaterialWarning = value;
                    OnPropertyChanged(ChangeSupportMaterialWarningPropertyName);
                }
            }
        }

        #region private helper methods
        // Notify interested parties that a property has changed
        void OnPropertyChanged(string prop)
        {
            // Handlers run synchronously inside the setter, after the field is updated, so a
            // handler that reads the property sees the new value.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }
        #endregion private helper methods

        /// <summary>
        /// Copies data from the passed-in psi into 'this'. Used to construct the data stored in the PSC.
        /// Copies everything but the printer (which is determined by key).
        /// </summary>
        /// <param name="psi"></param>
        public void CopyFromWithoutPrinter(PrinterStatusItem psi)
        {
            // Assigns backing fields directly, so no PropertyChanged is raised for any copied
            // value and observers of this item are not told about the new data. Printer stays as
            // it was. Reference values such as the job image and URIs are shared with psi, while
            // the cassettes, queue jobs and current job are deep-copied.
            iAmConfirmingRemove = psi.iAmConfirmingRemove;
            image = psi.image;
            imageNoStatus = psi.imageNoStatus;
            imageSmall = psi.imageSmall;
            jobImage = psi.jobImage;
            JobImageHash = psi.JobImageHash;
            jobName = psi.jobName;
            modelMaterialCapacity = psi.modelMaterialCapacity;
            modelMaterialRemaining = psi.modelMaterialRemaining;
            modelMaterialRemainingPart = psi.modelMaterialRemainingPart;
            oomWarningImage = psi.oomWarningImage;
            pctComplete = psi.pctComplete;
            status = psi.status;
            statusExplanation = psi.statusExplanation;
            explanationType = psi.explanationType;
            supportMaterialCapacity = psi.supportMaterialCapacity;
            supportMaterialRemaining = psi.supportMaterialRemaining;
            supportMaterialRemainingPart = psi.supportMaterialRemainingPart;
            timeRemaining = psi.timeRemaining;
            unitSystem = psi.unitSystem;
            willRunOut = psi.willRunOut;
            materialBayConfig = psi.materialBayConfig;
            printerSystemTime = psi.printerSystemTime;
            modelTipOdometerCubicInches = psi.modelTipOdometerCubicInches;
            supportTipOdometerCubicInches = psi.supportTipOdometerCubicInches;
            buildTimeOdometerMinutes = psi.buildTimeOdometerMinutes;
            tipOdometerMinutes = psi.tipOdometerMinutes;
            modelTip = psi.modelTip;
            supportTip = psi.supportTip;
            modelMaterialType = psi.modelMaterialType;
            supportMaterialType = psi.supportMaterialType;
            envelopeTemp = psi.envelopeTemp;
            envelopeSetpoint = psi.envelopeSetpoint;
            modelHeadTemp = psi.modelHeadTemp;
            modelHeadSetpoint = psi.modelHeadSetpoint;
            supportHeadTemp = psi.supportHeadTemp;
            supportHeadSetpoint = psi.supportHeadSetpoint;
            errorOrPauseTime = psi.errorOrPauseTime;
            offlineDateTime = psi.offlineDateTime;
            statusDateTime = psi.statusDateTime;
            currentControllerVersion = psi.currentControllerVersion;
            // A null current job stays null; otherwise this item gets its own copy, independent of
            // psi's job.
            currentJob = psi.currentJob == null ? null : psi.currentJob.DeepCopy();
            changeModelTipWarning = psi.changeModelTipWarning;
            changeSupportTipWarning = psi.changeSupportTipWarning;
            changeModelMaterialWarning = psi.changeModelMaterialWarning;
            changeSupportMaterialWarning = psi.changeSupportMaterialWarning;

            // New collection objects replace the existing ones instead of being cleared and
            // refilled. Code still holding the previous Cassettes or Queue instance keeps the old
            // contents and receives no collection events.
            cassettes = new ObservableCollection<CassetteItem>();
            foreach (CassetteItem item in psi.cassettes)
            {
                cassettes.Add(item.DeepCopy());
            }

            queue = new ObservableCollection<JobItem>();
            foreach (JobItem job in psi.queue)
            {
                queue.Add(job.DeepCopy());
            }
        }

        /// <summary>
        /// Returns whether the data subset identifying the model is equal. Used for determining whether another
        /// data model DB lookup needs to be performed. Note odometers are irrelevant here. We don't care about the 
        /// timeRemaining cached from the last status update. This also allows users who aren't currently monitoring the
        /// queue to still receive OOM messages.
        /// </summary>
        /// <param name="psi"></param>
        /// <returns></returns>
        public bool EqualsDataModelSubset(PrinterStatusItem psi)
        {
            // A null argument returns false before psi is read.
            if (psi == null)
            {
                return false;
            }

            // Looser than Equals. It ignores TimeRemaining, ExplanationType, bay configuration,
            // printer clock, odometers and setpoints, allows 2.0 degrees of difference on the
            // three temperatures, and adds the queue comparison. An envelope temperature of 80.0
            // against 81.5 counts as equal here, while Equals reports a difference.
            return  (status == psi.status) &&
                  (jobName == psi.jobName) &&
                   (modelMaterialType == psi.modelMaterialType) &&
                  (supportMaterialType == psi.supportMaterialType) &&
                   (pctComplete == psi.pctComplete) &&
                  (statusExplanation == psi.statusExplanation) &&
                  (modelTip == psi.modelTip) &&
                  (supportTip == psi.supportTip) &&
                  EqualsQueue(psi) &&
                  MatVolCloseToEqual(modelMaterialCapacity, psi.modelMaterialCapacity) &&
                  MatVolCloseToEqual(supportMaterialCapacity, psi.supportMaterialCapacity) &&
                  MatVolCloseToEqual(modelMaterialRemaining, psi.modelMaterialRemaining) &&
                  MatVolCloseToEqual(supportMaterialRemaining, psi.supportMaterialRemaining) &&
                  MatVolCloseToEqual(modelMaterialRemainingPart, psi.modelMaterialRemainingPart) &&
                  MatVolCloseToEqual(supportMaterialRemainingPart, psi.supportMaterialRemainingPart) &&
                  TempCloseToEqual(envelopeTemp, psi.envelopeTemp) &&
                  TempCloseToEqual(modelHeadTemp, psi.modelHeadTemp) &&
                  TempCloseToEqual(supportHeadTemp, psi.supportHeadTemp);
        }

        private bool EqualsQueue(PrinterStatusItem psi)
        {
            // Queues match when they have the same length and, position by position, the same job
            // Name and SubmitDateTime; other job fields are ignored. Swapping two jobs counts as a
            // difference. The zero-count check only returns early, because the loop would also
            // return true.
            if (psi == null) return false;

            if (queue.Count != psi.queue.Count)
            {
                return false;
            }

            if (queue.Count == 0)
            {
                return true;
            }

            for (int i = 0;i < queue.Count;i++)
            {
                if ((queue[i].Name != psi.queue[i].Name) ||
                    (queue[i].SubmitDateTime != psi.queue[i].SubmitDateTime))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Identifies the PSI as identical to another PSI with identical information that is tracked. Used to
        /// identify 'interesting' PSIs that should be logged. Note that this is only called for active printers
        /// (either monitored or in a populated CAE).
        /// </summary>
        /// <param name="psi"></param>
        /// <returns></returns>
        public bool EqualsDataModelStateSubset(PrinterStatusItem psi)
        {
            if (psi == null)
            {
                return false;
            }

            // Compares only six fields: status, job name, the two material types and the two tip
            // values. Volumes, percentages, temperatures and the queue can all change while this
            // still returns true.
            return (status == psi.status) &&
                   (jobName == psi.jobName) &&
                   (modelMaterialType == psi.modelMaterialType) &&
                   (supportMaterialType == psi.supportMaterialType) &&
                   (modelTip == psi.modelTip) &&
                   (supportTip == psi.supportTip);
        }

        public void SetJobImage(BitmapSource newValue, int newHash)
        {
            // The hash decides, not the image. An equal hash leaves the current image in place
            // even if newValue is a different bitmap, and a different hash replaces it even with
            // null. JobImage is assigned before JobImageHash, so a JobImage handler still sees the
            // previous hash.
            if (newHash != JobImageHash)
            {
                JobImage = newValue;
                JobImageHash = newHash;
            }
        }

        public void SetStatus(string status)
        {
            // Reads Printer.Name, which both constructors set. The status text passes through
            // ToPrinterState as in the first constructor, and the Status setter announces only if
            // the parsed state differs.
            Status = status.ToPrinterState("from PrinterStatusItem.SetStatus for Printer=[" + Printer.Name + "]");
        }

        /// <summary>
        /// Clears all the fields. If setDisconnected is true, then sets status to Disconnected and clears the
        /// status image (so the PSI correctly represents a disconnected/unpowered printer); if false,
        /// sets the status to the empty string and sets the date/time to min value.
        /// </summary>
        public void ClearAndDefaultDisconnected(bool setDisconnected)
        {
            // Uses the property setters throughout, so each value that actually changes is
            // announced, along with the derived labels those setters cover. With setDisconnected
            // false, Status and ImageSmall keep their current values. Capacities become 100 with
            // remaining 0, so both percentages read 0 through the normal path. Printer, UnitSystem
            // and JobImageHash are left untouched.
            if (setDisconnected)
            {
                Status = PrinterStates.Disconnected;
                ImageSmall = null;
            }
            StatusDateTime = DateTime.MinValue; 

            IAmConfirmingRemove = false;

            Image = null;
            ImageNoStatus = null;
            JobImage = null;
            JobName = "";

            ModelMaterialCapacity = 100;
            SupportMaterialCapacity = 100;
            // Setting the remaining volumes to 0 goes through the tolerance check, so a current
            // value within 0.01 of zero, such as 0.008, is kept rather than reset.
            ModelMaterialRemaining = 0;
            SupportMaterialRemaining = 0;
            ModelMaterialRemainingPart = 0;
            SupportMaterialRemainingPart = 0;
            ModelMaterialType = "";
            SupportMaterialType = "";
            OOMWarningImage = null;

            PctComplete = 0;

            StatusExplanation = "";
            ExplanationType = "";

            TimeRemaining = new TimeSpan(0);
            WillRunOut = false;

            CurrentControllerVersion = "";

            PrinterSystemTime = null;
            ModelTipOdometerCubicInches = null;
            SupportTipOdometerCubicInches = null;
            BuildTimeOdometerMinutes = null;
            TipOdometerMinutes = null;
            ModelTip = "";
            SupportTip = "";

            EnvelopeTemp = 0;
            EnvelopeSetpoint = 0;
            ModelHeadTemp = 0;
            ModelHeadSetpoint = 0;
            SupportHeadTemp = 0;
            SupportHeadSetpoint = 0;
            // Cassettes and Queue are cleared in place and keep the same collection objects, so
            // observers get collection reset events. The cassette-derived values are not
            // announced.
            Cassettes.Clear();
            Queue.Clear();

            CurrentJob = null;
            ErrorOrPauseTime = null;
            OfflineDateTime = null;
            ChangeModelTipWarning = false;
            ChangeSupportTipWarning = false;
            ChangeModelMaterialWarning = false;
            ChangeSupportMaterialWarning = false;
        }

        /// <summary>
        /// Returns a deep copy of this data model item.
        /// </summary>
        /// <returns></returns>
        public PrinterStatusItem DeepCopy()
        {
            // MemberwiseClone copies every field, including the PropertyChanged delegate, so the
            // copy starts with the same subscribers as this item. Value fields and shared
            // references such as images and URIs come across unchanged. The collections, the
            // current job and Printer are then replaced with copies.
            var psiCopy = (PrinterStatusItem)MemberwiseClone();
            // Also have to copy all the properties that are objects -- cassettes, queue, currentjob.
            if (Printer != null)
            {
                // Copied through DeepCopyWithoutGender; a null Printer stays null in the copy.
                psiCopy.Printer = Printer.DeepCopyWithoutGender();
            }
            psiCopy.cassettes = new ObservableCollection<CassetteItem>();
            for (int i = 0; i < Cassettes.Count; i++)
            {
                psiCopy.cassettes.Add(Cassettes[i].DeepCopy());
            }
            psiCopy.queue = new ObservableCollection<JobItem>();
            for (int i = 0; i < Queue.Count; i++)
            {
                psiCopy.queue.Add(Queue[i].DeepCopy());
            }
            if (CurrentJob != null)
            {
                // Assigned through the setter on the copy, which can raise a CurrentJob
                // notification to the handlers copied from this item, with the copy as sender.
                psiCopy.CurrentJob = CurrentJob.DeepCopy();
            }
            return psiCopy;
        }

        /// <summary>
        /// Returns a string identifying the diffs between psi1 and psi2. Returns null if they are the same.
        /// This ignores the status image and status date time. It also ignores the cached jobImage.
        /// </summary>
        /// <param name="psi1"></param>
        /// <param name="psi2"></param>
        /// <returns></returns>
        public static string ReportDiffs(PrinterStatusItem psi1, PrinterStatusItem psi2)
        {
            // Builds a "Name - left/right, " entry for each field that differs, with psi1 on the
            // left and psi2 on the right, and returns null when nothing differs. Comparisons are
            // exact, without the volume or temperature tolerances, and they include
            // StatusDateTime, the image URIs and JobImageHash. Both arguments must be non-null,
            // because they are read at once.
            var msg = new StringBuilder();

            if (psi1.statusDateTime != psi2.statusDateTime)
            {
                msg.AppendFormat("StatusDateTime - [{0}]/[{1}], ", psi1.statusDateTime, psi2.statusDateTime);
            }

            if (psi1.iAmConfirmingRemove != psi2.iAmConfirmingRemove)
            {
                msg.AppendFormat("IAmConfirmingRemove - {0}/{1}, ", psi1.iAmConfirmingRemove, psi2.iAmConfirmingRemove);
            }

            if (psi1.image != psi2.image)
            {
                msg.AppendFormat("Image - {0}/{1}, ", psi1.image, psi2.image);
            }

            if (psi1.imageNoStatus != psi2.imageNoStatus)
            {
                msg.AppendFormat("ImageNoStatus - {0}/{1}, ", psi1.imageNoStatus, psi2.imageNoStatus);
            }

            if (psi1.imageSmall != psi2.imageSmall)
            {
                msg.AppendFormat("ImageSmall - {0}/{1}, ", psi1.imageSmall, psi2.imageSmall);
            }

            if (psi1.JobImageHash != psi2.JobImageHash)
            {
                msg.AppendFormat("JobImageHash - {0}/{1}, ", psi1.JobImageHash, psi2.JobImageHash);
            }

            // String fields are compared through the StringsDiff extension rather than !=.
            if (psi1.jobName.StringsDiff(psi2.jobName))
            {
                msg.AppendFormat("JobName - {0}/{1}, ", psi1.jobName, psi2.jobName);
            }

            if (psi1.modelMaterialCapacity != psi2.modelMaterialCapacity)
            {
                msg.AppendFormat("ModelMaterialCapacity - {0}/{1}, ", psi1.modelMaterialCapacity, psi2.modelMaterialCapacity);
            }

            if (psi1.modelMaterialRemaining != psi2.modelMaterialRemaining)
            {
                msg.AppendFormat("ModelMaterialRemaining - {0}/{1}, ", psi1.modelMaterialRemaining, psi2.modelMaterialRemaining);
            }

            if (psi1.modelMaterialRemainingPart != psi2.modelMaterialRemainingPart)
            {
                msg.AppendFormat("ModelMaterialRemainingPart - {0}/{1}, ", psi1.modelMaterialRemainingPart, psi2.modelMaterialRemainingPart);
            }

            if (psi1.modelMaterialType.StringsDiff(psi2.modelMaterialType))
            {
                msg.AppendFormat("ModelMaterialType - {0}/{1}, ", psi1.modelMaterialType, psi2.modelMaterialType);
            }

            if (psi1.oomWarningImage != psi2.oomWarningImage)
            {
                msg.AppendFormat("OOMWarningImage - {0}/{1}, ", psi1.oomWarningImage, psi2.oomWarningImage);
            }

            if (psi1.pctComplete != psi2.pctComplete)
            {
                msg.AppendFormat("PctComplete - {0}/{1}, ", psi1.pctComplete, psi2.pctComplete);
            }

            // When only one side has a printer, the other side's name is reported. When both
            // exist, the text from PrinterItem.ReportDiffs is appended as returned, with no
            // separator added here.
            if ((psi1.Printer == null) && (psi2.Printer != null))
            {
                msg.AppendFormat("Printer: null/[Printer ({0})], ", psi2.Printer.Name);
            }
            else if ((psi1.Printer != null) && (psi2.Printer == null))
            {
                msg.AppendFormat("Printer: [Printer ({0})]/null, ", psi1.Printer.Name);
            }
            else if ((psi1.Printer != null) && (psi2.Printer != null))
            {
                var printerDiffsStr = PrinterItem.ReportDiffs(psi1.Printer, psi2.Printer);
                if (printerDiffsStr != null)
                {
                    msg.Append(printerDiffsStr);
                }
            }

            if (psi1.status != psi2.status)
            {
                msg.AppendFormat("Status - {0}/{1}, ", psi1.status, psi2.status);
            }

            if (psi1.statusExplanation.StringsDiff(psi2.statusExplanation))
            {
                msg.AppendFormat("StatusExplanation - {0}/{1}, ", psi1.statusExplanation,
                                 psi2.statusExplanation);
            }

            if (psi1.explanationType.StringsDiff(psi2.explanationType))
            {
                msg.AppendFormat("ExplanationType - {0}/{1}, ", psi1.explanationType,
                                 psi2.explanationType);
            }

            if (psi1.supportMaterialCapacity != psi2.supportMaterialCapacity)
            {
                msg.AppendFormat("SupportMaterialCapacity - {0}/{1}, ", psi1.supportMaterialCapacity, 
                                  psi2.supportMaterialCapacity);
            }

            if (psi1.supportMaterialRemaining != psi2.supportMaterialRemaining)
            {
                msg.AppendFormat("SupportMaterialRemaining - {0}/{1}, ", psi1.supportMaterialRemaining, 
                                 psi2.supportMaterialRemaining);
            }

            if (psi1.supportMaterialType.StringsDiff(psi2.supportMaterialType))
            {
                msg.AppendFormat("SupportMaterialType - {0}/{1}, ",  psi1.supportMaterialType,
                                  psi2.supportMaterialType);
            }

            if (psi1.supportMaterialRemainingPart != psi2.supportMaterialRemainingPart)
            {
                msg.AppendFormat("SupportMaterialRemainingPart - {0}/{1}, ", psi1.supportMaterialRemainingPart, 
                                psi2.supportMaterialRemainingPart);
            }

            if (psi1.timeRemaining != psi2.timeRemaining)
            {
                msg.AppendFormat("TimeRemaining - {0}/{1}, ", psi1.timeRemaining, psi2.timeRemaining);
            }

            if (psi1.unitSystem != psi2.unitSystem)
            {
                msg.AppendFormat("UnitSystem - {0}/{1}, ", psi1.unitSystem, psi2.unitSystem);
            }

            if (psi1.willRunOut != psi2.willRunOut)
            {
                msg.AppendFormat("WillRunOut - {0}/{1}, ", psi1.willRunOut, psi2.willRunOut);
            }

            if (psi1.currentControllerVersion.StringsDiff(psi2.currentControllerVersion))
            {
                msg.AppendFormat("CurrentControllerVersion - {0}/{1}, ", psi1.currentControllerVersion, 
                                 psi2.currentControllerVersion);
            }

            if (psi1.materialBayConfig != psi2.materialBayConfig)
            {
                msg.AppendFormat("MaterialBayConfig - {0}/{1}, ", psi1.materialBayConfig, psi2.materialBayConfig);
            }

            if (psi1.printerSystemTime != psi2.printerSystemTime)
            {
                msg.AppendFormat("PrinterSystemTime - [{0}]/[{1}], ", psi1.printerSystemTime, psi2.printerSystemTime);
            }

            if (psi1.modelTipOdometerCubicInches != psi2.modelTipOdometerCubicInches)
            {
                msg.AppendFormat("ModelTipOdometerCubicInches - {0}/{1}, ", psi1.modelTipOdometerCubicInches, psi2.modelTipOdometerCubicInches);
            }

            if (psi1.supportTipOdometerCubicInches != psi2.supportTipOdometerCubicInches)
            {
                msg.AppendFormat("SupportTipOdometerCubicInches - {0}/{1}, ", psi1.supportTipOdometerCubicInches, psi2.supportTipOdometerCubicInches);
            }

            if (psi1.buildTimeOdometerMinutes != psi2.buildTimeOdometerMinutes)
            {
                msg.AppendFormat("BuildTimeOdometerMinutes - {0}/{1}, ", psi1.buildTimeOdometerMinutes, psi2.buildTimeOdometerMinutes);
            }

            if (psi1.tipOdometerMinutes != psi2.tipOdometerMinutes)
            {
                msg.AppendFormat("TipOdometerMinutes - {0}/{1}, ", psi1.tipOdometerMinutes, psi2.tipOdometerMinutes);
            }

            if (psi1.modelTip.StringsDiff(psi2.modelTip))
            {
                msg.AppendFormat("ModelTip - {0}/{1}, ", psi1.modelTip, psi2.modelTip);
            }

            if (psi1.supportTip.StringsDiff(psi2.supportTip))
            {
                msg.AppendFormat("SupportTip - {0}/{1}, ", psi1.supportTip, psi2.supportTip);
            }

            if (psi1.envelopeTemp != psi2.envelopeTemp)
            {
                msg.AppendFormat("EnvelopeTemp - {0}/{1}, ", psi1.envelopeTemp, psi2.envelopeTemp);
            }

            if (psi1.envelopeSetpoint != psi2.envelopeSetpoint)
            {
                msg.AppendFormat("EnvelopeSetpoint - {0}/{1}, ", psi1.envelopeSetpoint, psi2.envelopeSetpoint);
            }

            if (psi1.modelHeadTemp != psi2.modelHeadTemp)
            {
                msg.AppendFormat("ModelHeadTemp - {0}/{1}, ", psi1.modelHeadTemp, psi2.modelHeadTemp);
            }

            if (psi1.modelHeadSetpoint != psi2.modelHeadSetpoint)
            {
                msg.AppendFormat("ModelHeadSetpoint - {0}/{1}, ", psi1.modelHeadSetpoint, psi2.modelHeadSetpoint);
            }

            if (psi1.supportHeadTemp != psi2.supportHeadTemp)
            {
                msg.AppendFormat("SupportHeadTemp - {0}/{1}, ", psi1.supportHeadTemp, psi2.supportHeadTemp);
            }

            if (psi1.supportHeadSetpoint != psi2.supportHeadSetpoint)
            {
                msg.AppendFormat("SupportHeadSetpoint - {0}/{1}, ", psi1.supportHeadSetpoint, psi2.supportHeadSetpoint);
            }

            // A count mismatch is reported first. Then each index both sides share is compared
            // through CassetteItem.ReportDiffs.
            if (psi1.cassettes.Count != psi2.cassettes.Count)
            {
                msg.AppendFormat("# Cassettes - {0}/{1}, ", psi1.cassettes.Count, psi2.cassettes.Count);
            }

            int i;
            for (i = 0; i < psi1.cassettes.Count && i < psi2.cassettes.Count; i++)
            {
                var cassDiff = CassetteItem.ReportDiffs(psi1.cassettes[i], psi2.cassettes[i]);
                if (cassDiff != null)
                {
                    msg.AppendFormat("Cass {0}: [{1}], ", i, cassDiff);
                }
            }

            PrinterStatusItem psi = null;
            bool missingCassIsOnLeft = false;
            // Trailing entries: with 3 cassettes in psi1 and 5 in psi2, the loop stops at i = 3
            // and psi2 holds the extras. "Cass 3: null/[name], " and "Cass 4: null/[name], "
            // follow, with null marking the side that has no cassette there. Only one side can
            // have extras, because the loop ran to the shorter count.
            if (i < psi1.cassettes.Count)
            {
                psi = psi1;
            }
            else if (i < psi2.cassettes.Count)
            {
                missingCassIsOnLeft = true;
                psi = psi2;
            }
            if (psi != null)
            {
                for (; i < psi.cassettes.Count; i++)
                {
                    if (missingCassIsOnLeft)
                    {
                        msg.AppendFormat("Cass {0}: null/[{1}], ", i, psi.cassettes[i].Name);
                    }
                    else
                    {
                        msg.AppendFormat("Cass {0}: [{1}]/null, ", i, psi.cassettes[i].Name);
                    }
                }
            }

            if (psi1.queue.Count != psi2.queue.Count)
            {
                msg.AppendFormat("# in Queue - {0}/{1}, ", psi1.queue.Count, psi2.queue.Count);
            }

            int j;
            for (j = 0; j < psi1.queue.Count && j < psi2.queue.Count; j++)
            {
                var queueDiff = JobItem.ReportDiffs(psi1.queue[j], psi2.queue[j]);
                if (queueDiff != null)
                {
                    msg.AppendFormat("Queue Job {0}: {1}, ", j, queueDiff);
                }
            }

            // The same two variables are reused for the queue. missingCassIsOnLeft is reset so
            // that a left-side result from the cassettes does not carry over.
            psi = null;
            missingCassIsOnLeft = false;
            if (j < psi1.queue.Count)
            {
                psi = psi1;
            }
            else if (j < psi2.queue.Count)
            {
                missingCassIsOnLeft = true;
                psi = psi2;
            }
            if (psi != null)
            {
                for (; j < psi.queue.Count; j++)
                {
                    if (missingCassIsOnLeft)
                    {
                        msg.AppendFormat("Queue Job {0}: null/[{1}], ", j, psi.queue[j].Name);
                    }
                    else
                    {
                        msg.AppendFormat("Queue Job {0}: [{1}]/null, ", j, psi.queue[j].Name);
                    }

                }
            }

            // The same three-way null handling as Printer, using JobItem.ReportDiffs when both
            // jobs exist.
            if ((psi1.currentJob == null) && (psi2.currentJob != null))
            {
                msg.AppendFormat("CurrentJob: null/[{0}], ", psi2.currentJob.Name);
            }
            else if ((psi1.currentJob != null) && (psi2.currentJob == null))
            {
                msg.AppendFormat("CurrentJob: [{0}]/null, ", psi1.currentJob.Name);
            }
            else if ((psi1.currentJob != null) && (psi2.currentJob != null))
            {
                var currentJobDiffs = JobItem.ReportDiffs(psi1.currentJob, psi2.currentJob);
                if (currentJobDiffs != null)
                {
                    msg.AppendFormat("CurrentJob: [{0}], ", currentJobDiffs);
                }
            }

            if (psi1.errorOrPauseTime != psi2.errorOrPauseTime)
            {
                msg.AppendFormat("ErrorOrPauseTime - [{0}]/[{1}], ", psi1.errorOrPauseTime, psi2.errorOrPauseTime);
            }

            if (psi1.offlineDateTime != psi2.offlineDateTime)
            {
                msg.AppendFormat("OfflineDateTime - [{0}]/[{1}], ", psi1.offlineDateTime, psi2.offlineDateTime);
            }

            if (psi1.changeModelTipWarning != psi2.changeModelTipWarning)
            {
                msg.AppendFormat("ChangeModelTipWarning - {0}/{1}, ", psi1.changeModelTipWarning, psi2.changeModelTipWarning);
            }

            if (psi1.changeSupportTipWarning != psi2.changeSupportTipWarning)
            {
                msg.AppendFormat("ChangeSupportTipWarning - {0}/{1}, ", psi1.changeSupportTipWarning, psi2.changeSupportTipWarning);
            }

            if (psi1.changeModelMaterialWarning != psi2.changeModelMaterialWarning)
            {
                msg.AppendFormat("ChangeModelMaterialWarning - {0}/{1}, ", psi1.changeModelMaterialWarning, psi2.changeModelMaterialWarning);
            }

            if (psi1.changeSupportMaterialWarning != psi2.changeSupportMaterialWarning)
            {
                msg.AppendFormat("ChangeSupportMaterialWarning - {0}/{1}, ", psi1.changeSupportMaterialWarning, psi2.changeSupportMaterialWarning);
            }

            if (msg.Length > 0)
            {
                // TrimEnd removes the final ", " but strips any run of trailing commas and spaces,
                // so a last value that itself ends in a space or comma loses those characters too.
                return msg.ToString().TrimEnd(new[] { ',', ' ' });
            }

            // Null, not an empty string, means no differences were found.
            return null;
        }

        /// <summary>
        /// Allows suppression of updates if only trivial differences are seen.
        /// </summary>
        /// <param name="vol1"></param>
        /// <param name="vol2"></param>
        /// <returns></returns>
        bool MatVolCloseToEqual(double vol1, double vol2)
        {
            // Written as "not greater than", so a difference of exactly 0.01 counts as equal. A
            // NaN on either side also counts as equal, because every comparison with NaN is false.
            return !(Math.Abs(vol1 - vol2) > MaterialVolumeTolerance);
        }

        /// <summary>
        /// Useful for suppressing tiny updates in report messages.
        /// </summary>
        /// <param name="temp1"></param>
        /// <param name="temp2"></param>
        /// <returns></returns>
        bool TempCloseToEqual(double temp1, double temp2)
        {
            // Same form with TemperatureTolerance: 100.0 and 102.0 are close, 100.0 and 102.1 are
            // not, and NaN again counts as close.
            return !(Math.Abs(temp1 - temp2) > TemperatureTolerance);
        }
    }
}
