using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using commonnet;

namespace RaldezaControls
{
	/// <summary>
	/// Shows the summary of the part that was processed last (PartSummaryInfo), with an area on
	/// the right where the main window puts its 3D preview.
	/// </summary>
	public class PartSummaryControl : System.Windows.Forms.UserControl
	{
		public PartSummaryControl()
		{
			InitializeComponent();
			_stlPath = "";
			_cmbPath = "";
		}

		/// <summary>
		/// Path of the STL now open; shown in place of the one recorded in the summary.
		/// </summary>
		public string STLPath
		{
			set { _stlPath = (value == null) ? "" : value; }
		}

		/// <summary>
		/// Path of the toolpath file now current; shown in place of the one recorded.
		/// </summary>
		public string CMBPath
		{
			set { _cmbPath = (value == null) ? "" : value; }
		}

		/// <summary>
		/// The preview control is moved into this control, over the preview area. Its owner puts
		/// it back in its own container when the summary closes.
		/// </summary>
		public Control PreviewControl
		{
			set
			{
				if (value != null)
				{
					this.Controls.Add(value);
					value.BringToFront();
				}
			}
		}

		/// <summary>
		/// Where the preview goes, in this control's coordinates.
		/// </summary>
		public Point PreviewLocation
		{
			get { return this.pnlPreview.Location; }
		}

		public int PreviewWidth
		{
			get { return this.pnlPreview.Width; }
		}

		public int PreviewHeight
		{
			get { return this.pnlPreview.Height; }
		}

		/// <summary>
		/// Fills the fields from the summary, lengths and volumes in the given display units.
		/// Without a summary (nothing processed yet) only the current paths are shown.
		/// </summary>
		public void UpdateDisplay(PartSummaryInfo info, DisplayUnits units)
		{
			CultureInfo ci = CultureInfo.CurrentCulture;
			bool mm = (units != null) && units.Units.Equals("mm");
			string lenUnits = mm ? "mm" : "in";
			string volUnits = (units != null) ? units.CubicVolumeUnits : "in\u00b3";

			this.valStl.Text = (_stlPath.Length > 0 || info == null) ? _stlPath : info.StlPath;
			this.valCmb.Text = (_cmbPath.Length > 0 || info == null) ? _cmbPath : info.CmbPath;

			if (info == null)
			{
				this.valPrinter.Text = "";
				this.valSize.Text = "";
				this.valScale.Text = "";
				this.valLayer.Text = "";
				this.valInterior.Text = "";
				this.valSupport.Text = "";
				this.valTime.Text = "";
				this.valModelVol.Text = "";
				this.valSupportVol.Text = "";
				this.valDate.Text = "";
				this.valVersion.Text = "";
				return;
			}

			this.valPrinter.Text = info.ModelerType;
			this.valSize.Text = String.Format(ci, "{0:F3} x {1:F3} x {2:F3} {3}",
				Length(units, info.StlSize[0]), Length(units, info.StlSize[1]), Length(units, info.StlSize[2]), lenUnits);
			this.valScale.Text = info.StlScale.ToString("0.0###", ci);
			this.valLayer.Text = String.Format(ci, "{0:F4} {1}", Length(units, info.LayerRes), lenUnits);
			this.valInterior.Text = info.PartInterior;
			this.valSupport.Text = info.SupportFill;
			TimeSpan t = info.EstimatedBuildTime;
			this.valTime.Text = String.Format(ci, "{0}:{1:D2}", (t.Days * 24) + t.Hours, t.Minutes);
			this.valModelVol.Text = String.Format(ci, "{0:F3} {1}", Volume(units, info.ModelMatlVolume), volUnits);
			this.valSupportVol.Text = String.Format(ci, "{0:F3} {1}", Volume(units, info.SupportMatlVolume), volUnits);
			this.valDate.Text = info.CompleteDate.ToString(ci);
			this.valVersion.Text = info.AppVersion;
		}

		private static double Length(DisplayUnits units, double inches)
		{
			return (units != null) ? units.LengthToDisplayUnits(inches) : inches;
		}

		private static double Volume(DisplayUnits units, double cubicInches)
		{
			return (units != null) ? units.VolumeToDisplayUnits(cubicInches) : cubicInches;
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.tblInfo = new System.Windows.Forms.TableLayoutPanel();
			this.pnlPreview = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			this.tblInfo.SuspendLayout();
			//
			// tblInfo
			//
			this.tblInfo.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
			this.tblInfo.AutoSize = true;
			this.tblInfo.ColumnCount = 2;
			this.tblInfo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 150F));
			this.tblInfo.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 220F));
			this.tblInfo.Location = new System.Drawing.Point(8, 8);
			this.tblInfo.Name = "tblInfo";
			this.tblInfo.Size = new System.Drawing.Size(370, 338);
			this.tblInfo.TabIndex = 0;
			this.valStl = AddRow("STL file:");
			this.valCmb = AddRow("Toolpath file:");
			this.valPrinter = AddRow("Printer type:");
			this.valSize = AddRow("Part size (X x Y x Z):");
			this.valScale = AddRow("Scale:");
			this.valLayer = AddRow("Layer resolution:");
			this.valInterior = AddRow("Model interior:");
			this.valSupport = AddRow("Support fill:");
			this.valTime = AddRow("Estimated build time (h:mm):");
			this.valModelVol = AddRow("Model material:");
			this.valSupportVol = AddRow("Support material:");
			this.valDate = AddRow("Processed:");
			this.valVersion = AddRow("Processed with:");
			//
			// pnlPreview
			//
			this.pnlPreview.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.pnlPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pnlPreview.Location = new System.Drawing.Point(386, 8);
			this.pnlPreview.Name = "pnlPreview";
			this.pnlPreview.Size = new System.Drawing.Size(300, 338);
			this.pnlPreview.TabIndex = 1;
			//
			// PartSummaryControl
			//
			this.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.Controls.Add(this.tblInfo);
			this.Controls.Add(this.pnlPreview);
			this.Name = "PartSummaryControl";
			this.Size = new System.Drawing.Size(694, 354);
			this.tblInfo.ResumeLayout(false);
			this.tblInfo.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Adds a caption and an empty value label as the next row of the table.
		/// </summary>
		private Label AddRow(string caption)
		{
			int row = this.tblInfo.RowCount;
			this.tblInfo.RowCount = row + 1;
			this.tblInfo.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
			Label lblCaption = new Label();
			lblCaption.AutoSize = false;
			lblCaption.Dock = DockStyle.Fill;
			lblCaption.Text = caption;
			lblCaption.TextAlign = ContentAlignment.MiddleLeft;
			Label lblValue = new Label();
			lblValue.AutoSize = false;
			lblValue.AutoEllipsis = true;
			lblValue.Dock = DockStyle.Fill;
			lblValue.TextAlign = ContentAlignment.MiddleLeft;
			this.tblInfo.Controls.Add(lblCaption, 0, row);
			this.tblInfo.Controls.Add(lblValue, 1, row);
			return lblValue;
		}
		#endregion

		private string _stlPath;
		private string _cmbPath;
		private System.Windows.Forms.TableLayoutPanel tblInfo;
		private System.Windows.Forms.Panel pnlPreview;
		private System.Windows.Forms.Label valStl;
		private System.Windows.Forms.Label valCmb;
		private System.Windows.Forms.Label valPrinter;
		private System.Windows.Forms.Label valSize;
		private System.Windows.Forms.Label valScale;
		private System.Windows.Forms.Label valLayer;
		private System.Windows.Forms.Label valInterior;
		private System.Windows.Forms.Label valSupport;
		private System.Windows.Forms.Label valTime;
		private System.Windows.Forms.Label valModelVol;
		private System.Windows.Forms.Label valSupportVol;
		private System.Windows.Forms.Label valDate;
		private System.Windows.Forms.Label valVersion;
	}
}
