/*
 * Hosts a printer packing view and a schedule-job view in the same area and swaps between them
 * with ShowScheduleControl, which also swaps the matching button pair. The constructor hands the
 * packing control a shared list of subject objects, and InitPack and the printer-select events
 * keep modelerInfo in step with the modeler chosen in printerSelectControl1. Schedule Job runs a
 * preprint and reads the status bar to see whether it was halted. It then reads the job file that
 * the packing control reported through AddToScheduleEvent, and only after that fills and shows the
 * schedule view. Dropped .cmb and .cmb.gz files are added to the pack through the button panel.
 */
using System;
using System.Data;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.Configuration;

using commonnet;
using PrinterPacking;
using ButtonPanel;

using OBDAVIA.Library;
using OBDAVIA.Utilities.ErrorHandling;

namespace OBDAVIA.UI
{
	public class PackControl : System.Windows.Forms.UserControl
	{
		#region window controls
		private System.ComponentModel.IContainer components;
		private PrinterPackingControl printerPackingControl1;
        private Button btnClose;
        private Button btnScheduleJob;
        private ButtonPanelControl buttonPanel1;
        private RaldezaStatusBar raldezaStatusBar1;
        private ButtonPanelBase buttonPanelBase1;
        private ScheduleJobControl scheduleJobControl1;
        private Button btnCancelSchedule;
        private Button btnAddToSchedule;
        private PrinterSelectControl printerSelectControl1;
		#endregion
        public event EventHandler CloseEvent;
		/// <summary>
		/// Set only by the packing control's AddToScheduleEvent. It stays empty until then, and
		/// btnScheduleJob_Click passes it to GetCmbJobFile as it is.
		/// </summary>
		private string cmbFile = string.Empty;
        private ArrayList subjects = new ArrayList();
        /// <summary>
        /// Shared with the packing control through subjects. InitPack writes the selected modeler
        /// into it, and PackControl_Load compares its ModelerType with the current modeler's type.
        /// </summary>
        private commonnet.ModelerInfo modelerInfo = new commonnet.ModelerInfo();
        private commonnet.RandDOptions rndOptions = new commonnet.RandDOptions();

		#region constructor and initialization
		public PackControl()
		{
			InitializeComponent();

            // ZipCMB is true only when the setting is exactly "on". A missing key or any other
            // value, such as "On", gives false. This runs before the design-time check, so both
            // controls get the flag in the designer as well.
            bool zipCMB = (ConfigurationManager.AppSettings["ZipCMB"] == "on") ? true : false;
            buttonPanel1.ZipCMB = zipCMB;
            printerPackingControl1.ZipCMB = zipCMB;

            // In the designer the constructor stops here, so no login events are subscribed, no
            // subjects are imported and no child-control events are wired.
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime) { return; }

            // we publish login/logout events and require them
            OBDAVIA.Library.Security.OBDAVIAPrincipal.DoLoginEvent += new EventHandler(OBDAVIAPrincipal_DoLoginEvent);
            OBDAVIA.Library.Security.OBDAVIAPrincipal.DoLogoutEvent += new EventHandler(OBDAVIAPrincipal_DoLogoutEvent);

            // import data subjects
            subjects.Add(OBDAVIA.UI.Properties.UserOptions.Default.DisplayUnits);
            subjects.Add(this.modelerInfo);
            rndOptions.SetAllowTClassDownload(this, true);
            // Sharing is turned off only when AllowTClassMismatch is exactly "off". A missing key
            // or any other value turns it on.
            if (ConfigurationManager.AppSettings["AllowTClassMismatch"] == "off")
                rndOptions.SetAllowTClassPMDAcroSharing(this, false);
            else
                rndOptions.SetAllowTClassPMDAcroSharing(this, true);
            rndOptions.SetAllowVT2Sharing(this, true);
            subjects.Add(this.rndOptions);
            // Imported after all three options are set, in the order display units, modelerInfo,
            // rndOptions.
            printerPackingControl1.ImportSubjects(subjects);
            printerPackingControl1.AddToScheduleEvent += new PrinterPacking.PrinterPackingControl.AddToScheduleHandler(printerPackingControl1_AddToScheduleEvent);
            printerSelectControl1.PrinterSelectionChangingEvent += new PrinterSelectedEventHandeler(printerSelectControl1_PrinterSelectionChangingEvent);
            printerSelectControl1.PrinterSelectedEvent += new ModelerEventHandeler(printerSelectControl1_PrinterSelectedEvent);
            scheduleJobControl1.TypeOfSchedule = ScheduleJobControl.ScheduleType.PackedJob;
        }

        void OBDAVIAPrincipal_DoLogoutEvent(object sender, EventArgs e)
        {
            btnScheduleJob.Enabled = Job.CanAddObject();
        }

        void OBDAVIAPrincipal_DoLoginEvent(object sender, EventArgs e)
        {
            btnScheduleJob.Enabled = Job.CanAddObject();
        }

        /// <summary>
        /// Looked up by name from ModelerMgr on every read, so it always reflects the select
        /// control's current name rather than a cached object.
        /// </summary>
        private Modeler CurrentModeler
        {
            get
            {
                return ModelerMgr.Instance.GetModeler(printerSelectControl1.CurrentModelerName);
            }
        }

        public string PackFile { get { return cmbFile; } }

        public string PackName { get { return printerPackingControl1.getPackName(); } }

        public bool AutoPrint
        {
            get { return printerPackingControl1.AutoPrint; }
            set { printerPackingControl1.AutoPrint = value; }
        }

        /// <summary>
        /// Always returns to the packing view and clears the schedule view's modeler name. The
        /// selection and modelerInfo change only if the pack is empty or the modeler types match.
        /// For example, with three models packed for one type and a modeler of another type passed
        /// in, the selection stays as it was.
        /// </summary>
        public void Init(Modeler currentModeler)
        {
            ShowScheduleControl(false);
            scheduleJobControl1.SelectedModelerName = string.Empty;

            // only init when modeler type is the same, or when no models exist
            if (printerPackingControl1.getPackCount() == 0 || this.CurrentModeler.InternalType == currentModeler.InternalType)
            {
                printerSelectControl1.CurrentModelerName = currentModeler.Name;

                InitPack(currentModeler);
            }
        }

        public void GhostClose(bool ghost)
        {
            if (ghost)
                btnClose.Enabled = false;
            else
                btnClose.Enabled = true;
        }

        // first time we show this form we need to see if it was launched from a modeler interface
        // so we can pre-select the modeler for them 
        private void InitPack(Modeler modeler)
        {
            // Copies name, type, IP, status, materials and controller version into modelerInfo,
            // which the packing control receives as a subject.
            modelerInfo.SetModelerName(this, modeler.Name);
            modelerInfo.SetModelerType(this, modeler.InternalType);
            modelerInfo.SetModelerIP(this, modeler.IPAddress);
            modelerInfo.SetModelerStatus(this, modeler.Status);
            modelerInfo.SetMaterialInfo(this, modeler.ModelMaterial, modeler.SupportMaterial, modeler.ModelMaterialRemainingSpool, modeler.SupportMaterialRemainingSpool);
            modelerInfo.SetControllerCMBVersion(modeler.ControllerCMBVersion);
            printerPackingControl1.DontShowPriorVersion = true;
        }
        #endregion

        /// <summary>
        /// Both views are docked Fill in the same place, and each button pair sits at the same
        /// positions (514,500 and 610,500). The packing view with Schedule Job and Close is
        /// therefore shown alone, or the schedule view with Add To Schedule and Cancel is shown
        /// alone.
        /// </summary>
        private void ShowScheduleControl(bool show)
        {
            scheduleJobControl1.Visible = show;
            printerPackingControl1.Visible = !show;
            btnScheduleJob.Visible = !show;
            btnClose.Visible = !show;
            btnAddToSchedule.Visible = show;
            btnCancelSchedule.Visible = show;
        }

        /// <summary>
        /// The designer creates the packing control and status bar hidden. They are made visible
        /// here once the control loads.
        /// </summary>
        private void PackControl_Load(object sender, EventArgs e)
        {
            if (DesignMode) { return; }
            
            // show controls now that they are initialized
            printerPackingControl1.Visible = true;
            raldezaStatusBar1.Visible = true;

            // Clear if current pack is of a different system type (based on a previous modeler selection)
            if (printerPackingControl1.getPackCount() > 0 && 
                modelerInfo.ModelerType != this.CurrentModeler.InternalType)
            {
                // Uses the type last stored by InitPack. For example, if Init filled modelerInfo
                // with type A and the select control now names a type B modeler, the packed models
                // are cleared before InitPack stores B.
                printerPackingControl1.ClearPack();
            }
            InitPack(this.CurrentModeler);
        }

        /// <summary>
        /// The prompt appears only when models are packed and the new modeler's type differs.
        /// Answering No sets e.Cancel. Answering Yes leaves the pack untouched here and only
        /// returns from the schedule view if it is open.
        /// </summary>
        private void printerSelectControl1_PrinterSelectionChangingEvent(object sender, PrinterSelectedEventArgs e)
        {
            // changing to a different system type
            if (printerPackingControl1.getPackCount() > 0 && e.Modeler.InternalType != this.CurrentModeler.InternalType)
            {
                string msg = OBDAVIA.UI.Properties.Resources.SystemChangeMsg;

                if (MessageBox.Show(this, msg, OBDAVIA.UI.Properties.Resources.ConfirmSystemChange,
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    e.Cancel = true;
                }
                else
                {
                    if (scheduleJobControl1.Visible)
                        ShowScheduleControl(false);
                }
            }
        }

        /// <summary>
        /// Runs after a selection is accepted. modelerInfo is refreshed first, and the schedule
        /// view is told about the modeler only while it is showing.
        /// </summary>
        private void printerSelectControl1_PrinterSelectedEvent(object sender, ModelerEventArgs e)
        {
            InitPack(e.Modeler);

            // Since pack control is showing sched_job control, must update the sched_job control
            if (scheduleJobControl1.Visible)
            {
                scheduleJobControl1.SetSelectedModeler(e.Modeler);
            }

        }

        private void printerPackingControl1_AddToScheduleEvent(string cmbFile)
        {
            this.cmbFile = cmbFile;
        }

        /// <summary>
        /// Job name, file and CMB list are set before InitScheduleJob so that it checks those
        /// values against the current modeler. The view is shown last.
        /// </summary>
        private void AddToSchedule()
        {
            scheduleJobControl1.JobName = this.PackName;         // set name assigned to printer job
            scheduleJobControl1.CmbFile = this.cmbFile;       // set file to be printed
            scheduleJobControl1.JobFileCmbInfoList = printerPackingControl1.GetCmbList(); // set list of objects and their model settings
            scheduleJobControl1.InitScheduleJob(this.CurrentModeler, true);   // ensure settings are compatible with selected modeler
            ShowScheduleControl(true);
        }

        private void btnScheduleJob_Click(object sender, EventArgs e)
        {
            try
            {
                // Stays false when the pack is empty, so no preprint is done in that case.
                bool bHalted = false;  // only add to schedule if the packing operation wasn't halted

                // NOTE: We are doing a preprint to check the quality of the manifold file we are about to put into this job.
                // Many applications will call this form as "SEND file to model" first and then (optionaly) add to job.
                // If "SEND file to model" was called, we would be safe and we would not have to do the preprint here.
                // Many applications will just directly add to job so to be safe we will do the preprint here as well.
                if (printerPackingControl1.getPackCount() > 0)
                {
                    // Reset again in finally, so the wait cursor is cleared even if Print throws.
                    Cursor.Current = Cursors.WaitCursor;   // wait because we may be saving files
                    buttonPanel1.Print(PackOperation.PreprintPack);
                    Cursor.Current = Cursors.Default;   

                    // a halt could be issued by the preprint procedure
                    string statusMsg = "";
                    StatusMsgType msgType = StatusMsgType.NONE;
                    RaldezaStatusBar.GetStatusText(ref statusMsg, ref msgType);
                    // A halt is a non-empty status text with type ERR or WARN. A WARN with text
                    // halts; an ERR with empty text does not.
                    bHalted = (!statusMsg.Equals("" ) && (msgType == StatusMsgType.ERR || msgType == StatusMsgType.WARN));
                }

                if (bHalted == false)
                {
                    int numberOfModels;
                    // numberOfModels is returned through the out parameter together with the job
                    // file.
                    JobFile currentJob = OBDAVIA.Library.CmbUtils.GetCmbJobFile(this.cmbFile, out numberOfModels);

                    // The job from cmbFile must pass CheckJobAgainstModeler for the current
                    // modeler before the model count is tested.
                    if (scheduleJobControl1.CheckJobAgainstModeler(currentJob, this.CurrentModeler))
                    {
                        if (numberOfModels == 0)
                        {
                            AddToSchedule();
                        }
                    }

                }

            }
            catch (Exception er)
            {
                // Any failure in the preprint, the job-file read or the schedule setup is
                // published instead of escaping the click handler.
                ExceptionManager.Publish(er);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }

        }

        /// <summary>
        /// Raised with this control as sender. With no subscriber, clicking Close does nothing.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            // Let our container do something when we are done here
            if (CloseEvent != null)
                CloseEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// The view returns to packing only when DoScheduleJob returns true.
        /// ApprovedJobSystemMismatch is reset whether or not it succeeds.
        /// </summary>
        private void btnAddToSchedule_Click(object sender, EventArgs e)
        {
            if(scheduleJobControl1.DoScheduleJob())
                ShowScheduleControl(false);

            scheduleJobControl1.ApprovedJobSystemMismatch = false;
        }

        /// <summary>
        /// Returns to the packing view without scheduling and resets the same mismatch approval as
        /// btnAddToSchedule_Click.
        /// </summary>
        private void btnCancelSchedule_Click(object sender, EventArgs e)
        {
            ShowScheduleControl(false);
            scheduleJobControl1.ApprovedJobSystemMismatch = false;
        }

        /// <summary>
        /// Every dropped file whose lowercased name ends in .cmb or .cmb.gz is added through the
        /// static ButtonPanelControl._buttons with arguments 1 and -1. Other files are skipped
        /// silently, and the packing control's allowDrop is restored afterwards.
        /// </summary>
        private void PackControl_DragDrop(object sender, DragEventArgs e)
        {
            string[] files = (string[])e.Data.GetData(DataFormats.FileDrop, false);
            if (files.Length > 0)
            {
                for (int i = 0; i < files.Length; i++)
                {
                    if (files[i].ToLower().EndsWith(".cmb") || files[i].ToLower().EndsWith(".cmb.gz"))
                    {
                        ButtonPanelControl._buttons.AddModelToPack(files[i], 1, -1);
                    }
                }
                printerPackingControl1.allowDrop = true;
            }
        }

        /// <summary>
        /// allowDrop on the packing control is turned off for the drag and turned back on when the
        /// drag is rejected. Only the first file decides acceptance. For example, [a.cmb, b.txt] is
        /// accepted and the drop later skips b.txt, while [b.txt, a.cmb] is rejected outright.
        /// </summary>
        private void PackControl_DragEnter(object sender, DragEventArgs e)
        {
            printerPackingControl1.allowDrop = false;
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop, false);
                if (files.Length > 0 &&
                    (files[0].ToLower().EndsWith(".cmb") || files[0].ToLower().EndsWith(".cmb.gz"))) // accept only CMBs
                {
                    e.Effect = DragDropEffects.All;
                }
                else
                {
                    e.Effect = DragDropEffects.None;
                    printerPackingControl1.allowDrop = true;
                }
            }
            else
            {
                e.Effect = DragDropEffects.None;
                printerPackingControl1.allowDrop = true;
            }
        }

		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PackControl));
            this.btnClose = new System.Windows.Forms.Button();
            this.btnScheduleJob = new System.Windows.Forms.Button();
            this.buttonPanel1 = new ButtonPanel.ButtonPanelControl();
            this.printerPackingControl1 = new PrinterPacking.PrinterPackingControl();
            this.raldezaStatusBar1 = new commonnet.RaldezaStatusBar();
            this.btnCancelSchedule = new System.Windows.Forms.Button();
            this.btnAddToSchedule = new System.Windows.Forms.Button();
            this.printerSelectControl1 = new OBDAVIA.UI.PrinterSelectControl();
            this.buttonPanelBase1 = new OBDAVIA.UI.ButtonPanelBase();
            this.scheduleJobControl1 = new OBDAVIA.UI.ScheduleJobControl();
            this.SuspendLayout();
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnClose.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.btnClose.Location = new System.Drawing.Point(610, 500);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(80, 40);
            this.btnClose.TabIndex = 9;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnScheduleJob
            // 
            this.btnScheduleJob.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnScheduleJob.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnScheduleJob.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.btnScheduleJob.Location = new System.Drawing.Point(514, 500);
            this.btnScheduleJob.Name = "btnScheduleJob";
            this.btnScheduleJob.Size = new System.Drawing.Size(80, 40);
            this.btnScheduleJob.TabIndex = 8;
            this.btnScheduleJob.Text = "Schedule Job";
            this.btnScheduleJob.UseVisualStyleBackColor = true;
            this.btnScheduleJob.Click += new System.EventHandler(this.btnScheduleJob_Click);
            // 
            // buttonPanel1
            // 
            this.buttonPanel1.CmbPath = ((System.Text.StringBuilder)(resources.GetObject("buttonPanel1.CmbPath")));
            this.buttonPanel1.Context = ButtonPanel.CommandContext.Events_Lite;
            this.buttonPanel1.Location = new System.Drawing.Point(5, 63);
            this.buttonPanel1.Name = "buttonPanel1";
            this.buttonPanel1.Size = new System.Drawing.Size(695, 48);
            this.buttonPanel1.TabIndex = 7;
            this.buttonPanel1.Visible = false;
            // 
            // printerPackingControl1
            // 
            this.printerPackingControl1.BackColor = System.Drawing.SystemColors.Control;
            this.printerPackingControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.printerPackingControl1.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.printerPackingControl1.Location = new System.Drawing.Point(0, 96);
            this.printerPackingControl1.Name = "printerPackingControl1";
            this.printerPackingControl1.Size = new System.Drawing.Size(700, 400);
            this.printerPackingControl1.SizingFactor = float.PositiveInfinity;
            this.printerPackingControl1.TabIndex = 6;
            this.printerPackingControl1.Visible = false;
            // 
            // raldezaStatusBar1
            // 
            this.raldezaStatusBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.raldezaStatusBar1.Location = new System.Drawing.Point(0, 544);
            this.raldezaStatusBar1.Name = "raldezaStatusBar1";
            this.raldezaStatusBar1.Size = new System.Drawing.Size(700, 28);
            this.raldezaStatusBar1.TabIndex = 10;
            this.raldezaStatusBar1.Visible = false;
            // 
            // btnCancelSchedule
            // 
            this.btnCancelSchedule.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancelSchedule.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancelSchedule.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.btnCancelSchedule.Location = new System.Drawing.Point(610, 500);
            this.btnCancelSchedule.Name = "btnCancelSchedule";
            this.btnCancelSchedule.Size = new System.Drawing.Size(80, 40);
            this.btnCancelSchedule.TabIndex = 19;
            this.btnCancelSchedule.Text = "Cancel";
            this.btnCancelSchedule.UseVisualStyleBackColor = true;
            this.btnCancelSchedule.Click += new System.EventHandler(this.btnCancelSchedule_Click);
            // 
            // btnAddToSchedule
            // 
            this.btnAddToSchedule.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAddToSchedule.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnAddToSchedule.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.btnAddToSchedule.Location = new System.Drawing.Point(514, 500);
            this.btnAddToSchedule.Name = "btnAddToSchedule";
            this.btnAddToSchedule.Size = new System.Drawing.Size(80, 40);
            this.btnAddToSchedule.TabIndex = 18;
            this.btnAddToSchedule.Text = "Add To Schedule";
            this.btnAddToSchedule.UseVisualStyleBackColor = true;
            this.btnAddToSchedule.Click += new System.EventHandler(this.btnAddToSchedule_Click);
            // 
            // printerSelectControl1
            // 
            this.printerSelectControl1.CurrentModelerName = "";
            this.printerSelectControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.printerSelectControl1.Location = new System.Drawing.Point(0, 0);
            this.printerSelectControl1.Name = "printerSelectControl1";
            this.printerSelectControl1.Size = new System.Drawing.Size(700, 96);
            this.printerSelectControl1.TabIndex = 20;
            // 
            // buttonPanelBase1
            // 
            this.buttonPanelBase1.BackColor = System.Drawing.Color.White;
            this.buttonPanelBase1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.buttonPanelBase1.Location = new System.Drawing.Point(0, 496);
            this.buttonPanelBase1.Name = "buttonPanelBase1";
            this.buttonPanelBase1.Size = new System.Drawing.Size(700, 48);
            this.buttonPanelBase1.TabIndex = 13;
            // 
            // scheduleJobControl1
            // 
            this.scheduleJobControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scheduleJobControl1.Location = new System.Drawing.Point(0, 96);
            this.scheduleJobControl1.Name = "scheduleJobControl1";
            this.scheduleJobControl1.Size = new System.Drawing.Size(700, 400);
            this.scheduleJobControl1.TabIndex = 17;
            this.scheduleJobControl1.Visible = false;
            // 
            // PackControl
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.printerPackingControl1);
            this.Controls.Add(this.scheduleJobControl1);
            this.Controls.Add(this.printerSelectControl1);
            this.Controls.Add(this.btnScheduleJob);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnCancelSchedule);
            this.Controls.Add(this.btnAddToSchedule);
            this.Controls.Add(this.buttonPanelBase1);
            this.Controls.Add(this.buttonPanel1);
            this.Controls.Add(this.raldezaStatusBar1);
            this.Name = "PackControl";
            this.Size = new System.Drawing.Size(700, 572);
            this.Load += new System.EventHandler(this.PackControl_Load);
            this.DragDrop += new DragEventHandler(PackControl_DragDrop);
            this.DragEnter += new DragEventHandler(PackControl_DragEnter);
            this.ResumeLayout(false);

		}
		#endregion
	}
}
