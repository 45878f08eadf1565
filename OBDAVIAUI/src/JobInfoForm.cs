/*
 * Builds a plain-text report of one job, shows it in an auto-sized label, and offers buttons that
 * copy either the whole report or only a tab-separated material table to the clipboard. After the
 * form is created, SetJobInfoText must be called. It stores the job and fetches the job's material
 * list into fields, and the material button's handler later reads those fields. SetJobInfoText
 * also sizes the window, and it disables the material button when no material was listed. Each
 * resize reruns AdjustLabelSize, so the label wraps to the window width and the buttons stay drawn
 * over it.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using OBDAVIA.Library;

namespace OBDAVIA.UI
{
    /// <summary>
    /// Form to display information for selected Jobs
    /// </summary>
    public class JobInfoForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Set by SetJobInfoText and read by MaterialCoCInformation; it stays null until
        /// SetJobInfoText reaches the material step.
        /// </summary>
        private JobMaterialList jobMaterialList;
        /// <summary>
        /// Job last passed to SetJobInfoText; MaterialCoCInformation takes its start date, system
        /// name and ID for every copied row.
        /// </summary>
        private Job currentJob;

        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnCopyToClipboard;
        private System.Windows.Forms.Label lblJobInformation;
        private System.Windows.Forms.Button btnMaterialToClipboard;

        /// <summary>
        /// System designer -  here to quiet warnings
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public JobInfoForm()
        {

            InitializeComponent();
        }

        /// <summary>
        /// Create and display the information for the job in the passed form
        /// </summary>
        /// <param name="job">Job to be displayed</param>
        public void SetJobInfoText(Job job)
        {
            Text = job.Name + " - Information";
            StringBuilder infoText = new StringBuilder();
            currentJob = job;
            // Starts true and is cleared when the type lacks "scheduled" or the material list is
            // empty; at the end it sets whether the material button is enabled.
            bool hasMaterial = true;
            
            Screen displayScreen;
            

            // Any exception while building the text is logged and swallowed, and the lines
            // appended before it are still shown, so a failing lookup shortens the report instead
            // of stopping the form.
            try
            {
                // basic job
                infoText.AppendLine(string.Format("Job:  {0}", job.Name));
                infoText.AppendLine(string.Format("JobID:  {0}", job.JobID));
                infoText.AppendLine(string.Format("Type: {0}", job.Type));
                infoText.AppendLine(string.Format("Status:  {0}", job.Status));
                infoText.AppendLine(string.Format("System:  {0}", job.ModelerName));
                infoText.AppendLine(string.Format("System type:  {0}", job.Modeler.Type));
                
                infoText.AppendLine();

                infoText.AppendLine(string.Format("Owner:  {0}", job.OwnerName));
                infoText.AppendLine(string.Format("Scheduled:  {0}", job.Created));
                infoText.AppendLine(string.Format("Start:  {0}", job.StartTime));
                infoText.AppendLine(string.Format("End:  {0}", job.EndTime));

                infoText.AppendLine();

                // Is there a part list?
                bool hasPartList = job.PartList.Trim().Length > 0;

                // is there a note?
                bool hasNote = job.Note.Trim().Length > 0;

                // do we have history info for this job?
                if (job.Type.ToLower().Contains("scheduled"))
                {

                    // if there are layers, we need to show them
                    if (job.Type.ToLower().Contains("unscheduled"))
                    {
                        // Type text containing "unscheduled" also contains "scheduled", so such
                        // jobs enter this block too; they print the layer without a total, e.g.
                        // "Printed Layer: 12", while "Scheduled" gives "Printed Layer: 12 of 40".
                        infoText.AppendLine(string.Format("Printed Layer: {0}", job.CurrentLayer));
                    }
                    else
                    {
                        infoText.AppendLine(string.Format("Printed Layer: {0} of {1}", job.CurrentLayer, job.JobFile.NumberOfLayers));
                    }

                    // If there is part material, we show it...
                    if (job.PartMaterial.Trim().Length > 0)
                    {
                        // Each material and tip line is written only when its text is not blank
                        // after trimming.
                        infoText.AppendLine(string.Format("Model:  {0}", job.PartMaterial));
                    }

                    // If there is part tip
                    if (job.PartTip.Trim().Length > 0)
                    {
                        infoText.AppendLine(string.Format("Model tip:  {0}", job.PartTip));
                    }

                    // .. and support
                    if (job.SupportMaterial.Trim().Length > 0)
                    {
                        infoText.AppendLine(string.Format("Support:  {0}", job.SupportMaterial));
                    }

                    // .. and support tip
                    if (job.SupportTip.Trim().Length > 0)
                    {
                        infoText.AppendLine(string.Format("Support tip:  {0}", job.SupportTip));
                    }

                }

                // Part List, if any
                if (hasPartList)
                {
                    infoText.AppendLine();
                    // Append without a line break keeps the part list on the same line as its
                    // heading.
                    infoText.Append("Part list:");
                    infoText.AppendLine(string.Format(" {0}", job.PartList));
                }

                // Note, if any
                if (hasNote)
                {
                    infoText.AppendLine();
                    infoText.AppendLine("Note:");
                    infoText.AppendLine(string.Format("{0}", job.Note));
                }

                // Material info, if any and there is a history
                // file for the job
                if (job.Type.ToLower().Contains("scheduled"))
                {
                    infoText.AppendLine();
                    infoText.Append("Material used: ");
                    // The list is queried on every call and kept in the field, so the material
                    // button copies the same list shown here.
                    this.jobMaterialList = JobMaterialList.GetJobMaterialForJob(job.JobID);

                    if (jobMaterialList.Count == 0)
                    {
                        // Completes the "Material used: " line started above.
                        infoText.AppendLine("none.");
                        hasMaterial = false;
                    }
                    else

                    {
                        infoText.AppendLine();
                        foreach (JobMaterial jm in jobMaterialList)
                        {
                            // Each material line shows the manufacture date as two-digit day,
                            // abbreviated month name and four-digit year.
                            infoText.AppendLine(string.Format("{0}   SN: {1}   Mfg: {2}   Lot: {3}",
                                jm.MaterialType,
                                jm.MaterialSerialNumber,
                                jm.MaterialManufacturedDate.ToString("ddMMMyyyy"),
                                jm.MaterialLotNumber));
                        }
                    }
                }
                else
                {
                    // No material list is fetched for these types, so the material button has to
                    // stay disabled.
                    hasMaterial = false;
                }

            }
            catch (Exception innerEx)
            {
                OBDAVIA.Utilities.Logging.Log.Write(OBDAVIA.Utilities.Logging.LogLevel.ERROR,
                    string.Format("EXCEPTION - SetJobInfoText {0}", innerEx.Message));
            }

            // fill the text lable
            lblJobInformation.Text = infoText.ToString();

            // size the form - there must be a better way!
            displayScreen = Screen.FromControl(this);

            // The height is the label height plus 100 pixels for the title bar and buttons, capped
            // at the screen's working area; e.g. a 900-pixel label on a 768-pixel working area
            // gives 768, and AutoScroll lets the rest scroll.
            Height = (lblJobInformation.Height + 100) < displayScreen.WorkingArea.Height ?
                (lblJobInformation.Height + 100) : displayScreen.WorkingArea.Height;

            // expand the label size to fill the window minus the margins
            // and then reset the buttons
            AdjustLabelSize();
            btnMaterialToClipboard.Enabled = hasMaterial;
        }

        /// <summary>
        /// Returns a string containing just material info,
        /// useful for pasting into web-based CoC forms
        /// </summary>
        private string MaterialCoCInformation
        {
            get
            {
                // Writes one line per material: start date, system name, job ID, an empty column,
                // then type, serial, manufacture date and lot, separated by tabs so each value
                // lands in its own field when pasted.
                StringBuilder matInfoText = new StringBuilder();

                foreach (JobMaterial jm in jobMaterialList)
                {
                    matInfoText.AppendLine(string.Format("{0}\t{1}\t{2}\t\t{3}\t{4}\t{5}\t{6}",
                        currentJob.StartTime.ToShortDateString(),
                        currentJob.ModelerName,
                        currentJob.JobID,
                        jm.MaterialType,
                        jm.MaterialSerialNumber,
                        jm.MaterialManufacturedDate.ToString("ddMMMyyyy"),
                        jm.MaterialLotNumber));
                }

                return matInfoText.ToString();
            }
        }

        #region Event Handlers
        /// <summary>
        /// Click handler to place info onto the clipboard for pasting into
        /// another application
        /// </summary>
        private void btnCopyToClipboard_Click(object sender, System.EventArgs e)
        {
            // Copies exactly the label text, so the clipboard gets whatever report was shown,
            // including a shortened one after a logged exception.
            System.Windows.Forms.Clipboard.SetText(lblJobInformation.Text, TextDataFormat.Text);
        }

        /// <summary>
        /// Put just material related information in the clipboard (works in Notepad)
        /// </summary>
        private void btnMaterialToClipboard_Click(object sender, System.EventArgs e)
        {
            System.Windows.Forms.Clipboard.SetText(MaterialCoCInformation, TextDataFormat.Text);
        }
        #endregion

        /// <summary>
        /// Keeps the label sized properly for the window
        /// Keeps the buttons at the bottom in case the size changes
        /// </summary>
        private void AdjustLabelSize()
        {
            // The width is kept 20 pixels under the form's so the text wraps inside it; a height
            // of 0 sets no height limit, so the label grows downward as lines wrap.
            lblJobInformation.MaximumSize = new Size(Width - 20, 0);

            // The growing label can cover the bottom-anchored buttons, so they are brought to the
            // front to stay visible and clickable.
            btnCopyToClipboard.BringToFront();
            btnMaterialToClipboard.BringToFront();
            btnClose.BringToFront();

        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Runs after the base call so Width already holds the new size.
            AdjustLabelSize();
        }

        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so in practice only the base dispose
            // runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(JobInfoForm));
            this.btnClose = new System.Windows.Forms.Button();
            this.btnCopyToClipboard = new System.Windows.Forms.Button();
            this.lblJobInformation = new System.Windows.Forms.Label();
            this.btnMaterialToClipboard = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnClose
            // 
            this.btnClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnClose.AutoSize = true;
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(330, 212);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(128, 33);
            this.btnClose.TabIndex = 6;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // btnCopyToClipboard
            // 
            this.btnCopyToClipboard.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.btnCopyToClipboard.AutoSize = true;
            this.btnCopyToClipboard.Image = ((System.Drawing.Image)(resources.GetObject("btnCopyToClipboard.Image")));
            this.btnCopyToClipboard.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnCopyToClipboard.Location = new System.Drawing.Point(10, 212);
            this.btnCopyToClipboard.Name = "btnCopyToClipboard";
            this.btnCopyToClipboard.Size = new System.Drawing.Size(129, 33);
            this.btnCopyToClipboard.TabIndex = 4;
            this.btnCopyToClipboard.Text = "Copy all to Clipboard";
            this.btnCopyToClipboard.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnCopyToClipboard.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnCopyToClipboard.UseVisualStyleBackColor = true;
            this.btnCopyToClipboard.Click += new System.EventHandler(this.btnCopyToClipboard_Click);
            // 
            // lblJobInformation
            // 
            this.lblJobInformation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblJobInformation.AutoSize = true;
            this.lblJobInformation.Location = new System.Drawing.Point(5, 10);
            this.lblJobInformation.Margin = new System.Windows.Forms.Padding(0);
            this.lblJobInformation.Name = "lblJobInformation";
            this.lblJobInformation.Padding = new System.Windows.Forms.Padding(5);
            this.lblJobInformation.Size = new System.Drawing.Size(38, 23);
            this.lblJobInformation.TabIndex = 0;
            this.lblJobInformation.Text = "<...>";
            // 
            // btnMaterialToClipboard
            // 
            this.btnMaterialToClipboard.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnMaterialToClipboard.AutoSize = true;
            this.btnMaterialToClipboard.Image = ((System.Drawing.Image)(resources.GetObject("btnMaterialToClipboard.Image")));
            this.btnMaterialToClipboard.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnMaterialToClipboard.Location = new System.Drawing.Point(170, 212);
            this.btnMaterialToClipboard.Name = "btnMaterialToClipboard";
            this.btnMaterialToClipboard.Size = new System.Drawing.Size(128, 33);
            this.btnMaterialToClipboard.TabIndex = 5;
            this.btnMaterialToClipboard.Text = "Material to clipboard";
            this.btnMaterialToClipboard.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnMaterialToClipboard.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnMaterialToClipboard.UseVisualStyleBackColor = true;
            this.btnMaterialToClipboard.Click += new System.EventHandler(this.btnMaterialToClipboard_Click);
            // 
            // JobInfoForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(467, 257);
            this.Controls.Add(this.btnMaterialToClipboard);
            this.Controls.Add(this.lblJobInformation);
            this.Controls.Add(this.btnCopyToClipboard);
            this.Controls.Add(this.btnClose);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(475, 175);
            this.Name = "JobInfoForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Job Information";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
