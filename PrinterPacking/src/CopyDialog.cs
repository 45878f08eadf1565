/*
 * Collects a copy count from the user. The constructor first positions the inherited OK and Cancel
 * buttons relative to the panel. The spinner accepts values from 1 to 500. Clicking OK stores the
 * chosen value, which Copies then returns; Copies stays 0 unless OK was clicked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using commonnet;

namespace PrinterPacking
{
	/// <summary>
	/// Dialog that asks for the number of copies.
	/// </summary>
	public class CopyDialog : DialogFormBase
	{
		#region controls
        private ClippedPanel groupBox1;

        private NumericUpDown numericUpDown1;
        private Label lblCopiesLabel;
        private System.ComponentModel.Container components;
        #endregion controls

        #region variables
        private int _copies;
		#endregion
		#region constructors
		public CopyDialog():base()
		{
			InitializeComponent();
			
			//
			// Position the Cancel and OK buttons:
			//
			Point buttonLoc = new Point(176,80);
			Size groupSize = groupBox1.Size;
			Point groupLoc = groupBox1.Location;
			Size size = bcCancel.Size;
			// Right-aligns Cancel with the panel's right edge, e.g. panel X 8, width 300, button
			// width 75 gives X 233.
			buttonLoc.X = groupSize.Width + groupLoc.X - size.Width;
			bcCancel.Location = buttonLoc;
			size = bcOK.Size;
			Point buttonsLoc = bcCancel.Location;
			int tempLoc = buttonsLoc.X - size.Width;
			// Puts OK left of Cancel with a gap equal to the panel's X offset; both buttons keep Y
			// 80.
			buttonLoc.X = tempLoc - groupLoc.X;
			bcOK.Location = buttonLoc;
		}
		#endregion constructors
		#region methods
		public int Copies
		{
			get 
			{return _copies;} 
		}
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CopyDialog));
            this.groupBox1 = new commonnet.ClippedPanel();
            this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
            this.lblCopiesLabel = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).BeginInit();
            this.SuspendLayout();
            // 
            // bcCancel
            // 
            resources.ApplyResources(this.bcCancel, "bcCancel");
            // 
            // bcOK
            // 
            resources.ApplyResources(this.bcOK, "bcOK");
            this.bcOK.Click += new System.EventHandler(this.bcOK_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.groupBox1.ClipBottomLeft = false;
            this.groupBox1.ClipBottomRight = false;
            this.groupBox1.ClipTopLeft = false;
            this.groupBox1.ClipTopRight = false;
            this.groupBox1.ColoredBorder = false;
            this.groupBox1.Controls.Add(this.numericUpDown1);
            this.groupBox1.Controls.Add(this.lblCopiesLabel);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            // 
            // numericUpDown1
            // 
            resources.ApplyResources(this.numericUpDown1, "numericUpDown1");
            this.numericUpDown1.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
            this.numericUpDown1.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDown1.Name = "numericUpDown1";
            this.numericUpDown1.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // lblCopiesLabel
            // 
            resources.ApplyResources(this.lblCopiesLabel, "lblCopiesLabel");
            this.lblCopiesLabel.Name = "lblCopiesLabel";
            // 
            // CopyDialog
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.groupBox1);
            this.Name = "CopyDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion methods

		private void bcOK_Click(object sender, System.EventArgs e)
		{
			decimal np;
			np = numericUpDown1.Value;
			// The cast truncates any fraction, and the 1 to 500 range fits in an int.
			_copies = (int)np;
		}
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (this.components != null)
					{
						this.components.Dispose();
					}
				}
			}
			finally
			{
				// Sits in finally so base cleanup runs even if disposing the components throws.
				base.Dispose(disposing);

			}
		}


	}

}
