/*
 * Modal yes/no question dialog whose prompt text the constructor reads from the application
 * resources. The Yes and No handlers set DialogResult, which closes a modal form. Afterwards the
 * caller reads getDontShowAgain to learn whether the don't-ask box was checked.
 */
using System;
using System.Drawing;
using System.Resources;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using commonnet;

namespace PrinterPacking
{
	public class PriorVersionDlg : System.Windows.Forms.Form
	{
		private ResourceManager _rmApp;
		private System.Windows.Forms.Label PriorText;
		private System.Windows.Forms.Button bcYes;
		private System.Windows.Forms.Button bcNo;
		private System.Windows.Forms.CheckBox cbDontAsk;
		private System.Windows.Forms.Label lcContinueInsert;
		private System.Windows.Forms.PictureBox pbQuestion;

		private System.ComponentModel.Container components;
		/// <summary>
		/// Starts false to match the unchecked box, then follows it through
		/// cbDontAsk_CheckedChanged.
		/// </summary>
		private bool _dontShowAgain;

		public PriorVersionDlg()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			_dontShowAgain = false;

			ResourceManager rm = RaldezaUtil.GetApplicationResources();
			_rmApp = rm;

			this.PriorText.Text = rm.GetString("PriorVersionDlg.PriorText.Text");
		}
		

		[return: MarshalAs(UnmanagedType.U1)]
		public bool getDontShowAgain()
		{
			return(_dontShowAgain);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose( [MarshalAs(UnmanagedType.U1)] bool disposing )
		{
			if( disposing )
			{
				// base.Dispose sits in finally so it runs even if disposing the container throws.
				try{ if (components != null) components.Dispose();}finally{base.Dispose( disposing );}
			}
			else
			{
				base.Dispose( disposing );
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PriorVersionDlg));
			this.PriorText = new System.Windows.Forms.Label();
			this.bcYes = new System.Windows.Forms.Button();
			this.bcNo = new System.Windows.Forms.Button();
			this.cbDontAsk = new System.Windows.Forms.CheckBox();
			this.lcContinueInsert = new System.Windows.Forms.Label();
			this.pbQuestion = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.pbQuestion)).BeginInit();
			this.SuspendLayout();
			// 
			// PriorText
			// 
			resources.ApplyResources(this.PriorText, "PriorText");
			this.PriorText.Name = "PriorText";
			// 
			// bcYes
			// 
			resources.ApplyResources(this.bcYes, "bcYes");
			this.bcYes.Name = "bcYes";
			this.bcYes.Click += new System.EventHandler(this.bcYes_Click);
			// 
			// bcNo
			// 
			this.bcNo.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.bcNo, "bcNo");
			this.bcNo.Name = "bcNo";
			this.bcNo.Click += new System.EventHandler(this.bcNo_Click);
			// 
			// cbDontAsk
			// 
			resources.ApplyResources(this.cbDontAsk, "cbDontAsk");
			this.cbDontAsk.Name = "cbDontAsk";
			this.cbDontAsk.CheckedChanged += new System.EventHandler(this.cbDontAsk_CheckedChanged);
			// 
			// lcContinueInsert
			// 
			resources.ApplyResources(this.lcContinueInsert, "lcContinueInsert");
			this.lcContinueInsert.Name = "lcContinueInsert";
			// 
			// pbQuestion
			// 
			this.pbQuestion.BackColor = System.Drawing.SystemColors.ControlLight;
			resources.ApplyResources(this.pbQuestion, "pbQuestion");
			this.pbQuestion.Name = "pbQuestion";
			this.pbQuestion.TabStop = false;
			// 
			// PriorVersionDlg
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.pbQuestion);
			this.Controls.Add(this.lcContinueInsert);
			this.Controls.Add(this.cbDontAsk);
			this.Controls.Add(this.bcNo);
			this.Controls.Add(this.bcYes);
			this.Controls.Add(this.PriorText);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PriorVersionDlg";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this.pbQuestion)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void bcYes_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Yes;
		}

		/// <summary>
		/// bcNo carries DialogResult.Cancel from the designer, and Button applies that before
		/// raising Click, so this handler overwrites it and callers see No from this button.
		/// </summary>
		private void bcNo_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.No;
		}

		/// <summary>
		/// Mirrors the checkbox on every change, so the last state before closing is what
		/// getDontShowAgain returns.
		/// </summary>
		private void cbDontAsk_CheckedChanged(object sender, System.EventArgs e)
		{
			bool val = true;
			if(cbDontAsk.Checked == val)
			{
				_dontShowAgain = true;
			}
			else
			{
				_dontShowAgain = false;
			}
		}
	}
}
