/*
 * Fills a read-only dialog with the details of one build file passed in as CmbInfo. The
 * constructor runs InitializeComponent first and then turns each field into label text. Lengths
 * and volumes go through DisplayUnits when one is given, the build mode goes through the optional
 * handler delegate, and the build style goes through GetBuildStyleString, which picks a string
 * from the application resources. UpdateCmbSize runs last. It reads and writes the shared
 * Module1.cmbSizeX and cmbSizeY, so each dialog opened with file info changes the size that a
 * later call with null info shows.
 */
using System;
using System.ComponentModel;
using System.Resources;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;
using System.Windows.Forms;

using commonnet;
using StatusBarProgress;
using PackMethods;

namespace PrinterPacking
{
	/// <summary>
	/// Dialog that shows information about a build file.
	/// </summary>
	public class CmbInfoDlg : DialogFormBase
	{
		#region controls
		private ClippedPanel groupBox1;

		#region Labels
		private System.Windows.Forms.Label lblTimeEstimateLabel;
		private System.Windows.Forms.Label lblFileNameLabel;
		private System.Windows.Forms.Label lblCommentLabel;
		private System.Windows.Forms.Label lblSliceHeightLabel;
		private System.Windows.Forms.Label lblModelTipLabel;
		private System.Windows.Forms.Label lblModelMaterialLabel;
		private System.Windows.Forms.Label lblModelMaterialAmountLabel;
		private System.Windows.Forms.Label lblSupportMaterialAmountLabel;
		private System.Windows.Forms.Label lblSupportMaterialLabel;
		private System.Windows.Forms.Label lblSupportTipLabel;
		private System.Windows.Forms.Label lblBuildModeLabel;
		private System.Windows.Forms.Label lblBuildMode;
		private System.Windows.Forms.Label lblModelMaterialAmount;
		private System.Windows.Forms.Label lblModelMaterial;
		private System.Windows.Forms.Label lblModelTip;
		private System.Windows.Forms.Label lblSliceHeight;
		private System.Windows.Forms.Label lblTimeEstimate;
		private System.Windows.Forms.Label lblSupportMaterialAmount;
		private System.Windows.Forms.Label lblSupportMaterial;
		private System.Windows.Forms.Label lblSupportTip;
		/// <summary>
		/// Panel holding the X and Y size labels that UpdateCmbSize fills; only the Y value carries
		/// the unit text.
		/// </summary>
		private System.Windows.Forms.Panel gbcCmbSize;
		private System.Windows.Forms.Label lblCmbSize;
		private System.Windows.Forms.Label ySize;
		private System.Windows.Forms.Label xSize;
		private System.Windows.Forms.Label yLabel;
		private System.Windows.Forms.Label xLabel;
		private System.Windows.Forms.Label lblFileName;
		private System.Windows.Forms.Label lblComment;
		#endregion labels

		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.PictureBox pbThumbnail;
		private Label lblBuildStyle;
		private Label lblBuildStyleLabel;
        private Label lblConfidential;
        private Label lblConfidentialLabel;
        private Label lblCtrlrSWVersion;
        private Label lblUsername;
        private Label lblCmbLock;
        private Label lblCtrlrSWVerLabel;
        private Label lblUsernameLabel;
        private Label lblCmbLockLabel;
        private IContainer components;
		#endregion controls
		#region variables
		/// <summary>
		/// Optional delegate that rewords the build mode text; when it is null the raw ToString
		/// value is shown instead.
		/// </summary>
		private BuildModeStringHandler _buildModeHandler = null;
		#endregion
		#region constructors
		/// <summary>
		/// Shows one part of the pack: its file, comment, layer thickness, materials and tips with
		/// the amounts used, build mode (worded by buildModeHandler) and style, time estimate,
		/// size, and the confidential and locking marks with who made it for which controller.
		/// </summary>
		public CmbInfoDlg(CmbInfo info, DisplayUnits units, BuildModeStringHandler buildModeHandler) : base()
		{
			// Must run before any label below is assigned, because every label field is created
			// here and would still be null otherwise.
			InitializeComponent();
			_buildModeHandler = buildModeHandler;
			ComponentResourceManager resources = new ComponentResourceManager(typeof(CmbInfoDlg));
			// Yes and No come from this dialog's own resource file and are reused for both the
			// confidential and the lock flags.
			string yes = resources.GetString("Yes");
			string no = resources.GetString("No");

			string comment = info.comment.ToString();
			// Only the text after the first "!!!!!" is shown; the marker is five characters long,
			// hence the +5. For example, "abc!!!!!hello" finds index 3 and shows "hello". With no
			// marker the whole comment is shown.
			int userPart = comment.IndexOf("!!!!!");
			lblFileName.Text = info.originalPath;
			lblComment.Text = userPart >= 0 ? comment.Substring(userPart + 5) : comment;
			// With no units object the raw value is shown with no unit suffix. Four decimals keep
			// thin layers readable, so 0.01 shows as "0.0100".
			string lengthUnits = units != null ? units.Units : "";
			double slice = units != null ? units.LengthToDisplayUnits(info.sliceHeight) : info.sliceHeight;
			lblSliceHeight.Text = String.Format("{0:F4} {1}", slice, lengthUnits);
			lblModelMaterial.Text = info.partMaterial.ToString();
			// A non-empty tip label wins over the tip value; the same rule is used for the support
			// tip below.
			lblModelTip.Text = info.partTipLabel.Length > 0 ? info.partTipLabel.ToString() : info.partTip.ToString();
			lblSupportMaterial.Text = info.supportMaterial.ToString();
			lblSupportTip.Text = info.supportTipLabel.Length > 0 ? info.supportTipLabel.ToString() : info.supportTip.ToString();
			string volumeUnits = units != null ? units.CubicVolumeUnits : "";
			double partVolume = units != null ? units.VolumeToDisplayUnits(info.partVolume) : info.partVolume;
			double supportVolume = units != null ? units.VolumeToDisplayUnits(info.supportVolume) : info.supportVolume;
			// N2 adds group separators and two decimals in the current culture, so 1234.5 shows as
			// "1,234.50" under English formatting.
			lblModelMaterialAmount.Text = String.Format("{0:N2} {1}", partVolume, volumeUnits);
			lblSupportMaterialAmount.Text = String.Format("{0:N2} {1}", supportVolume, volumeUnits);
			lblBuildMode.Text = _buildModeHandler != null ? _buildModeHandler(info.buildMode.ToString()) : info.buildMode.ToString();
			lblBuildStyle.Text = GetBuildStyleString(info);
			// Adding 30 seconds rounds to the nearest whole minute, because seconds are dropped
			// when the text is built. For example, 5430 s becomes 5460 s, which is 1 h 31 min and
			// shows as "1:31".
			TimeSpan ts = TimeSpan.FromSeconds(info.timeEstimate + 30);
			// The cast of TotalHours keeps hours past a day in the hour field, so 27 hours shows
			// as "27" rather than rolling into days. Minutes are padded to two digits, and the
			// separator follows the current culture.
			lblTimeEstimate.Text = String.Format("{0:D1}{1}{2:D2}", (int)ts.TotalHours,
				System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator, ts.Minutes);
			lblConfidential.Text = info.confidential ? yes : no;
			lblCmbLock.Text = info.cmbLock ? yes : no;
			lblUsername.Text = info.userName.ToString();
			lblCtrlrSWVersion.Text = info.ctrlrVersion.ToString();
			// Runs after the other labels; besides setting the size labels it overwrites the
			// shared Module1 footprint.
			UpdateCmbSize(info, units);
		}
		#endregion constructors
		#region methods
        
		/// <summary>
		/// Returns the draft string only when the build style text begins with "draft", in any
		/// case. Empty text and every other value give the normal string.
		/// </summary>
		protected string GetBuildStyleString(CmbInfo info)
		{
			string templateValueLower;
			ResourceManager res;
			string result;
			// Build style strings come from the application-wide resources, not from this dialog's
			// resource file used for Yes and No.
			res = RaldezaUtil.GetApplicationResources();
			result = res.GetString("PrinterPacking.BuildStyleNormal");

			// ToString on the style value decides the result, so renaming its values changes what
			// the dialog reports.
			templateValueLower = info.partBuildStyle.ToString();

			if (string.IsNullOrEmpty(templateValueLower))
			{
				return result;
			}
			
			templateValueLower = templateValueLower.ToLower();

			if (templateValueLower.StartsWith("draft"))
			{
				return res.GetString("PrinterPacking.BuildStyleDraft");  
			}
			else
			{
				return result;
			}
		}
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CmbInfoDlg));
			this.groupBox1 = new commonnet.ClippedPanel();
			this.lblBuildStyle = new System.Windows.Forms.Label();
			this.lblBuildStyleLabel = new System.Windows.Forms.Label();
			this.pbThumbnail = new System.Windows.Forms.PictureBox();
			this.lblBuildMode = new System.Windows.Forms.Label();
			this.lblSupportMaterialAmount = new System.Windows.Forms.Label();
			this.lblSupportMaterial = new System.Windows.Forms.Label();
			this.lblSupportTip = new System.Windows.Forms.Label();
			this.lblModelMaterialAmount = new System.Windows.Forms.Label();
			this.lblModelMaterial = new System.Windows.Forms.Label();
			this.lblModelTip = new System.Windows.Forms.Label();
			this.lblSliceHeight = new System.Windows.Forms.Label();
			this.lblTimeEstimate = new System.Windows.Forms.Label();
			this.lblFileName = new System.Windows.Forms.Label();
			this.lblComment = new System.Windows.Forms.Label();
			this.lblBuildModeLabel = new System.Windows.Forms.Label();
			this.lblSupportMaterialAmountLabel = new System.Windows.Forms.Label();
			this.lblSupportMaterialLabel = new System.Windows.Forms.Label();
			this.lblSupportTipLabel = new System.Windows.Forms.Label();
			this.lblModelMaterialAmountLabel = new System.Windows.Forms.Label();
			this.lblModelMaterialLabel = new System.Windows.Forms.Label();
			this.lblModelTipLabel = new System.Windows.Forms.Label();
			this.lblSliceHeightLabel = new System.Windows.Forms.Label();
			this.gbcCmbSize = new System.Windows.Forms.Panel();
			this.lblCmbSize = new System.Windows.Forms.Label();
			this.ySize = new System.Windows.Forms.Label();
			this.xSize = new System.Windows.Forms.Label();
			this.yLabel = new System.Windows.Forms.Label();
			this.xLabel = new System.Windows.Forms.Label();
			this.lblTimeEstimateLabel = new System.Windows.Forms.Label();
			this.lblFileNameLabel = new System.Windows.Forms.Label();
			this.lblCommentLabel = new System.Windows.Forms.Label();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.lblConfidential = new System.Windows.Forms.Label();
			this.lblConfidentialLabel = new System.Windows.Forms.Label();
			this.lblCtrlrSWVersion = new System.Windows.Forms.Label();
			this.lblUsername = new System.Windows.Forms.Label();
			this.lblCmbLock = new System.Windows.Forms.Label();
			this.lblCtrlrSWVerLabel = new System.Windows.Forms.Label();
			this.lblUsernameLabel = new System.Windows.Forms.Label();
			this.lblCmbLockLabel = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbThumbnail)).BeginInit();
			this.gbcCmbSize.SuspendLayout();
			this.SuspendLayout();
			// 
			// bcCancel
			// 
			resources.ApplyResources(this.bcCancel, "bcCancel");
			// 
			// bcOK
			// 
			this.bcOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.bcOK, "bcOK");
			// 
			// groupBox1
			// 
			this.groupBox1.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.groupBox1.ClipBottomLeft = false;
			this.groupBox1.ClipBottomRight = false;
			this.groupBox1.ClipTopLeft = false;
			this.groupBox1.ClipTopRight = false;
			this.groupBox1.ColoredBorder = false;
			this.groupBox1.Controls.Add(this.lblConfidential);
			this.groupBox1.Controls.Add(this.lblConfidentialLabel);
			this.groupBox1.Controls.Add(this.lblCtrlrSWVersion);
			this.groupBox1.Controls.Add(this.lblUsername);
			this.groupBox1.Controls.Add(this.lblCmbLock);
			this.groupBox1.Controls.Add(this.lblCtrlrSWVerLabel);
			this.groupBox1.Controls.Add(this.lblUsernameLabel);
			this.groupBox1.Controls.Add(this.lblCmbLockLabel);
			this.groupBox1.Controls.Add(this.lblBuildStyle);
			this.groupBox1.Controls.Add(this.lblBuildStyleLabel);
			this.groupBox1.Controls.Add(this.pbThumbnail);
			this.groupBox1.Controls.Add(this.lblBuildMode);
			this.groupBox1.Controls.Add(this.lblSupportMaterialAmount);
			this.groupBox1.Controls.Add(this.lblSupportMaterial);
			this.groupBox1.Controls.Add(this.lblSupportTip);
			this.groupBox1.Controls.Add(this.lblModelMaterialAmount);
			this.groupBox1.Controls.Add(this.lblModelMaterial);
			this.groupBox1.Controls.Add(this.lblModelTip);
			this.groupBox1.Controls.Add(this.lblSliceHeight);
			this.groupBox1.Controls.Add(this.lblTimeEstimate);
			this.groupBox1.Controls.Add(this.lblFileName);
			this.groupBox1.Controls.Add(this.lblComment);
			this.groupBox1.Controls.Add(this.lblBuildModeLabel);
			this.groupBox1.Controls.Add(this.lblSupportMaterialAmountLabel);
			this.groupBox1.Controls.Add(this.lblSupportMaterialLabel);
			this.groupBox1.Controls.Add(this.lblSupportTipLabel);
			this.groupBox1.Controls.Add(this.lblModelMaterialAmountLabel);
			this.groupBox1.Controls.Add(this.lblModelMaterialLabel);
			this.groupBox1.Controls.Add(this.lblModelTipLabel);
			this.groupBox1.Controls.Add(this.lblSliceHeightLabel);
			this.groupBox1.Controls.Add(this.gbcCmbSize);
			this.groupBox1.Controls.Add(this.lblTimeEstimateLabel);
			this.groupBox1.Controls.Add(this.lblFileNameLabel);
			this.groupBox1.Controls.Add(this.lblCommentLabel);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			// 
			// lblBuildStyle
			// 
			resources.ApplyResources(this.lblBuildStyle, "lblBuildStyle");
			this.lblBuildStyle.Name = "lblBuildStyle";
			// 
			// lblBuildStyleLabel
			// 
			this.lblBuildStyleLabel.BackColor = System.Drawing.SystemColors.ControlLightLight;
			resources.ApplyResources(this.lblBuildStyleLabel, "lblBuildStyleLabel");
			this.lblBuildStyleLabel.Name = "lblBuildStyleLabel";
			// 
			// pbThumbnail
			// 
			resources.ApplyResources(this.pbThumbnail, "pbThumbnail");
			this.pbThumbnail.Name = "pbThumbnail";
			this.pbThumbnail.TabStop = false;
			// 
			// lblBuildMode
			// 
			resources.ApplyResources(this.lblBuildMode, "lblBuildMode");
			this.lblBuildMode.Name = "lblBuildMode";
			// 
			// lblSupportMaterialAmount
			// 
			resources.ApplyResources(this.lblSupportMaterialAmount, "lblSupportMaterialAmount");
			this.lblSupportMaterialAmount.Name = "lblSupportMaterialAmount";
			// 
			// lblSupportMaterial
			// 
			resources.ApplyResources(this.lblSupportMaterial, "lblSupportMaterial");
			this.lblSupportMaterial.Name = "lblSupportMaterial";
			// 
			// lblSupportTip
			// 
			resources.ApplyResources(this.lblSupportTip, "lblSupportTip");
			this.lblSupportTip.Name = "lblSupportTip";
			// 
			// lblModelMaterialAmount
			// 
			resources.ApplyResources(this.lblModelMaterialAmount, "lblModelMaterialAmount");
			this.lblModelMaterialAmount.Name = "lblModelMaterialAmount";
			// 
			// lblModelMaterial
			// 
			resources.ApplyResources(this.lblModelMaterial, "lblModelMaterial");
			this.lblModelMaterial.Name = "lblModelMaterial";
			// 
			// lblModelTip
			// 
			resources.ApplyResources(this.lblModelTip, "lblModelTip");
			this.lblModelTip.Name = "lblModelTip";
			// 
			// lblSliceHeight
			// 
			resources.ApplyResources(this.lblSliceHeight, "lblSliceHeight");
			this.lblSliceHeight.Name = "lblSliceHeight";
			// 
			// lblTimeEstimate
			// 
			resources.ApplyResources(this.lblTimeEstimate, "lblTimeEstimate");
			this.lblTimeEstimate.Name = "lblTimeEstimate";
			// 
			// lblFileName
			// 
			this.lblFileName.AutoEllipsis = true;
			resources.ApplyResources(this.lblFileName, "lblFileName");
			this.lblFileName.Name = "lblFileName";
			// 
			// lblComment
			// 
			this.lblComment.AutoEllipsis = true;
			resources.ApplyResources(this.lblComment, "lblComment");
			this.lblComment.Name = "lblComment";
			// 
			// lblBuildModeLabel
			// 
			this.lblBuildModeLabel.BackColor = System.Drawing.SystemColors.ControlLightLight;
			resources.ApplyResources(this.lblBuildModeLabel, "lblBuildModeLabel");
			this.lblBuildModeLabel.Name = "lblBuildModeLabel";
			// 
			// lblSupportMaterialAmountLabel
			// 
			this.lblSupportMaterialAmountLabel.BackColor = System.Drawing.SystemColors.ControlLightLight;
			resources.ApplyResources(this.lblSupportMaterialAmountLabel, "lblSupportMaterialAmountLabel");
			this.lblSupportMaterialAmountLabel.Name = "lblSupportMaterialAmountLabel";
			// 
			// lblSupportMaterialLabel
			// 
			this.lblSupportMaterialLabel.BackColor = System.Drawing.SystemColors.ControlLightLight;
			resources.ApplyResources(this.lblSupportMaterialLabel, "lblSupportMaterialLabel");
			this.lblSupportMaterialLabel.Name = "lblSupportMaterialLabel";
			// 
			// lblSupportTipLabel
			// 
			this.lblSupportTipLabel.BackColor = System.Drawing.SystemColors.ControlLightLight;
			resources.ApplyResources(this.lblSupportTipLabel, "lblSupportTipLabel");
			this.lblSupportTipLabel.Name = "lblSupportTipLabel";
			// 
			// lblModelMaterialAmountLabel
			// 
			this.lblModelMaterialAmountLabel.BackColor = System.Drawing.SystemColors.ControlLightLight;
			resources.ApplyResources(this.lblModelMaterialAmountLabel, "lblModelMaterialAmountLabel");
			this.lblModelMaterialAmountLabel.Name = "lblModelMaterialAmountLabel";
			// 
			// lblModelMaterialLabel
			// 
			this.lblModelMaterialLabel.BackColor = System.Drawing.SystemColors.ControlLightLight;
			resources.ApplyResources(this.lblModelMaterialLabel, "lblModelMaterialLabel");
			this.lblModelMaterialLabel.Name = "lblModelMaterialLabel";
			// 
			// lblModelTipLabel
			// 
			this.lblModelTipLabel.BackColor = System.Drawing.SystemColors.ControlLightLight;
			resources.ApplyResources(this.lblModelTipLabel, "lblModelTipLabel");
			this.lblModelTipLabel.Name = "lblModelTipLabel";
			// 
			// lblSliceHeightLabel
			// 
			this.lblSliceHeightLabel.BackColor = System.Drawing.SystemColors.ControlLightLight;
			resources.ApplyResources(this.lblSliceHeightLabel, "lblSliceHeightLabel");
			this.lblSliceHeightLabel.Name = "lblSliceHeightLabel";
			// 
			// gbcCmbSize
			// 
			resources.ApplyResources(this.gbcCmbSize, "gbcCmbSize");
			this.gbcCmbSize.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.gbcCmbSize.Controls.Add(this.lblCmbSize);
			this.gbcCmbSize.Controls.Add(this.ySize);
			this.gbcCmbSize.Controls.Add(this.xSize);
			this.gbcCmbSize.Controls.Add(this.yLabel);
			this.gbcCmbSize.Controls.Add(this.xLabel);
			this.gbcCmbSize.Name = "gbcCmbSize";
			// 
			// lblCmbSize
			// 
			resources.ApplyResources(this.lblCmbSize, "lblCmbSize");
			this.lblCmbSize.Name = "lblCmbSize";
			// 
			// ySize
			// 
			resources.ApplyResources(this.ySize, "ySize");
			this.ySize.Name = "ySize";
			// 
			// xSize
			// 
			resources.ApplyResources(this.xSize, "xSize");
			this.xSize.Name = "xSize";
			// 
			// yLabel
			// 
			resources.ApplyResources(this.yLabel, "yLabel");
			this.yLabel.Name = "yLabel";
			// 
			// xLabel
			// 
			resources.ApplyResources(this.xLabel, "xLabel");
			this.xLabel.Name = "xLabel";
			// 
			// lblTimeEstimateLabel
			// 
			resources.ApplyResources(this.lblTimeEstimateLabel, "lblTimeEstimateLabel");
			this.lblTimeEstimateLabel.Name = "lblTimeEstimateLabel";
			// 
			// lblFileNameLabel
			// 
			resources.ApplyResources(this.lblFileNameLabel, "lblFileNameLabel");
			this.lblFileNameLabel.Name = "lblFileNameLabel";
			// 
			// lblCommentLabel
			// 
			resources.ApplyResources(this.lblCommentLabel, "lblCommentLabel");
			this.lblCommentLabel.Name = "lblCommentLabel";
			// 
			// lblConfidential
			// 
			resources.ApplyResources(this.lblConfidential, "lblConfidential");
			this.lblConfidential.Name = "lblConfidential";
			// 
			// lblConfidentialLabel
			// 
			this.lblConfidentialLabel.BackColor = System.Drawing.SystemColors.ControlLightLight;
			resources.ApplyResources(this.lblConfidentialLabel, "lblConfidentialLabel");
			this.lblConfidentialLabel.Name = "lblConfidentialLabel";
			// 
			// lblCtrlrSWVersion
			// 
			resources.ApplyResources(this.lblCtrlrSWVersion, "lblCtrlrSWVersion");
			this.lblCtrlrSWVersion.Name = "lblCtrlrSWVersion";
			// 
			// lblUsername
			// 
			resources.ApplyResources(this.lblUsername, "lblUsername");
			this.lblUsername.Name = "lblUsername";
			// 
			// lblCmbLock
			// 
			resources.ApplyResources(this.lblCmbLock, "lblCmbLock");
			this.lblCmbLock.Name = "lblCmbLock";
			// 
			// lblCtrlrSWVerLabel
			// 
			this.lblCtrlrSWVerLabel.BackColor = System.Drawing.SystemColors.ControlLightLight;
			resources.ApplyResources(this.lblCtrlrSWVerLabel, "lblCtrlrSWVerLabel");
			this.lblCtrlrSWVerLabel.Name = "lblCtrlrSWVerLabel";
			// 
			// lblUsernameLabel
			// 
			this.lblUsernameLabel.BackColor = System.Drawing.SystemColors.ControlLightLight;
			resources.ApplyResources(this.lblUsernameLabel, "lblUsernameLabel");
			this.lblUsernameLabel.Name = "lblUsernameLabel";
			// 
			// lblCmbLockLabel
			// 
			this.lblCmbLockLabel.BackColor = System.Drawing.SystemColors.ControlLightLight;
			resources.ApplyResources(this.lblCmbLockLabel, "lblCmbLockLabel");
			this.lblCmbLockLabel.Name = "lblCmbLockLabel";
			// 
			// CmbInfoDlg
			// 
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.bcOK;
			this.Controls.Add(this.groupBox1);
			this.Name = "CmbInfoDlg";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Controls.SetChildIndex(this.groupBox1, 0);
			this.Controls.SetChildIndex(this.bcCancel, 0);
			this.Controls.SetChildIndex(this.bcOK, 0);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pbThumbnail)).EndInit();
			this.gbcCmbSize.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion methods

		private void bcOK_Click(object sender, System.EventArgs e)
		{

		}
		/// <summary>
		/// Sets xSize and ySize from the file's bounding box when info is given, otherwise from the
		/// footprint last stored in Module1.
		/// </summary>
		private void UpdateCmbSize(CmbInfo info, DisplayUnits units)
		{
			string unitsString = "";
			// Defaults to the last stored footprint, so the dialog still shows a size when no
			// build file info is given.
			double x = Module1.cmbSizeX;
			double y = Module1.cmbSizeY;

			// With no units object the raw stored lengths are shown and no unit suffix is added.
			if (units != null)
			{
				unitsString = units.Units;
				// Converted here so the null-info branch can use x and y directly; the other
				// branch recomputes them from the new footprint.
				x = units.LengthToDisplayUnits(Module1.cmbSizeX);
				y = units.LengthToDisplayUnits(Module1.cmbSizeY);
			}

			// Formats the same way as the other branch, so a stored 50 shows "50.00" for X and
			// "50.00" plus the unit text for Y.
			if (info == null)
			{
				StringBuilder strbX = new StringBuilder();
				StringBuilder strbY = new StringBuilder();
			
				strbX.AppendFormat("{0:F}",x);
				strbY.AppendFormat("{0:F} {1}",y,unitsString);
				xSize.Text = strbX.ToString();
				ySize.Text = strbY.ToString();
			}
			else
			{
				// Footprint is the bounding box max corner minus min corner per axis. For example,
				// rows (10, 20) and (60, 45) give 50 by 25. This overwrites the shared Module1
				// values, so later calls with null info show this file's size.
				Module1.cmbSizeX = info.boundingBox[1, 0] - info.boundingBox[0, 0];
				Module1.cmbSizeY =  info.boundingBox[1, 1] - info.boundingBox[0, 1];

				x = Module1.cmbSizeX;
				y = Module1.cmbSizeY;

				// Conversion runs after Module1 is updated, so Module1 keeps raw lengths and only
				// the labels use display units.
				if (units != null)
				{
					x = units.LengthToDisplayUnits(Module1.cmbSizeX);
					y = units.LengthToDisplayUnits(Module1.cmbSizeY);
				}
				xSize.Text =  String.Format("{0:F}",x);
				// "{0:F}" gives two decimals by default, so 50 shows as "50.00". Only the Y label
				// carries the unit suffix.
				ySize.Text =  String.Format("{0:F} {1}",y,unitsString);       
			}
		}
		/// <summary>
		/// Components are disposed only on explicit disposal. The base class is always disposed,
		/// even if that throws.
		/// </summary>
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
				base.Dispose(disposing);

			}
		}
	}
}
