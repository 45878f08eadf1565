namespace OBDAVIA.Controls
{
    partial class ScheduleView
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ContextMenuStrip contextMenuSchedule;
        private System.Windows.Forms.ToolStripMenuItem addJobToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem packJobToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem updateModelerToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip contextMenuJob;
        private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem downloadToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem repeatToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem displayJobInfoToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip contextMenuQueue;
        private System.Windows.Forms.ToolStripMenuItem deleteQueuedJobToolStripMenuItem;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contextMenuSchedule = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.addJobToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.packJobToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.updateModelerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuJob = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.downloadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.repeatToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.displayJobInfoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuQueue = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.deleteQueuedJobToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.scheduleChart1)).BeginInit();
            this.contextMenuSchedule.SuspendLayout();
            this.contextMenuJob.SuspendLayout();
            this.contextMenuQueue.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuSchedule
            // 
            this.contextMenuSchedule.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addJobToolStripMenuItem,
            this.packJobToolStripMenuItem,
            this.updateModelerToolStripMenuItem});
            this.contextMenuSchedule.Name = "contextMenuStrip1";
            this.contextMenuSchedule.Size = new System.Drawing.Size(161, 48);
            this.contextMenuSchedule.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuSchedule_Opening);
            // 
            // addJobToolStripMenuItem
            // 
            this.addJobToolStripMenuItem.Name = "addJobToolStripMenuItem";
            this.addJobToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.addJobToolStripMenuItem.Text = "Schedule Job...";
            this.addJobToolStripMenuItem.Click += new System.EventHandler(this.addJobToolStripMenuItem_Click);
            // 
            // packJobToolStripMenuItem
            // 
            this.packJobToolStripMenuItem.Name = "packJobToolStripMenuItem";
            this.packJobToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.packJobToolStripMenuItem.Text = "Pack Job...";
            this.packJobToolStripMenuItem.Click += new System.EventHandler(this.packJobToolStripMenuItem_Click);
            // 
            // updateModelerToolStripMenuItem
            // 
            this.updateModelerToolStripMenuItem.Name = "updateModelerToolStripMenuItem";
            this.updateModelerToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.updateModelerToolStripMenuItem.Text = "Update System";
            this.updateModelerToolStripMenuItem.Click += new System.EventHandler(this.updateModelerToolStripMenuItem_Click);
            // 
            // contextMenuJob
            // 
            this.contextMenuJob.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.deleteToolStripMenuItem,
            this.downloadToolStripMenuItem,
            this.editToolStripMenuItem,
            this.repeatToolStripMenuItem,
            this.displayJobInfoToolStripMenuItem});
            this.contextMenuJob.Name = "contextMenuJob";
            this.contextMenuJob.Size = new System.Drawing.Size(133, 48);
            this.contextMenuJob.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuJob_Opening);
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Size = new System.Drawing.Size(132, 22);
            this.deleteToolStripMenuItem.Text = "Delete";
            this.deleteToolStripMenuItem.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
            // 
            // downloadToolStripMenuItem
            // 
            this.downloadToolStripMenuItem.Name = "downloadToolStripMenuItem";
            this.downloadToolStripMenuItem.Size = new System.Drawing.Size(132, 22);
            this.downloadToolStripMenuItem.Text = "Download";
            this.downloadToolStripMenuItem.Click += new System.EventHandler(this.downloadToolStripMenuItem_Click);
            // 
            // editToolStripMenuItem
            // 
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.Size = new System.Drawing.Size(132, 22);
            this.editToolStripMenuItem.Text = "Edit...";
            this.editToolStripMenuItem.Click += new System.EventHandler(this.editToolStripMenuItem_Click);
            // 
            // repeatToolStripMenuItem
            // 
            this.repeatToolStripMenuItem.Name = "repeatToolStripMenuItem";
            this.repeatToolStripMenuItem.Size = new System.Drawing.Size(132, 22);
            this.repeatToolStripMenuItem.Text = "Repeat";
            this.repeatToolStripMenuItem.Click += new System.EventHandler(this.repeatToolStripMenuItem_Click);
            // 
            // displayJobInfoToolStripMenuItem
            // 
            this.displayJobInfoToolStripMenuItem.Name = "displayJobInfoToolStripMenuItem";
            this.displayJobInfoToolStripMenuItem.Size = new System.Drawing.Size(132, 22);
            this.displayJobInfoToolStripMenuItem.Text = "Display Job Info...";
            this.displayJobInfoToolStripMenuItem.Click += new System.EventHandler(this.displayJobInfoToolStripMenuItem_Click);
            // 
            // contextMenuQueue
            // 
            this.contextMenuQueue.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.deleteQueuedJobToolStripMenuItem});
            this.contextMenuQueue.Name = "contextMenuQueue";
            this.contextMenuQueue.Size = new System.Drawing.Size(178, 26);
            this.contextMenuQueue.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuQueue_Opening);
            // 
            // deleteQueuedJobToolStripMenuItem
            // 
            this.deleteQueuedJobToolStripMenuItem.Name = "deleteQueuedJobToolStripMenuItem";
            this.deleteQueuedJobToolStripMenuItem.Size = new System.Drawing.Size(177, 22);
            this.deleteQueuedJobToolStripMenuItem.Text = "Delete Queued Job";
            this.deleteQueuedJobToolStripMenuItem.Click += new System.EventHandler(this.deleteQueuedJobToolStripMenuItem_Click);
            // 
            // ScheduleView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.Margin = new System.Windows.Forms.Padding(48, 22, 48, 22);
            this.Name = "ScheduleView";
            this.Load += new System.EventHandler(this.ScheduleView_Load);
            this.Controls.SetChildIndex(this.scheduleChart1, 0);
            ((System.ComponentModel.ISupportInitialize)(this.scheduleChart1)).EndInit();
            this.contextMenuSchedule.ResumeLayout(false);
            this.contextMenuJob.ResumeLayout(false);
            this.contextMenuQueue.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
