/*
 * Shows a dialog that collects a new date, a new time and, optionally, a time zone for the
 * modeler. It exposes the chosen values as separate integer properties plus an Olson zone name.
 * Construction runs InitializeComponent first and then InitDisplay. InitDisplay lines up the OK
 * and Cancel buttons, then either shrinks the form to drop the time zone row or loads the system
 * zones into the combo box and reads windowsZones.xml from the startup folder into a map.
 * NewOlsonTimeZone relies on the combo box index lining up with the stored zone collection, and on
 * that map.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;

namespace PrinterServices
{
    /// <summary>
    /// Lets the user change modeler's date and/or time
    /// </summary>
    public class ModelerTime : commonnet.DialogFormBase
    {
        /// <summary>
        /// System zones in the same order as the combo box's data source, so a selected index
        /// addresses the matching entry; stays null when the time zone row is hidden.
        /// </summary>
        private System.Collections.ObjectModel.ReadOnlyCollection<TimeZoneInfo> _tzCollection;
        /// <summary>
        /// Filled by BuildMap: the key is each mapZone's other attribute and the value is its type
        /// attribute. Stays empty if the file is missing, and null if zones were never loaded.
        /// </summary>
        private Dictionary<string, string> _tzMap;

        private commonnet.ClippedPanel groupBox1;
        private Label lblCurrentLabel;
        private Label lblNewDate;
        private Label lblNewTime;
        private Label lblCurrentTime;
        private DateTimePicker dtpNewDate;
        private DateTimePicker dtpNewTime;
        private ComboBox cbTimeZones;
        private Label lblTimeZone;
        private Container components;

        /// <param name="includeTimeZone">if true, include a drop-down list for new time zone (in addition to date and time)</param>
        public ModelerTime(bool includeTimeZone)
        {
            InitializeComponent();
            InitDisplay(includeTimeZone);
        }
        
        public ModelerTime()
        {
            InitializeComponent();
            InitDisplay(false);
        }

        /// <summary>
        /// Write-only; the text is shown as-is in the current-time label and is never parsed.
        /// </summary>
        public string OldDateTime
        {
            set
            {
                lblCurrentTime.Text = value;
            }
        }

        /// <summary>
        /// Date parts come from dtpNewDate and time parts from dtpNewTime, so callers combine the
        /// two pickers themselves; the date picker's MinDate keeps NewYear at 1970 or later.
        /// </summary>
        public int NewDay
        {
            get
            {
                DateTime dt = dtpNewDate.Value;
                return dt.Day;
            }
        }

        public int NewMonth
        {
            get
            {
                DateTime dt = dtpNewDate.Value;
                return dt.Month;
            }
        }

        public int NewYear
        {
            get
            {
                DateTime dt = dtpNewDate.Value;
                return dt.Year;
            }
        }

        public int NewHour
        {
            get
            {
                DateTime dt = dtpNewTime.Value;
                return dt.Hour;
            }
        }

        public int NewMinute
        {
            get
            {
                DateTime dt = dtpNewTime.Value;
                return dt.Minute;
            }
        }

        public int NewSecond
        {
            get
            {
                DateTime dt = dtpNewTime.Value;
                return dt.Second;
            }
        }

        /// <summary>
        /// Returns "Etc/GMT" when zones were never loaded or the map is empty. A zone not in the
        /// map falls back to the whole hours of its base offset: +5:30 gives "Etc/GMT-5", -3:00
        /// gives "Etc/GMT+3" (Olson Etc names invert the sign), and 0 gives "Etc/GMT0".
        /// </summary>
        public string NewOlsonTimeZone
        {
            get
            {
                ReadOnlyCollection<TimeZoneInfo> coll = _tzCollection;
                if (coll != null && coll.Count > 0)
                {

                    Dictionary<string, string> map = _tzMap;
                    if (map != null && map.Count > 0)
                    {
                        // With no selection the local zone is used; otherwise the index is valid
                        // because the combo box is bound to _tzCollection itself.
                        var tz = cbTimeZones.SelectedIndex >= 0 ? _tzCollection[cbTimeZones.SelectedIndex] : TimeZoneInfo.Local;

                        {
                            // Lookup is by Id, not by StandardName or DisplayName.
                            if (_tzMap.ContainsKey(tz.Id))
                            {
                                return _tzMap[tz.Id];
                            }
                            else
                            {
                                // Only the whole-hour part of BaseUtcOffset counts and daylight
                                // saving is ignored, so -3:30 has Hours -3 and also yields
                                // Etc/GMT+3.
                                var diff = tz.BaseUtcOffset;
                                if (diff.Hours > 0)
                                {
                                    return String.Format("Etc/GMT-{0}",diff.Hours);
                                }
                                else
                                {
                                    return String.Format("Etc/GMT{0}{1}", diff.Hours < 0 ? "+" : "", -diff.Hours);
                                }
                            }
                        }

                    }
                }
                return "Etc/GMT";
            }
        }

        /// <summary>
        /// Load the TimeZoneInfo[] from the system and saves it for future reference
        /// Also sets those TimeZones in the ComboBox.
        /// </summary>
        private void LoadTimeZones()
        {
            ReadOnlyCollection<TimeZoneInfo> svrTimeZones = TimeZoneInfo.GetSystemTimeZones();
            _tzCollection = svrTimeZones;

            // Binding this same collection keeps combo indexes aligned with _tzCollection; setting
            // the text to the local display name then preselects the local zone.
            cbTimeZones.DataSource = svrTimeZones;
            string displayName = TimeZoneInfo.Local.DisplayName;
            cbTimeZones.Text = displayName;

            // The map is built only when zones are loaded, so it exists only for dialogs that show
            // the time zone row.
            BuildMap();

        }

        /// <summary>
        /// Used to convert Windows time zone names to Olson time zones, which is what the Printer uses
        /// </summary>
        private void BuildMap()
        {
            // Recreated on each call, so the map never keeps entries from an earlier load.
            _tzMap = new Dictionary<string, string>();
            
            // Read from the application's startup folder; if the file is absent the map stays
            // empty and NewOlsonTimeZone returns Etc/GMT.
            string path = Path.Combine(Application.StartupPath,"windowsZones.xml");

            if (File.Exists(path))
            {

                using (var sr = new StreamReader(path))
                using (var reader = XmlReader.Create(sr, new XmlReaderSettings { XmlResolver = null, ProhibitDtd = false }))
                {
                    // A parse error, or a repeated key that makes Add throw, ends the loop;
                    // entries added before that stay in the map and the error only reaches debug
                    // output.
                    try
                    {
                        var doc = new XPathDocument(reader);
                        var nav = doc.CreateNavigator();
                        var iter = nav.Select("/supplementalData/windowsZones/mapTimezones/mapZone");
                        while (iter.MoveNext())
                        {
                            XPathNavigator cur = iter.Current;
                            if (cur != null)
                            {
                                string territory = cur.GetAttribute("territory", "");
                                // Only rows for territory 001 are kept, which limits each zone to
                                // one row.
                                if (territory.Equals("001"))
                                {
                                    string winName = cur.GetAttribute("type", "");
                                    string olson = cur.GetAttribute("other", "");
                                    _tzMap.Add(olson, winName);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine(String.Format("CATEX: ** Excep in ModelerTime.BuildMap, [{0}]", ex.ToString())); 
                    }
                }
            }
        }

        /// <summary>
        /// Unless either RaldezaUtil check is true, the current-time caption is replaced from the
        /// application resources. The buttons are then placed so Cancel's right edge meets the
        /// group box's right edge, and OK sits left of Cancel with a gap equal to the group box's
        /// X. With a group box at X 12 and 300 wide and both buttons 75 wide, Cancel goes to 237
        /// and OK to 150, ending at 225, 12 pixels before Cancel.
        /// </summary>
        private void InitDisplay(bool includeTimeZone)
        {

            if (!commonnet.RaldezaUtil.IsCatalystEX() && !commonnet.RaldezaUtil.IsDesignjet3D())
            {
                ResourceManager resman = commonnet.RaldezaUtil.GetApplicationResources();
                lblCurrentLabel.Text = resman.GetString("ModelerTime.lblCurrentLabel.Text");
            }


            Size diag = groupBox1.Size;

            Size btnSize = bcCancel.Size;
            Point btnLoc = bcCancel.Location;
            Point grpLoc = groupBox1.Location;
            int workingX = grpLoc.X - btnSize.Width;
            btnLoc.X = diag.Width + workingX;
            bcCancel.Location = btnLoc;

            Size size2 = bcOK.Size;
            Point loc2 = bcOK.Location;

            int workingX2 = btnLoc.X - size2.Width;

            loc2.X = workingX2 - grpLoc.X;
            bcOK.Location = loc2;

            if (!includeTimeZone)
            {
                lblTimeZone.Visible = false;
                cbTimeZones.Visible = false;
                Point tzLoc = lblTimeZone.Location;
                Point lblLoc = lblNewTime.Location;
                // The removed height is the vertical distance from the new-time label to the time
                // zone label; the group box and the client area both shrink by that amount.
                int newSize = tzLoc.Y - lblLoc.Y;
                diag.Height = diag.Height - newSize;
                groupBox1.Size = diag;
                Size clSize = this.ClientSize;
                clSize.Height = clSize.Height - newSize;
                this.ClientSize = clSize;
            }
            else
            {
                LoadTimeZones();
            }
        }

        /// <summary>
        /// Runs when the form is first shown and gives OK the initial focus.
        /// </summary>
        private void ModelerTime_Load(object sender, EventArgs e)
        {
            cbTimeZones.SelectionLength = 0;       // default is to highlight the text
            bcOK.Focus();
        }

        /// <summary>
        /// Creates the controls, applies their text, sizes and positions from the form's resource
        /// file and hooks the Load handler; InitDisplay depends on those sizes and positions.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ModelerTime));
            this.groupBox1 = new commonnet.ClippedPanel();
            this.dtpNewTime = new DateTimePicker();
            this.dtpNewDate = new DateTimePicker();
            this.lblCurrentTime = new Label();
            this.lblNewTime = new Label();
            this.lblNewDate = new Label();
            this.lblCurrentLabel = new Label();
            this.lblTimeZone = new Label();
            this.cbTimeZones = new ComboBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // bcCancel
            // 
            resources.ApplyResources(this.bcCancel, "bcCancel");
            // 
            // bcOK
            // 
            resources.ApplyResources(this.bcOK, "bcOK");
            // 
            // groupBox1
            // 
            this.groupBox1.BackColor = SystemColors.ControlLightLight;
            this.groupBox1.ClipBottomLeft = false;
            this.groupBox1.ClipBottomRight = false;
            this.groupBox1.ClipTopLeft = false;
            this.groupBox1.ClipTopRight = false;
            this.groupBox1.ColoredBorder = false;
            this.groupBox1.Controls.Add(this.cbTimeZones);
            this.groupBox1.Controls.Add(this.lblTimeZone);
            this.groupBox1.Controls.Add(this.dtpNewTime);
            this.groupBox1.Controls.Add(this.dtpNewDate);
            this.groupBox1.Controls.Add(this.lblCurrentTime);
            this.groupBox1.Controls.Add(this.lblNewTime);
            this.groupBox1.Controls.Add(this.lblNewDate);
            this.groupBox1.Controls.Add(this.lblCurrentLabel);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            // 
            // dtpNewTime
            // 
            resources.ApplyResources(this.dtpNewTime, "dtpNewTime");
            this.dtpNewTime.Format = DateTimePickerFormat.Time;
            this.dtpNewTime.Name = "dtpNewTime";
            this.dtpNewTime.ShowUpDown = true;
            // 
            // dtpNewDate
            // 
            resources.ApplyResources(this.dtpNewDate, "dtpNewDate");
            this.dtpNewDate.MinDate = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            this.dtpNewDate.Name = "dtpNewDate";
            // 
            // lblCurrentTime
            // 
            resources.ApplyResources(this.lblCurrentTime, "lblCurrentTime");
            this.lblCurrentTime.Name = "lblCurrentTime";
            // 
            // lblNewTime
            // 
            resources.ApplyResources(this.lblNewTime, "lblNewTime");
            this.lblNewTime.Name = "lblNewTime";
            // 
            // lblNewDate
            // 
            resources.ApplyResources(this.lblNewDate, "lblNewDate");
            this.lblNewDate.Name = "lblNewDate";
            // 
            // lblCurrentLabel
            // 
            resources.ApplyResources(this.lblCurrentLabel, "lblCurrentLabel");
            this.lblCurrentLabel.Name = "lblCurrentLabel";
            // 
            // lblTimeZone
            // 
            resources.ApplyResources(this.lblTimeZone, "lblTimeZone");
            this.lblTimeZone.Name = "lblTimeZone";
            // 
            // cbTimeZones
            // 
            this.cbTimeZones.FormattingEnabled = true;
            resources.ApplyResources(this.cbTimeZones, "cbTimeZones");
            this.cbTimeZones.Name = "cbTimeZones";
            // 
            // ModelerTime
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.groupBox1);
            this.Name = "ModelerTime";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.Load += new EventHandler(this.ModelerTime_Load);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Disposes the components container when disposing explicitly and it exists, then lets the
        /// base form release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
