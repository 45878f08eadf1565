/*
 * Shows the current printer's name and state, the job it is building and its queue. ImportSubjects
 * takes the ModelerInfo, ModelerStatusData and DisplayUnits subjects and subscribes to their
 * change events. Each event ends in UpdateDisplay, which is marshalled to the UI thread once the
 * control has a handle. UpdateDisplay rebuilds everything from the MachineStatusCurrentJob and
 * QueueItem tables, turning cells into text through Field and then reformatting times and volumes.
 * Column widths go in and out of the main window's shared settings stream.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using commonnet;

namespace PrinterQueue
{
    /// <summary>
    /// The Status tab's view of the current printer: its state, the job it is building and the
    /// jobs waiting in its queue, from the printer's last status (the ModelerStatusData subject:
    /// tables MachineStatusCurrentJob and QueueItem).
    /// </summary>
    public class PrinterQueueControl : UserControl
    {
        /// <summary>This control's section of the main window's settings file.</summary>
        [Serializable]
        private class PrinterQueueSettings
        {
            public int[] ColumnWidths;
        }

        /// <summary>
        /// The QueueItem column read for each list view column, in the same order, so cell index 3
        /// is the build time and 4 and 5 are the material volumes that UpdateDisplay reformats.
        /// </summary>
        private static readonly string[] _queueColumns = new string[]
        {
            "jobName", "owner", "submitTime", "estimatedBuildTime", "partTotalMatl", "supportTotalMatl"
        };

        private ModelerInfo _modelerInfo;
        private ModelerStatusData _modelerStatusData;
        private DisplayUnits _displayUnits;

        private Label lblPrinter;
        private GroupBox gbCurrentJob;
        private Label lblCurrentJob;
        private GroupBox gbQueue;
        private ListView lvQueue;

        public PrinterQueueControl()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.lblPrinter = new Label();
            this.gbCurrentJob = new GroupBox();
            this.lblCurrentJob = new Label();
            this.gbQueue = new GroupBox();
            this.lvQueue = new ListView();
            this.gbCurrentJob.SuspendLayout();
            this.gbQueue.SuspendLayout();
            this.SuspendLayout();

            this.lblPrinter.Name = "lblPrinter";
            this.lblPrinter.Dock = DockStyle.Top;
            this.lblPrinter.Height = 24;
            this.lblPrinter.Font = new Font(this.Font, FontStyle.Bold);
            this.lblPrinter.TextAlign = ContentAlignment.MiddleLeft;

            this.gbCurrentJob.Text = "Current job";
            this.gbCurrentJob.Dock = DockStyle.Top;
            this.gbCurrentJob.Height = 64;
            this.lblCurrentJob.Name = "lblCurrentJob";
            this.lblCurrentJob.Dock = DockStyle.Fill;
            this.lblCurrentJob.TextAlign = ContentAlignment.MiddleLeft;
            this.gbCurrentJob.Controls.Add(this.lblCurrentJob);

            this.gbQueue.Text = "Queue";
            this.gbQueue.Dock = DockStyle.Fill;
            this.lvQueue.Name = "lvQueue";
            this.lvQueue.Dock = DockStyle.Fill;
            this.lvQueue.View = View.Details;
            this.lvQueue.FullRowSelect = true;
            this.lvQueue.HideSelection = false;
            this.lvQueue.Columns.Add("Job", 200);
            this.lvQueue.Columns.Add("Owner", 100);
            this.lvQueue.Columns.Add("Submitted", 140);
            this.lvQueue.Columns.Add("Est. build time", 100);
            this.lvQueue.Columns.Add("Model material", 100);
            this.lvQueue.Columns.Add("Support material", 100);
            this.gbQueue.Controls.Add(this.lvQueue);

            this.Controls.Add(this.gbQueue);
            this.Controls.Add(this.gbCurrentJob);
            this.Controls.Add(this.lblPrinter);
            this.Name = "PrinterQueueControl";
            this.Size = new Size(700, 320);
            this.gbCurrentJob.ResumeLayout(false);
            this.gbQueue.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>The queue as shown: one row a job, in the printer's order.</summary>
        public ListView.ListViewItemCollection QueueItems
        {
            get { return this.lvQueue.Items; }
        }

        public string CurrentJobText
        {
            get { return this.lblCurrentJob.Text; }
        }

        /// <summary>
        /// Subjects are matched by their full type name, and any other subject is ignored. The
        /// display is filled once at the end, so it reflects whatever the subjects already hold.
        /// </summary>
        public void ImportSubjects(ArrayList subjects)
        {
            foreach (object subject in subjects)
            {
                string type = subject.GetType().ToString();
                if (type.Equals("commonnet.ModelerInfo"))
                {
                    _modelerInfo = (ModelerInfo)subject;
                    _modelerInfo.ModelerNameChangeEvent += new ModelerInfo.ModelerNameEventHandler(this.ModelerChangeHandler);
                    _modelerInfo.ModelerStatusChangeEvent += new ModelerInfo.ModelerStatusEventHandler(this.ModelerChangeHandler);
                }
                else if (type.Equals("commonnet.ModelerStatusData"))
                {
                    _modelerStatusData = (ModelerStatusData)subject;
                    _modelerStatusData.ModelerStatusDataChangeEvent += new ModelerStatusData.ModelerStatusDataEventHandler(this.StatusDataChangeHandler);
                }
                else if (type.Equals("commonnet.DisplayUnits"))
                {
                    _displayUnits = (DisplayUnits)subject;
                    // A change of units redraws the queue, so the volumes are converted again.
                    _displayUnits.UnitChangeEvent += new DisplayUnits.DisplayUnitEventHandler(this.StatusDataChangeHandler);
                }
            }
            UpdateDisplay();
        }

        private void ModelerChangeHandler(object subj, object owner)
        {
            UpdateDisplayOnUIThread();
        }

        private void StatusDataChangeHandler(object subj, object owner)
        {
            UpdateDisplayOnUIThread();
        }

        // Status arrives from the status server's thread.
        private void UpdateDisplayOnUIThread()
        {
            // BeginInvoke needs a window handle, so before the handle exists the update runs
            // directly on the calling thread.
            if (this.IsHandleCreated && this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(this.UpdateDisplay));
            }
            else
            {
                UpdateDisplay();
            }
        }

        /// <summary>Shows the printer, its current job and its queue from the last status.</summary>
        public void UpdateDisplay()
        {
            // With no printer, or a printer with an empty name, the printer line is blank.
            if (_modelerInfo != null && _modelerInfo.ModelerName.Length > 0)
            {
                this.lblPrinter.Text = String.Format("{0}: {1}", _modelerInfo.ModelerName, _modelerInfo.ModelerStatusLocalized);
            }
            else
            {
                this.lblPrinter.Text = "";
            }

            DataSet ds = (_modelerStatusData != null) ? _modelerStatusData.DataSet : null;
            this.lblCurrentJob.Text = "";
            // Only the first row of MachineStatusCurrentJob counts, and a row with no job name
            // leaves the label blank.
            if (ds != null && ds.Tables.Contains("MachineStatusCurrentJob") && ds.Tables["MachineStatusCurrentJob"].Rows.Count > 0)
            {
                DataRow job = ds.Tables["MachineStatusCurrentJob"].Rows[0];
                string name = Field(job, "jobName");
                if (name.Length > 0)
                {
                    string remaining = Field(job, "timeRemaining");
                    // For a job "bracket" with a time remaining, the label reads "bracket  ("
                    // followed by the localized time and ")"; with no time it is just "bracket".
                    this.lblCurrentJob.Text = (remaining.Length > 0)
                        ? String.Format("{0}  ({1})", name, RaldezaUtil.LocalizeTimeRemaining(remaining))
                        : name;
                }
            }

            // The list is cleared and rebuilt on every status change; BeginUpdate holds off
            // redrawing until all rows are in.
            this.lvQueue.BeginUpdate();
            this.lvQueue.Items.Clear();
            if (ds != null && ds.Tables.Contains("QueueItem"))
            {
                foreach (DataRow row in ds.Tables["QueueItem"].Rows)
                {
                    // Queue rows without a job name are left out.
                    if (Field(row, "jobName").Length == 0)
                    {
                        continue;
                    }
                    string[] cells = new string[_queueColumns.Length];
                    for (int i = 0; i < _queueColumns.Length; i++)
                    {
                        cells[i] = Field(row, _queueColumns[i]);
                    }
                    cells[3] = RaldezaUtil.LocalizeTimeRemaining(cells[3]);
                    cells[4] = Volume(cells[4]);
                    cells[5] = Volume(cells[5]);
                    this.lvQueue.Items.Add(new ListViewItem(cells));
                }
            }
            this.lvQueue.EndUpdate();
        }

        private static string Field(DataRow row, string column)
        {
            // A missing column or a database null gives "", so callers only need to test the
            // length.
            if (!row.Table.Columns.Contains(column) || row[column] == DBNull.Value)
            {
                return "";
            }
            object value = row[column];
            // Numbers are written in the current culture, which is the culture Volume parses them
            // back with.
            return (value is IFormattable) ? ((IFormattable)value).ToString(null, CultureInfo.CurrentCulture) : value.ToString();
        }

        // A material volume (cubic inches) in the display units.
        private string Volume(string cubicInches)
        {
            double vol;
            // Text that isn't a number, or no DisplayUnits subject, is shown unchanged.
            if (_displayUnits == null || !double.TryParse(cubicInches, NumberStyles.Float, CultureInfo.CurrentCulture, out vol))
            {
                return cubicInches;
            }
            // The converted volume is shown with two decimals, followed by the unit name.
            return String.Format("{0:F2} {1}", _displayUnits.VolumeToDisplayUnits(vol), _displayUnits.CubicVolumeUnits);
        }

        public void SaveSettings(BinaryFormatter bf, FileStream fs)
        {
            PrinterQueueSettings pqs = new PrinterQueueSettings();
            // One width for each column as it is now.
            pqs.ColumnWidths = new int[this.lvQueue.Columns.Count];
            for (int i = 0; i < pqs.ColumnWidths.Length; i++)
            {
                pqs.ColumnWidths[i] = this.lvQueue.Columns[i].Width;
            }
            bf.Serialize(fs, pqs);
        }

        public void RestoreSettings(BinaryFormatter bf, FileStream fs)
        {
            // Reads the next object in the shared stream, so it has to be called at the same point
            // at which SaveSettings wrote its section.
            PrinterQueueSettings pqs = (PrinterQueueSettings)bf.Deserialize(fs);
            // Stops at the shorter of the saved widths and the current columns; a null array
            // restores nothing.
            for (int i = 0; pqs.ColumnWidths != null && i < pqs.ColumnWidths.Length && i < this.lvQueue.Columns.Count; i++)
            {
                this.lvQueue.Columns[i].Width = pqs.ColumnWidths[i];
            }
        }
    }
}
