/*
 * Wraps a queue control under a printer select control and feeds it two subjects, modelerInfo and
 * modelerStatusData, which InitPrinterQueue refills from a modeler. Load fills them from
 * DefaultModeler, then follows both the user's printer choice and ModelerMgr status updates. The
 * status-update subscription on the ModelerMgr singleton is removed when the parent form closes.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;
using System.Text;
using commonnet;
using PrinterQueue;
using OBDAVIA.Library;


namespace OBDAVIA.UI
{
	public class PrinterQueueControl : System.Windows.Forms.UserControl
	{
        #region WindowsControls

        /// <summary>
        /// Stays null until the DefaultModeler setter is used, in which case Load falls back to the
        /// select control's current name.
        /// </summary>
        private OBDAVIA.Library.Modeler defaultModeler = null;
        private System.ComponentModel.IContainer components;
        private PrinterQueue.PrinterQueueControl printerQueueControl1;
        private PrinterSelectControl printerSelectControl1;

        #endregion

        ArrayList subjects = new ArrayList();
        commonnet.ModelerInfo modelerInfo = new commonnet.ModelerInfo();
        commonnet.ModelerStatusData modelerStatusData = new commonnet.ModelerStatusData();

		#region constructor and initialition
		public PrinterQueueControl()
		{
			InitializeComponent();
			
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime) { return; }

            // import data subjects
            subjects.Add(OBDAVIA.UI.Properties.UserOptions.Default.DisplayUnits);
            subjects.Add(this.modelerInfo);
            subjects.Add(this.modelerStatusData);
            printerQueueControl1.ImportSubjects(subjects);
		}

        /// <summary>
        /// With null, the modeler is looked up by the select control's name. An empty status clears
        /// the status data. Otherwise the status XML is turned into bytes with Encoding.Default and
        /// loaded through a stream that is disposed right after.
        /// </summary>
        public void InitPrinterQueue(Modeler currentModeler)
        {
            if (currentModeler == null)
                currentModeler = ModelerMgr.Instance.GetModeler(printerSelectControl1.CurrentModelerName);

            modelerInfo.SetModelerName(this, currentModeler.Name);
            modelerInfo.SetModelerType(this, currentModeler.InternalType);
            modelerInfo.SetModelerIP(this, currentModeler.IPAddress);
            modelerInfo.SetModelerStatus(this, currentModeler.Status);
            modelerInfo.SetMaterialInfo(this, currentModeler.ModelMaterial, currentModeler.SupportMaterial, currentModeler.ModelMaterialRemainingSpool, currentModeler.SupportMaterialRemainingSpool);

            if (currentModeler.ModelerStatus.Status.Length == 0)
            {
                modelerStatusData.ClearDataSet(this);
            }
            else
            {
                using (MemoryStream ms = new MemoryStream(Encoding.Default.GetBytes(currentModeler.ModelerStatus.GetXml())))
                {
                    modelerStatusData.SetDataSetFromXMLStream(this, ms);
                }
            }
        }

		private void PrinterQueueControl_Load(object sender, EventArgs e)
		{
            if (DesignMode) { return; }

            // Must run after InitializeComponent has created printerSelectControl1, because
            // InitPrinterQueue may read its name.
            InitPrinterQueue(this.DefaultModeler);

            // subscribe to this event so we can stay updated with the modeler's printer jobs
            printerSelectControl1.PrinterSelectedEvent += new ModelerEventHandeler(printerSelectControl1_PrinterSelectedEvent);
            // ModelerMgr.Instance is a shared singleton, so this handler stays attached until
            // parentForm_FormClosing removes it.
            ModelerMgr.Instance.ModelerStatusUpdatedEvent += new ModelerEventHandeler(Instance_ModelerStatusUpdatedEvent);

            SubscribeToClosing();
		}

        /// <summary>
        /// The setter also moves the select control to the modeler's name, or to "" for null, so a
        /// later InitPrinterQueue(null) looks up the same modeler.
        /// </summary>
        public Modeler DefaultModeler
        {
            get { return defaultModeler; }
            set 
            {
                defaultModeler = value;
                if (defaultModeler == null)
                    printerSelectControl1.CurrentModelerName = "";
                else
                    printerSelectControl1.CurrentModelerName = defaultModeler.Name;
            }
        }
        
        /// <summary>
        /// Walks up the Parent chain to the first Form. This is called from Load, when the control
        /// is already parented. If no Form is found, no closing hook is added.
        /// </summary>
        private void SubscribeToClosing()
        {
            // we need to remove our event handler that we are suscribing to the modelermanager by sure we are always removing it
            // throughout the hootenanny
            Control parent = this.Parent;
            while (parent != null && !(parent is Form))
                parent = parent.Parent;
            Form parentForm = parent as Form;
            if (parentForm != null)
                parentForm.FormClosing += new FormClosingEventHandler(parentForm_FormClosing);
        }

        void parentForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A new delegate instance still removes the handler, because delegates compare equal
            // when they have the same target and method.
            ModelerMgr.Instance.ModelerStatusUpdatedEvent -= new ModelerEventHandeler(Instance_ModelerStatusUpdatedEvent);
        }

        /// <summary>
        /// Updates are ignored while the control is hidden or when they concern a modeler other
        /// than the one selected. Passing null makes InitPrinterQueue fetch the modeler by name
        /// again.
        /// </summary>
        void Instance_ModelerStatusUpdatedEvent(object sender, ModelerEventArgs e)
        {
            Modeler m = e.Modeler;
            if (!this.Visible || printerSelectControl1.CurrentModelerName != m.Name) { return; }
            InitPrinterQueue(null);
        }

        private void printerSelectControl1_PrinterSelectedEvent(object sender, OBDAVIA.Library.ModelerEventArgs e)
        {
            InitPrinterQueue(e.Modeler);
        }
		#endregion
		#region component designer generated code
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
            this.printerQueueControl1 = new PrinterQueue.PrinterQueueControl();
            this.printerSelectControl1 = new OBDAVIA.UI.PrinterSelectControl();
            this.SuspendLayout();
            // 
            // printerQueueControl1
            // 
            this.printerQueueControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.printerQueueControl1.Location = new System.Drawing.Point(0, 155);
            this.printerQueueControl1.Name = "printerQueueControl1";
            this.printerQueueControl1.Size = new System.Drawing.Size(700, 319);
            this.printerQueueControl1.TabIndex = 36;
            // 
            // printerSelectControl1
            // 
            this.printerSelectControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.printerSelectControl1.Location = new System.Drawing.Point(0, 0);
            this.printerSelectControl1.Name = "printerSelectControl1";
            this.printerSelectControl1.Size = new System.Drawing.Size(700, 155);
            this.printerSelectControl1.TabIndex = 37;
            // 
            // PrinterQueueControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.printerQueueControl1);
            this.Controls.Add(this.printerSelectControl1);
            this.Name = "PrinterQueueControl";
            this.Size = new System.Drawing.Size(700, 474);
            this.Load += new System.EventHandler(this.PrinterQueueControl_Load);
            this.ResumeLayout(false);

		}
		#endregion

    }
}
