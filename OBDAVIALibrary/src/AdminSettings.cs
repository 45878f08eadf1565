/*
 * Loads and saves the single row of application-wide admin settings as a CSLA business object. The
 * values come from the "AdminDetails" stored procedure, and the data portal can attach a
 * SqlDependency so that a later change in the database raises the static
 * AdminSettingsChangedEvent. Working hours are kept in the database as XML of a WorkingHours
 * object; the WorkCalendar property builds a Gantt calendar from them on first use. Edits to that
 * calendar turn it back into WorkingHours, which DataPortal_Update serializes again when saving.
 */
using Csla;
using OBDAVIA.Library.Data;
using System;
using System.Data.SqlClient;
using System.IO;
using System.Xml.Serialization;
using ILOG.Views.Gantt;
using Csla.Data;
using OBDAVIA.Library;

namespace OBDAVIA.Library
{
    [Serializable]
    public class AdminSettings : BusinessBase<AdminSettings>
    {
        #region Member variables
        /// <summary>
        /// Field initializers are the values used when no row is read or no database is in use.
        /// </summary>
        private bool autoShiftSchedule = true;

        private bool autoDownload;
        private string fileStore = string.Empty;
        private int minutesBeforeDownload = 15;
        private bool applyWorkingHours;
        /// <summary>
        /// Not serialized, so the calendar and its Changed handler are lost when the data portal
        /// copies the object; the WorkCalendar getter rebuilds both from workingHours on the next
        /// read.
        /// </summary>
        [NonSerialized] private WorkCalendar workCalendar;
        /// <summary>
        /// The form that is saved; it is kept in step with workCalendar by workCalendar_Changed and
        /// the WorkCalendar setter.
        /// </summary>
        private WorkingHours workingHours;
        /// <summary>
        /// Eight-byte buffer that DataPortal_Fetch fills from SettingsLastModified; AdminCache
        /// hands it to AdminSettingsChanged to tell whether the stored row was changed since this
        /// copy was read.
        /// </summary>
        private byte[] adminSettingsTimestamp = new byte[8];
        #endregion

        #region property declarations
        /// <summary>
        /// The values live in the plain fields above; these registrations are used only as keys for
        /// PropertyHasChanged.
        /// </summary>
        private static PropertyInfo<bool> AutoDownloadProperty = RegisterProperty<bool>(typeof(AdminSettings), new PropertyInfo<bool>("AutoDownload"));
        private static PropertyInfo<bool> AutoShiftScheduleProperty = RegisterProperty<bool>(typeof(AdminSettings), new PropertyInfo<bool>("AutoShiftSchedule"));
        private static PropertyInfo<string> FileStoreProperty = RegisterProperty<string>(typeof(AdminSettings), new PropertyInfo<string>("FileStore"));
        private static PropertyInfo<WorkCalendar> WorkCalendarProperty = RegisterProperty<WorkCalendar>(typeof(AdminSettings), new PropertyInfo<WorkCalendar>("WorkCalendar"));
        private static PropertyInfo<int> MinutesBeforeDownloadProperty = RegisterProperty<int>(typeof(AdminSettings), new PropertyInfo<int>("MinutesBeforeDownload"));
        private static PropertyInfo<bool> ApplyWorkingHoursProperty = RegisterProperty<bool>(typeof(AdminSettings), new PropertyInfo<bool>("ApplyWorkingHours"));
        #endregion

        #region event declarations
        /// <summary>
        /// Static, so it belongs to the type rather than to one loaded copy; AdminCache subscribes
        /// once in its static constructor.
        /// </summary>
        public static event EventHandler AdminSettingsChangedEvent;
        #endregion

        #region Constructors
        /// <summary>
        /// Private, so instances come only from GetAdminSettings or the data portal.
        /// </summary>
        private AdminSettings() { }
        #endregion

        #region event handlers
        /// <summary>
        /// Any edit to the calendar rebuilds workingHours, so the next save writes the edited
        /// calendar.
        /// </summary>
        private void workCalendar_Changed(object sender, EventArgs e)
        {
            workingHours = new WorkingHours(workCalendar);
            PropertyHasChanged(WorkCalendarProperty);
        }
        #endregion

        #region Factory methods
        public static AdminSettings GetAdminSettings(bool monitorChanges)
        {
            // With no database a new object with the field defaults is returned and nothing is
            // fetched.
            if (!Database.UseDB)
                return new AdminSettings();
            return DataPortal.Fetch<AdminSettings>(
                new Criteria() {MonitorSettings = monitorChanges});
        }

        private void DataPortal_Fetch(Criteria criteria)
        {
            using (SqlConnection cn = new SqlConnection(Database.ConnectionString))
            {
                cn.Open();
                using (SqlCommand cm = new SqlCommand("AdminDetails", cn))
                {
                    cm.CommandType = System.Data.CommandType.StoredProcedure;
                    // The dependency has to be bound to the command before ExecuteReader so that
                    // SQL Server registers the notification for this query.
                    cm.Notification = null;
                    if (criteria.MonitorSettings)
                    {
                        SqlDependency adminSettingsDep = new SqlDependency(cm);
                        adminSettingsDep.OnChange += new OnChangeEventHandler(AdminSettingsDep_OnChange);
                    }
                    string xmlWorkingHours = string.Empty;
                    using (var dr = new SafeDataReader(cm.ExecuteReader()))
                    {
                        // Each row overwrites the fields, so the last row wins; with no rows the
                        // defaults stay and workingHours ends up null.
                        while (dr.Read())
                        {
                            // The setters call PropertyHasChanged and so mark the object dirty;
                            // MarkOld below clears that state.
                            AutoDownload = dr.GetBoolean("AutoDownload");
                            AutoShiftSchedule = dr.GetBoolean("AutoShiftSchedule");
                            ApplyWorkingHours = dr.GetBoolean("ApplyWorkingHours");
                            xmlWorkingHours = dr.GetString("WorkingHours");
                            FileStore = dr.GetString("FileStore");
                            MinutesBeforeDownload = dr.GetInt32("MinutesBeforeDownload");
                            // Copies exactly eight bytes into the buffer that
                            // AdminSettingsLastModified exposes.
                            dr.GetBytes("SettingsLastModified", 0, adminSettingsTimestamp, 0, 8);
                        }
                    }
                    // An empty string, which SafeDataReader also returns for a null column, means
                    // no working hours were saved.
                    if (!string.IsNullOrEmpty(xmlWorkingHours))
                    {
                        XmlSerializer s = new XmlSerializer(typeof(WorkingHours));
                        using (StringReader sr = new StringReader(xmlWorkingHours))
                        {
                              workingHours = (WorkingHours) s.Deserialize(sr);
                        }
                    }
                    else
                        workingHours = null;
                    // Marks the object as existing and unchanged, so a save right after fetching
                    // is an update of clean data.
                    MarkOld();
                }
            }
        }

        protected override void DataPortal_Update()
        {
            // Null is passed to the database when no working hours are set.
            string xml = null;
            if (workingHours != null)
            {
                XmlSerializer s = new XmlSerializer(typeof(WorkingHours));
                using (StringWriter sw = new StringWriter())
                {
                    s.Serialize(sw, workingHours);
                    xml = sw.ToString();
                }
            }
            // The file store folder is created on save if it does not exist yet.
            if (!Directory.Exists(fileStore))
                Directory.CreateDirectory(fileStore);
            // Only the plain fields are sent; the timestamp held in this object is not refreshed
            // here.
            AdminDB.UpdateAdminSettings(autoDownload, autoShiftSchedule, applyWorkingHours, xml, fileStore, minutesBeforeDownload);
        }

        /// <summary>
        /// A SqlDependency fires once, so the handler detaches and raises the static event; the
        /// reload in AdminCache fetches again and so attaches a new dependency.
        /// </summary>
        private static void AdminSettingsDep_OnChange(object sender, SqlNotificationEventArgs e)
        {
            ((SqlDependency)sender).OnChange -= new OnChangeEventHandler(AdminSettingsDep_OnChange);
            if (AdminSettingsChangedEvent != null)
                AdminSettingsChangedEvent(null, EventArgs.Empty);
        }
        #endregion
        #region properties
        public bool AutoDownload
        {
            get { return autoDownload; }
            set
            {
                if (autoDownload != value)
                {
                    autoDownload = value;
                    PropertyHasChanged(AutoDownloadProperty);
                }
            }
        }

        public bool AutoShiftSchedule
        {
            get { return autoShiftSchedule; }
            set
            {
                if (autoShiftSchedule != value)
                {
                    autoShiftSchedule = value;
                    PropertyHasChanged(AutoShiftScheduleProperty);
                }
            }
        }

        public string FileStore
        {
            get { return fileStore; }
            set
            {
                if (fileStore != value)
                {
                    fileStore = value;
                    PropertyHasChanged(FileStoreProperty);
                }
            }
        }

        public int MinutesBeforeDownload
        {
            get { return minutesBeforeDownload; }
            set
            {
                if (minutesBeforeDownload != value)
                {
                    minutesBeforeDownload = value;
                    PropertyHasChanged(MinutesBeforeDownloadProperty);
                }
            }
        }

        public bool ApplyWorkingHours
        {
            get { return applyWorkingHours; }
            set
            {
                if (applyWorkingHours != value)
                {
                    applyWorkingHours = value;
                    PropertyHasChanged(ApplyWorkingHoursProperty);
                }
            }
        }

        public WorkCalendar WorkCalendar
        {
            get
            {
                // Built on first read: from saved working hours if there are any, otherwise an
                // empty calendar.
                if (workCalendar == null)
                {
                    if (workingHours != null)
                        workCalendar = workingHours.GetWorkCalendar();
                    else
                        workCalendar = new WorkCalendar("WorkCalendar", null);

                    // Subscribing here keeps workingHours in step with later edits of the
                    // calendar.
                    workCalendar.Changed += new EventHandler(workCalendar_Changed);
                }
                return workCalendar;
            }
            set
            {
                workCalendar = value;
                // workingHours is rebuilt at once, so the new calendar is what a save writes.
                workingHours = new WorkingHours(workCalendar);
                workCalendar.Changed += new EventHandler(workCalendar_Changed);
                PropertyHasChanged(WorkCalendarProperty);
            }
        }

        public byte[] AdminSettingsLastModified
        {
            get { return adminSettingsTimestamp; }
            set { adminSettingsTimestamp = value; }
        }
        #endregion
        protected override object GetIdValue()
        {
            // All instances return the same id, as there is only one settings record.
            return String.Empty;
        }
        [Serializable]
        private class Criteria
        {
            /// <summary>
            /// When true, DataPortal_Fetch attaches a SqlDependency to the query; AdminCache sets
            /// it from its RequestNotifications check.
            /// </summary>
            private bool monitorSettings = false;
            public bool MonitorSettings
            {
                get { return monitorSettings; }
                set { monitorSettings = value; }
            }
        }
    }
}
