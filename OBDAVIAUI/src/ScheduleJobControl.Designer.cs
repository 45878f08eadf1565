namespace OBDAVIA.UI
{
    partial class ScheduleJobControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.lblModeler = new System.Windows.Forms.Label();
            this.cbModelers = new System.Windows.Forms.ComboBox();
            this.lblJobType = new System.Windows.Forms.Label();
            this.cbJobType = new System.Windows.Forms.ComboBox();
            this.lblJobName = new System.Windows.Forms.Label();
            this.txtJobName = new System.Windows.Forms.TextBox();
            this.lblCmbFile = new System.Windows.Forms.Label();
            this.txtCmbFile = new System.Windows.Forms.TextBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.lblFileInfo = new System.Windows.Forms.Label();
            this.lblStart = new System.Windows.Forms.Label();
            this.dtpStart = new System.Windows.Forms.DateTimePicker();
            this.btnNextAvailable = new System.Windows.Forms.Button();
            this.lblDuration = new System.Windows.Forms.Label();
            this.nudHours = new System.Windows.Forms.NumericUpDown();
            this.lblHours = new System.Windows.Forms.Label();
            this.nudMinutes = new System.Windows.Forms.NumericUpDown();
            this.lblMinutes = new System.Windows.Forms.Label();
            this.lblNote = new System.Windows.Forms.Label();
            this.txtNote = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.nudHours)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudMinutes)).BeginInit();
            this.SuspendLayout();
            // 
            // lblModeler
            // 
            this.lblModeler.AutoSize = true;
            this.lblModeler.Location = new System.Drawing.Point(13, 16);
            this.lblModeler.Name = "lblModeler";
            this.lblModeler.Size = new System.Drawing.Size(44, 13);
            this.lblModeler.TabIndex = 0;
            this.lblModeler.Text = "System:";
            // 
            // cbModelers
            // 
            this.cbModelers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbModelers.FormattingEnabled = true;
            this.cbModelers.Location = new System.Drawing.Point(116, 13);
            this.cbModelers.Name = "cbModelers";
            this.cbModelers.Size = new System.Drawing.Size(300, 21);
            this.cbModelers.TabIndex = 1;
            // 
            // lblJobType
            // 
            this.lblJobType.AutoSize = true;
            this.lblJobType.Location = new System.Drawing.Point(13, 46);
            this.lblJobType.Name = "lblJobType";
            this.lblJobType.Size = new System.Drawing.Size(34, 13);
            this.lblJobType.TabIndex = 2;
            this.lblJobType.Text = "Type:";
            // 
            // cbJobType
            // 
            this.cbJobType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbJobType.FormattingEnabled = true;
            this.cbJobType.Location = new System.Drawing.Point(116, 43);
            this.cbJobType.Name = "cbJobType";
            this.cbJobType.Size = new System.Drawing.Size(200, 21);
            this.cbJobType.TabIndex = 3;
            this.cbJobType.SelectedIndexChanged += new System.EventHandler(this.cbJobType_SelectedIndexChanged);
            // 
            // lblJobName
            // 
            this.lblJobName.AutoSize = true;
            this.lblJobName.Location = new System.Drawing.Point(13, 76);
            this.lblJobName.Name = "lblJobName";
            this.lblJobName.Size = new System.Drawing.Size(56, 13);
            this.lblJobName.TabIndex = 4;
            this.lblJobName.Text = "Job name:";
            // 
            // txtJobName
            // 
            this.txtJobName.Location = new System.Drawing.Point(116, 73);
            this.txtJobName.Name = "txtJobName";
            this.txtJobName.Size = new System.Drawing.Size(300, 20);
            this.txtJobName.TabIndex = 5;
            // 
            // lblCmbFile
            // 
            this.lblCmbFile.AutoSize = true;
            this.lblCmbFile.Location = new System.Drawing.Point(13, 106);
            this.lblCmbFile.Name = "lblCmbFile";
            this.lblCmbFile.Size = new System.Drawing.Size(53, 13);
            this.lblCmbFile.TabIndex = 6;
            this.lblCmbFile.Text = "CMB file:";
            // 
            // txtCmbFile
            // 
            this.txtCmbFile.Location = new System.Drawing.Point(116, 103);
            this.txtCmbFile.Name = "txtCmbFile";
            this.txtCmbFile.Size = new System.Drawing.Size(380, 20);
            this.txtCmbFile.TabIndex = 7;
            this.txtCmbFile.Leave += new System.EventHandler(this.txtCmbFile_Leave);
            // 
            // btnBrowse
            // 
            this.btnBrowse.Location = new System.Drawing.Point(502, 101);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(75, 23);
            this.btnBrowse.TabIndex = 8;
            this.btnBrowse.Text = "Browse...";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // lblFileInfo
            // 
            this.lblFileInfo.Location = new System.Drawing.Point(116, 128);
            this.lblFileInfo.Name = "lblFileInfo";
            this.lblFileInfo.Size = new System.Drawing.Size(460, 32);
            this.lblFileInfo.TabIndex = 9;
            // 
            // lblStart
            // 
            this.lblStart.AutoSize = true;
            this.lblStart.Location = new System.Drawing.Point(13, 169);
            this.lblStart.Name = "lblStart";
            this.lblStart.Size = new System.Drawing.Size(32, 13);
            this.lblStart.TabIndex = 10;
            this.lblStart.Text = "Start:";
            // 
            // dtpStart
            // 
            this.dtpStart.CustomFormat = "ddd MM/dd/yyyy  hh:mm tt";
            this.dtpStart.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpStart.Location = new System.Drawing.Point(116, 166);
            this.dtpStart.Name = "dtpStart";
            this.dtpStart.ShowUpDown = true;
            this.dtpStart.Size = new System.Drawing.Size(200, 20);
            this.dtpStart.TabIndex = 11;
            // 
            // btnNextAvailable
            // 
            this.btnNextAvailable.Location = new System.Drawing.Point(322, 164);
            this.btnNextAvailable.Name = "btnNextAvailable";
            this.btnNextAvailable.Size = new System.Drawing.Size(110, 23);
            this.btnNextAvailable.TabIndex = 12;
            this.btnNextAvailable.Text = "Next available";
            this.btnNextAvailable.UseVisualStyleBackColor = true;
            this.btnNextAvailable.Click += new System.EventHandler(this.btnNextAvailable_Click);
            // 
            // lblDuration
            // 
            this.lblDuration.AutoSize = true;
            this.lblDuration.Location = new System.Drawing.Point(13, 199);
            this.lblDuration.Name = "lblDuration";
            this.lblDuration.Size = new System.Drawing.Size(43, 13);
            this.lblDuration.TabIndex = 13;
            this.lblDuration.Text = "Length:";
            // 
            // nudHours
            // 
            this.nudHours.Location = new System.Drawing.Point(116, 196);
            this.nudHours.Maximum = new decimal(new int[] { 999, 0, 0, 0 });
            this.nudHours.Name = "nudHours";
            this.nudHours.Size = new System.Drawing.Size(55, 20);
            this.nudHours.TabIndex = 14;
            this.nudHours.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // lblHours
            // 
            this.lblHours.AutoSize = true;
            this.lblHours.Location = new System.Drawing.Point(174, 199);
            this.lblHours.Name = "lblHours";
            this.lblHours.Size = new System.Drawing.Size(18, 13);
            this.lblHours.TabIndex = 15;
            this.lblHours.Text = "hr";
            // 
            // nudMinutes
            // 
            this.nudMinutes.Location = new System.Drawing.Point(200, 196);
            this.nudMinutes.Maximum = new decimal(new int[] { 59, 0, 0, 0 });
            this.nudMinutes.Name = "nudMinutes";
            this.nudMinutes.Size = new System.Drawing.Size(45, 20);
            this.nudMinutes.TabIndex = 16;
            // 
            // lblMinutes
            // 
            this.lblMinutes.AutoSize = true;
            this.lblMinutes.Location = new System.Drawing.Point(248, 199);
            this.lblMinutes.Name = "lblMinutes";
            this.lblMinutes.Size = new System.Drawing.Size(23, 13);
            this.lblMinutes.TabIndex = 17;
            this.lblMinutes.Text = "min";
            // 
            // lblNote
            // 
            this.lblNote.AutoSize = true;
            this.lblNote.Location = new System.Drawing.Point(13, 229);
            this.lblNote.Name = "lblNote";
            this.lblNote.Size = new System.Drawing.Size(33, 13);
            this.lblNote.TabIndex = 18;
            this.lblNote.Text = "Note:";
            // 
            // txtNote
            // 
            this.txtNote.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtNote.Location = new System.Drawing.Point(116, 226);
            this.txtNote.Multiline = true;
            this.txtNote.Name = "txtNote";
            this.txtNote.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtNote.Size = new System.Drawing.Size(460, 90);
            this.txtNote.TabIndex = 19;
            // 
            // ScheduleJobControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.lblModeler);
            this.Controls.Add(this.cbModelers);
            this.Controls.Add(this.lblJobType);
            this.Controls.Add(this.cbJobType);
            this.Controls.Add(this.lblJobName);
            this.Controls.Add(this.txtJobName);
            this.Controls.Add(this.lblCmbFile);
            this.Controls.Add(this.txtCmbFile);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.lblFileInfo);
            this.Controls.Add(this.lblStart);
            this.Controls.Add(this.dtpStart);
            this.Controls.Add(this.btnNextAvailable);
            this.Controls.Add(this.lblDuration);
            this.Controls.Add(this.nudHours);
            this.Controls.Add(this.lblHours);
            this.Controls.Add(this.nudMinutes);
            this.Controls.Add(this.lblMinutes);
            this.Controls.Add(this.lblNote);
            this.Controls.Add(this.txtNote);
            this.Name = "ScheduleJobControl";
            this.Size = new System.Drawing.Size(600, 330);
            this.Load += new System.EventHandler(this.ScheduleJobControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.nudHours)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudMinutes)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblModeler;
        private System.Windows.Forms.ComboBox cbModelers;
        private System.Windows.Forms.Label lblJobType;
        private System.Windows.Forms.ComboBox cbJobType;
        private System.Windows.Forms.Label lblJobName;
        private System.Windows.Forms.TextBox txtJobName;
        private System.Windows.Forms.Label lblCmbFile;
        private System.Windows.Forms.TextBox txtCmbFile;
        private System.Windows.Forms.Button btnBrowse;
        private System.Windows.Forms.Label lblFileInfo;
        private System.Windows.Forms.Label lblStart;
        private System.Windows.Forms.DateTimePicker dtpStart;
        private System.Windows.Forms.Button btnNextAvailable;
        private System.Windows.Forms.Label lblDuration;
        private System.Windows.Forms.NumericUpDown nudHours;
        private System.Windows.Forms.Label lblHours;
        private System.Windows.Forms.NumericUpDown nudMinutes;
        private System.Windows.Forms.Label lblMinutes;
        private System.Windows.Forms.Label lblNote;
        private System.Windows.Forms.TextBox txtNote;
    }
}
