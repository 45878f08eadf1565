/*
 * Dialog that edits the packing options for a print job. The caller sets the properties first.
 * PackOptions_Load then pushes the buffered field values into the controls, and bcOK_Click reads
 * the controls back into the fields for the caller to query. When a purge part is required, the
 * tower combo loses its first entry. The load and OK handlers shift indices by one in opposite
 * directions so that both keep one logical numbering: 0 no sac part, 1 sac part, 2 full-height sac
 * part. Confidential and lock flags that come from the CMB disable the matching controls.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.Resources;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using commonnet;
using Microsoft.VisualC;

namespace PrinterPacking
{
	public class PackOptions : DialogFormBase
	{
		private double _XYGutter;
		private double _RotateAngle;
		private bool _AutoPrint;
		private bool _AutoCenter;
		private bool _UseSacPart;
		private bool _FullHeightSacPart;
		private DisplayUnits _displayUnits;
		/// <summary>
		/// When true, the constructor removes the combo's first item, and bcOK_Click always reports
		/// a sac part as used.
		/// </summary>
		private bool _PurgeFlag;
		/// <summary>
		/// Combo position chosen in PackOptions_Load; bcOK_Click compares the final selection
		/// against it to tell whether the user changed the tower choice.
		/// </summary>
		private int _PrevSacPartIndex;
		private bool _ForceNewTowerDefaults;
		/// <summary>
		/// Set by the caller; when true, the confidential box is forced on and disabled, and
		/// ConfidentialByPack is no longer refreshed from it.
		/// </summary>
		private bool _IsConfidentialByCMB;
		private bool _IsConfidentialByPack;
		private bool _IsLockedCMB;
		private bool _IsLockedPack;
		/// <summary>
		/// When false, the lock checkbox is forced off and disabled at load, so LockedPack ends up
		/// false after OK.
		/// </summary>
		private bool _supportsLockedCMB;
		private string _ModelerType;

		private ClippedPanel groupBox1;
		private System.Windows.Forms.CheckBox	chkAutoPrint;
		private System.Windows.Forms.NumericUpDown	ncXYGutter;
		private System.Windows.Forms.CheckBox chkAllowOverlapDownload;
		private System.Windows.Forms.Label lblXYGutter;
		private System.Windows.Forms.CheckBox chkAutoCenter;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.ComboBox SacPartCombo;
		private System.Windows.Forms.Label SacTowerLabel;
		private System.Windows.Forms.CheckBox chkConfidentialFlag;
		private System.Windows.Forms.CheckBox chkCmbLockFlag;

		public PackOptions( DisplayUnits dspUunits, 
							PackMethods.CmbTowerType towerLabelType,
							[MarshalAs(UnmanagedType.U1)] bool purgePartRequired,
							[MarshalAs(UnmanagedType.U1)] bool supportsLockedCMB)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// These are defaults only; the controls are not filled until PackOptions_Load runs.
			// _AutoCenter stays false, so Load unchecks the designer-checked chkAutoCenter unless
			// the caller sets AutoCenter.
			_XYGutter = 0.25;
			_AutoPrint = false;
			_RotateAngle = 90.0;
			_displayUnits = dspUunits;
			_UseSacPart = false;
			_FullHeightSacPart = false;
			_PurgeFlag = purgePartRequired;

			_IsConfidentialByCMB = false;
			_IsConfidentialByPack = false;
			_IsLockedCMB = false;
			_supportsLockedCMB = supportsLockedCMB;

			ResourceManager rm = RaldezaUtil.GetApplicationResources();

			if(towerLabelType == PackMethods.CmbTowerType.INSTANCE)
			{
				this.SacTowerLabel.Text = rm.GetString("PurgeTowerLabel.Text");
			}

			// Removing index 0 shifts the remaining entries down by one; bcOK_Click adds 1 and
			// PackOptions_Load subtracts 1 to convert between combo positions and the logical
			// numbering.
			if( purgePartRequired )
			{
				// leave the purge option
				this.SacPartCombo.Items.RemoveAt(0);
			}
		}

		public double XYGutter
		{	
			// Clamps to the spin control's current Minimum and Maximum; with the designer Maximum
			// of 2, setting 3.0 stores 2.0.
			set
			{
				// Restrict the values to the values that are displayable
				decimal val, minVal, maxVal;

				maxVal = this.ncXYGutter.Maximum;
				if(value > (double)maxVal)
				{
					maxVal = this.ncXYGutter.Maximum;
					_XYGutter = (double) maxVal;
				}
				else
				{
					minVal = this.ncXYGutter.Minimum;
					if(value < (double)minVal)
					{
						val = this.ncXYGutter.Minimum;
						_XYGutter = (double) val;
					}
					else
					{
						_XYGutter = value;
					}
				}
			}
			get{	return	_XYGutter;	}
		}

		public bool AutoPrint
		{	
			[return: MarshalAs(UnmanagedType.U1)]
			get{	return	_AutoPrint;	}
			[param: MarshalAs(UnmanagedType.U1)]
			set{	_AutoPrint = value;	}
		}

		public bool AutoCenter
		{	
			[return: MarshalAs(UnmanagedType.U1)]
			get{	return	_AutoCenter;	}
			[param: MarshalAs(UnmanagedType.U1)]
			set{	_AutoCenter = value;	}
		}

		/// <summary>
		/// Unlike the other options, this reads and writes the checkbox directly rather than a
		/// field, so it needs neither Load nor OK to take effect.
		/// </summary>
		public bool AllowOverlapDownload
		{
			[param: MarshalAs(UnmanagedType.U1)]
			set{	chkAllowOverlapDownload.Checked = value;	}
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return(chkAllowOverlapDownload.Checked);
			}
		}
		public bool IncludeSacPart
		{	
			[return: MarshalAs(UnmanagedType.U1)]
			get{	return	_UseSacPart;	}
			[param: MarshalAs(UnmanagedType.U1)]
			set{	_UseSacPart = value;	}
		}

		public bool FullHeightSacPart
		{	
			[return: MarshalAs(UnmanagedType.U1)]
			get{	return	_FullHeightSacPart;	}
			[param: MarshalAs(UnmanagedType.U1)]
			set{	_FullHeightSacPart = value;	}
		}

		public bool ForceNewTowerDefaults
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get{	return	_ForceNewTowerDefaults;	}
			[param: MarshalAs(UnmanagedType.U1)]
			set{	_ForceNewTowerDefaults = value;	}
		}

		public bool ConfidentialByCMB
		{	
			[return: MarshalAs(UnmanagedType.U1)]
			get{	return	_IsConfidentialByCMB;	}
			[param: MarshalAs(UnmanagedType.U1)]
			set{	_IsConfidentialByCMB = value; }
		}

		public bool ConfidentialByPack
		{	
			[return: MarshalAs(UnmanagedType.U1)]
			get{	return	_IsConfidentialByPack;	}
			[param: MarshalAs(UnmanagedType.U1)]
			set{	_IsConfidentialByPack =value; }
		}

		public bool LockedCMB
		{	
			[return: MarshalAs(UnmanagedType.U1)]
			get{ return	_IsLockedCMB;	}
			[param: MarshalAs(UnmanagedType.U1)]
			set{ _IsLockedCMB = value;	 }
		}

		public bool LockedPack
		{	
			[return: MarshalAs(UnmanagedType.U1)]
			get{ return	_IsLockedPack;	}
			[param: MarshalAs(UnmanagedType.U1)]
			set{ _IsLockedPack = value;	 }
		}

		public string ModelerType
		{
			get { return _ModelerType; }
			set { _ModelerType = value; }
		}
				

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose( [MarshalAs(UnmanagedType.U1)] bool disposing )
		{
			if( disposing )
			{
				// base.Dispose sits in finally so the form is still torn down if disposing the
				// container throws.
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PackOptions));
			this.groupBox1 = new ClippedPanel();
			this.chkConfidentialFlag = new System.Windows.Forms.CheckBox();
			this.chkAutoCenter = new System.Windows.Forms.CheckBox();
			this.chkAllowOverlapDownload = new System.Windows.Forms.CheckBox();
			this.lblXYGutter = new System.Windows.Forms.Label();
			this.ncXYGutter = new System.Windows.Forms.NumericUpDown();
			this.SacPartCombo = new System.Windows.Forms.ComboBox();
			this.SacTowerLabel = new System.Windows.Forms.Label();
			this.chkAutoPrint = new System.Windows.Forms.CheckBox();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.chkCmbLockFlag = new System.Windows.Forms.CheckBox();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ncXYGutter)).BeginInit();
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
			this.groupBox1.Controls.Add(this.chkCmbLockFlag);
			this.groupBox1.Controls.Add(this.chkConfidentialFlag);
			this.groupBox1.Controls.Add(this.chkAutoCenter);
			this.groupBox1.Controls.Add(this.chkAllowOverlapDownload);
			this.groupBox1.Controls.Add(this.lblXYGutter);
			this.groupBox1.Controls.Add(this.ncXYGutter);
			this.groupBox1.Controls.Add(this.SacPartCombo);
			this.groupBox1.Controls.Add(this.SacTowerLabel);
			this.groupBox1.Controls.Add(this.chkAutoPrint);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			// 
			// chkConfidentialFlag
			// 
			resources.ApplyResources(this.chkConfidentialFlag, "chkConfidentialFlag");
			this.chkConfidentialFlag.Name = "chkConfidentialFlag";
			this.toolTip1.SetToolTip(this.chkConfidentialFlag, resources.GetString("chkConfidentialFlag.ToolTip"));
			this.chkConfidentialFlag.UseVisualStyleBackColor = true;
			// 
			// chkAutoCenter
			// 
			resources.ApplyResources(this.chkAutoCenter, "chkAutoCenter");
			this.chkAutoCenter.Checked = true;
			this.chkAutoCenter.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkAutoCenter.Name = "chkAutoCenter";
			this.toolTip1.SetToolTip(this.chkAutoCenter, resources.GetString("chkAutoCenter.ToolTip"));
			// 
			// chkAllowOverlapDownload
			// 
			resources.ApplyResources(this.chkAllowOverlapDownload, "chkAllowOverlapDownload");
			this.chkAllowOverlapDownload.Name = "chkAllowOverlapDownload";
			this.toolTip1.SetToolTip(this.chkAllowOverlapDownload, resources.GetString("chkAllowOverlapDownload.ToolTip"));
			this.chkAllowOverlapDownload.UseVisualStyleBackColor = true;
			// 
			// lblXYGutter
			// 
			resources.ApplyResources(this.lblXYGutter, "lblXYGutter");
			this.lblXYGutter.Name = "lblXYGutter";
			this.toolTip1.SetToolTip(this.lblXYGutter, resources.GetString("lblXYGutter.ToolTip"));
			// 
			// ncXYGutter
			// 
			this.ncXYGutter.DecimalPlaces = 2;
			resources.ApplyResources(this.ncXYGutter, "ncXYGutter");
			this.ncXYGutter.Increment = new decimal(new int[] {
            25,
            0,
            0,
            131072});
			this.ncXYGutter.Maximum = new decimal(new int[] {
            2,
            0,
            0,
            0});
			this.ncXYGutter.Name = "ncXYGutter";
			this.ncXYGutter.Value = new decimal(new int[] {
            25,
            0,
            0,
            131072});
			// 
			// SacPartCombo
			// 
			this.SacPartCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.SacPartCombo, "SacPartCombo");
			this.SacPartCombo.Items.AddRange(new object[] {
            resources.GetString("SacPartCombo.Items"),
            resources.GetString("SacPartCombo.Items1"),
            resources.GetString("SacPartCombo.Items2")});
			this.SacPartCombo.Name = "SacPartCombo";
			// 
			// SacTowerLabel
			// 
			resources.ApplyResources(this.SacTowerLabel, "SacTowerLabel");
			this.SacTowerLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.SacTowerLabel.Name = "SacTowerLabel";
			// 
			// chkAutoPrint
			// 
			resources.ApplyResources(this.chkAutoPrint, "chkAutoPrint");
			this.chkAutoPrint.Name = "chkAutoPrint";
			this.toolTip1.SetToolTip(this.chkAutoPrint, resources.GetString("chkAutoPrint.ToolTip"));
			// 
			// chkCmbLockFlag
			// 
			resources.ApplyResources(this.chkCmbLockFlag, "chkCmbLockFlag");
			this.chkCmbLockFlag.Name = "chkCmbLockFlag";
			this.toolTip1.SetToolTip(this.chkCmbLockFlag, resources.GetString("chkCmbLockFlag.ToolTip"));
			this.chkCmbLockFlag.UseVisualStyleBackColor = true;
			// 
			// PackOptions
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.groupBox1);
			this.Name = "PackOptions";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.PackOptions_Load);
			this.Controls.SetChildIndex(this.groupBox1, 0);
			this.Controls.SetChildIndex(this.bcCancel, 0);
			this.Controls.SetChildIndex(this.bcOK, 0);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.ncXYGutter)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion


		private void bcOK_Click(object sender, System.EventArgs e)
		{
			 StringBuilder strMessage = new StringBuilder(100);
			// With a purge part, combo position 0 becomes logical 1 (sac part) and position 1
			// becomes logical 2 (full height).
			int index = SacPartCombo.SelectedIndex;

			if(_PurgeFlag)
			{
				index++;
			}

			// A change from the selection made at load clears ForceNewTowerDefaults; keeping the
			// same choice leaves the caller's value.
			if(_PrevSacPartIndex != SacPartCombo.SelectedIndex)
			{
				_ForceNewTowerDefaults = false;
			}
				
			decimal xygutter = ncXYGutter.Value;
			// The spin box shows display units; the stored gutter is converted back to inches.
			_XYGutter = _displayUnits.DisplayLengthToInches((double)xygutter);

			_AutoPrint = chkAutoPrint.Checked;
			_AutoCenter = chkAutoCenter.Checked;

			// Example: with purge required and position 1 chosen, index is 2, so both flags become
			// true; without purge, position 0 gives index 0 and both become false.
			_UseSacPart	  = ((_PurgeFlag == true) || (index == 1) || (index == 2)) ? true : false;
			_FullHeightSacPart = (index == 2) ? true : false;

			// A CMB-imposed flag leaves the box disabled, so ConfidentialByPack keeps whatever the
			// caller passed in.
			if(!_IsConfidentialByCMB)
			{
				_IsConfidentialByPack = this.chkConfidentialFlag.Checked;
			}

			_IsLockedPack = this.chkCmbLockFlag.Checked;
		}


		private void PackOptions_Load(object sender, System.EventArgs e)
		{
			double maximumValue = 50.0, incrementValue = 5.0;
			int purgepartoffset = (_PurgeFlag == true) ? -1 : 0;
			double dNumber;
			decimal number;		

			// For millimetres the range and step are widened to 50 and 5 before the value is set,
			// so the clamp below uses the new Maximum.
			if(string.Equals(_displayUnits.Units , "mm"))
			{
				this.ncXYGutter.Maximum = (decimal) maximumValue;
				this.ncXYGutter.Increment = (decimal) incrementValue;
			}

			// Converts the stored inches to display units; only the upper bound is clamped here.
			dNumber = _displayUnits.LengthToDisplayUnits(_XYGutter);
			if(dNumber > (double)this.ncXYGutter.Maximum)
			{
				dNumber = (double)this.ncXYGutter.Maximum;
			}
			number = (decimal) dNumber;
			ncXYGutter.Value = number;

			chkAutoPrint.Checked = _AutoPrint;
			chkAutoCenter.Checked = _AutoCenter;

			// This is the inverse of bcOK_Click's mapping, and full height takes precedence over a
			// plain sac part. With a purge part each position is one lower, so full height selects
			// position 1.
			if(_FullHeightSacPart)
			{
				SacPartCombo.SelectedIndex = 2 + purgepartoffset;
			}
			else if(_UseSacPart)
			{
				SacPartCombo.SelectedIndex = 1 + purgepartoffset;
			}
			else
			{
				// Position 0 means no sac part without purge, but the plain sac part when a purge
				// part is required.
				SacPartCombo.SelectedIndex = 0;
			}

			// Recorded after the combo is set so bcOK_Click can detect a user change.
			_PrevSacPartIndex = SacPartCombo.SelectedIndex;

			if(_IsConfidentialByPack || _IsConfidentialByCMB)
			{
				chkConfidentialFlag.Checked = true;
				
				if(_IsConfidentialByCMB)
				{
					// When the confidential flag is set by the end used in the CMB file, the user cannot change it !

					chkConfidentialFlag.Enabled = false;
				}
			}

			if(!_supportsLockedCMB)
			{
				this.chkCmbLockFlag.Checked = false;
				this.chkCmbLockFlag.Enabled = false;
			}
			else
			{
				// The lock box is checked only when LockedPack is set; LockedCMB on its own
				// changes nothing here.
				if(_IsLockedPack)	// This part of code will be reached only if we want to support locked CMB feature
				{
					chkCmbLockFlag.Checked = true;
					// A CMB-level lock also freezes the confidential box and the tower controls,
					// so bcOK_Click reads back exactly the values loaded here.
					if(_IsLockedCMB)
					{
						// When the locked CMB flag is set by the end used in the CMB file, the user cannot change it !
						
						chkCmbLockFlag.Enabled = false;
						chkConfidentialFlag.Enabled = false;
						SacTowerLabel.Enabled = false;
						SacPartCombo.Enabled = false;
					}
				}
			}
		}
	}
}
