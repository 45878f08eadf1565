using System;
using System.Collections.Generic;

using System.Windows.Forms;

namespace OBDAVIA.Controls
{
  public partial class OBDAVIAMainView
  {
    private System.ComponentModel.IContainer components;
    private OBDAVIA.Controls.ScheduleView scheduleView1;

    private StatusStrip statusStrip1;
    private ToolStripStatusLabel toolStripStatusDate;
    private ToolStripStatusLabel toolStripStatusLabel1;
    private ToolStripStatusLabel toolStripStatusLabel2;
    private ToolStripMenuItem scheduleToolStripMenuItem;
    public MenuStrip menuStrip1;
    private ToolStripMenuItem fileToolStripMenuItem;
    private ToolStripMenuItem testToolStripMenuItem;
    private OBDAVIA.UI.ButtonPanelBase buttonPanelBase1;
    private Button btnPackJob;
    private Button btnScheduleJob;
    private Button btnJobs;


    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
			if( disposing && components != null)
        components.Dispose();

			base.Dispose( disposing );
    }

    #region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
    {
      this.statusStrip1 = new System.Windows.Forms.StatusStrip();
      this.toolStripStatusDate = new System.Windows.Forms.ToolStripStatusLabel();
      this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
      this.toolStripStatusLabel2 = new System.Windows.Forms.ToolStripStatusLabel();
      this.menuStrip1 = new System.Windows.Forms.MenuStrip();
      this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.testToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.scheduleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.scheduleView1 = new OBDAVIA.Controls.ScheduleView();
      this.buttonPanelBase1 = new OBDAVIA.UI.ButtonPanelBase();
      this.btnPackJob = new System.Windows.Forms.Button();
      this.btnScheduleJob = new System.Windows.Forms.Button();
      this.btnJobs = new System.Windows.Forms.Button();
      this.statusStrip1.SuspendLayout();
      this.menuStrip1.SuspendLayout();
      this.SuspendLayout();

      this.statusStrip1.AutoSize = false;
      this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusDate,
            this.toolStripStatusLabel1,
            this.toolStripStatusLabel2});
      this.statusStrip1.Location = new System.Drawing.Point(0, 372);
      this.statusStrip1.Name = "statusStrip1";
      this.statusStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
      this.statusStrip1.Size = new System.Drawing.Size(600, 28);
      this.statusStrip1.TabIndex = 6;
      this.statusStrip1.Text = "statusStrip1";
      // 
      // toolStripStatusDate
      // 
      this.toolStripStatusDate.Name = "toolStripStatusDate";
      this.toolStripStatusDate.Size = new System.Drawing.Size(0, 23);
      // 
      // toolStripStatusLabel1
      // 
      this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
      this.toolStripStatusLabel1.Size = new System.Drawing.Size(0, 23);
      // 
      // toolStripStatusLabel2
      // 
      this.toolStripStatusLabel2.Name = "toolStripStatusLabel2";
      this.toolStripStatusLabel2.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.toolStripStatusLabel2.Size = new System.Drawing.Size(585, 23);
      this.toolStripStatusLabel2.Spring = true;
      this.toolStripStatusLabel2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.scheduleToolStripMenuItem});
      this.menuStrip1.Location = new System.Drawing.Point(0, 0);
      this.menuStrip1.Name = "menuStrip1";
      this.menuStrip1.Size = new System.Drawing.Size(600, 24);
      this.menuStrip1.TabIndex = 7;
      this.menuStrip1.Text = "menuStrip1";
      this.menuStrip1.Visible = false;
      this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.testToolStripMenuItem});
      this.fileToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
      this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
      this.fileToolStripMenuItem.Size = new System.Drawing.Size(35, 20);
      this.fileToolStripMenuItem.Text = "&File";
      this.testToolStripMenuItem.Name = "testToolStripMenuItem";
      this.testToolStripMenuItem.Size = new System.Drawing.Size(106, 22);
      this.testToolStripMenuItem.Text = "Test";
      this.testToolStripMenuItem.Visible = false;
      // 
      // scheduleToolStripMenuItem
      // 
      this.scheduleToolStripMenuItem.DropDown = this.scheduleView1.MainContextMenu;
      this.scheduleToolStripMenuItem.MergeAction = System.Windows.Forms.MergeAction.Replace;
      this.scheduleToolStripMenuItem.Name = "scheduleToolStripMenuItem";
      this.scheduleToolStripMenuItem.Size = new System.Drawing.Size(62, 20);
      this.scheduleToolStripMenuItem.Text = "&Schedule";
      // 
      // scheduleView1
      //
      this.scheduleView1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.scheduleView1.Location = new System.Drawing.Point(0, 0);
      this.scheduleView1.Name = "scheduleView1";
      this.scheduleView1.Size = new System.Drawing.Size(600, 324);
      this.scheduleView1.TabIndex = 0;
      this.scheduleView1.Visible = false;
      this.scheduleView1.DateTimeStatusEvent += new OBDAVIA.Controls.ScheduleView.DateTimeStatusEventHandeler(this.scheduleView1_DateTimeStatusEvent);
      // 
      // buttonPanelBase1
      // 
      this.buttonPanelBase1.BackColor = System.Drawing.Color.White;
      this.buttonPanelBase1.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.buttonPanelBase1.Location = new System.Drawing.Point(0, 324);
      this.buttonPanelBase1.Name = "buttonPanelBase1";
      this.buttonPanelBase1.Size = new System.Drawing.Size(600, 48);
      this.buttonPanelBase1.TabIndex = 8;
      // 
      // btnPackJob
      // 
      this.btnPackJob.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btnPackJob.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.btnPackJob.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
      this.btnPackJob.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.btnPackJob.Location = new System.Drawing.Point(318, 328);
      this.btnPackJob.Name = "btnPackJob";
      this.btnPackJob.Size = new System.Drawing.Size(80, 40);
      this.btnPackJob.TabIndex = 16;
      this.btnPackJob.Text = "Pack Job";
      this.btnPackJob.Click += new System.EventHandler(this.btnPackJob_Click);
      // 
      // btnScheduleJob
      // 
      this.btnScheduleJob.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btnScheduleJob.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.btnScheduleJob.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
      this.btnScheduleJob.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.btnScheduleJob.Location = new System.Drawing.Point(414, 328);
      this.btnScheduleJob.Name = "btnScheduleJob";
      this.btnScheduleJob.Size = new System.Drawing.Size(80, 40);
      this.btnScheduleJob.TabIndex = 15;
      this.btnScheduleJob.Text = "Schedule Job";
      this.btnScheduleJob.Click += new System.EventHandler(this.btnScheduleJob_Click);
      // 
      // btnJobs
      // 
      this.btnJobs.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btnJobs.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.btnJobs.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
      this.btnJobs.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.btnJobs.Location = new System.Drawing.Point(510, 328);
      this.btnJobs.Name = "btnJobs";
      this.btnJobs.Size = new System.Drawing.Size(80, 40);
      this.btnJobs.TabIndex = 17;
      this.btnJobs.Text = "Jobs List";
      this.btnJobs.Click += new System.EventHandler(this.btnJobs_Click);
      
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add(this.btnJobs);
      this.Controls.Add(this.btnScheduleJob);
      this.Controls.Add(this.btnPackJob);
      this.Controls.Add(this.scheduleView1);
      this.Controls.Add(this.buttonPanelBase1);
      this.Controls.Add(this.statusStrip1);
      this.Controls.Add(this.menuStrip1);
      this.Name = "OBDAVIAMainView";
      this.Size = new System.Drawing.Size(600, 400);
      this.Load += new System.EventHandler(this.OBDAVIAMainView_Load);
      this.statusStrip1.ResumeLayout(false);
      this.statusStrip1.PerformLayout();
      this.menuStrip1.ResumeLayout(false);
      this.menuStrip1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
		#endregion
  }
}
