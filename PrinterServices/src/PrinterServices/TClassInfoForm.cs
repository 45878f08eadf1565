/*
 * Shows a printer's details in a dialog: text labels, four list views (temperatures, odometers,
 * material, tips), and one picture area that holds a printer-type image, an error image or a
 * camera snapshot with a separate zoom window. Every public setter and public method can be called
 * from any thread. When InvokeRequired is true, it calls Invoke with a delegate field that the
 * constructor bound back to that same member, so the second pass runs its UI branch on the form's
 * thread. The odometer list switches between volume rows and time rows, and _bUsingVolumeOdo
 * records which mode it is in. The picture methods dispose the current image before replacing it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using commonnet;

namespace PrinterServices {
	/// <summary>
	/// bcOK and bcCancel are used here but not declared, so they come from DialogFormBase.
	/// </summary>
	public class TClassInfoForm : DialogFormBase {
		private DisplayUnits _displayUnits;
		/// <summary>
		/// True while lvOdometers holds volume rows. It starts true because the constructor puts
		/// the volume header on the column.
		/// </summary>
		private bool _bUsingVolumeOdo;
		/// <summary>
		/// Volume header with the unit suffix, kept so it can be restored after the list has been
		/// in time mode.
		/// </summary>
		private string _sVolumeOdoHeader;
		private string _sTimeOdoHeader;

		/// <summary>
		/// Zoom window for camera images. It is created once in the constructor and disposed in
		/// Dispose.
		/// </summary>
		private CameraImageForm _formCameraImage;

		ClippedPanel groupBox1;
		Label lblModelerName;
		Label lblModelerNameTxt;
		Label lblModelerType;
		Label lblModelerTypeTxt;
		Label lblSerialNumber;
		Label lblSerialNumberTxt;
		Label lblSWVersion;
		Label lblSWVersionTxt;
		Label lblPrinterStatusTxt;
		Label lblPrinterStatus;
		ListView lvTemps;
		ColumnHeader lvcRowHeader;
		ColumnHeader lvcCurrentTemp;
		ColumnHeader lvcSetTemp;
		ListView lvOdometers;
		ColumnHeader lvcOdoHeader;
		ColumnHeader lvcOdoVolume;
		ListView lvMaterial;
		ColumnHeader lvcMatlHeader;
		ColumnHeader lvcMatlAmount;
		ListView lvTips;
		ColumnHeader lvcTipName;
		ColumnHeader lvcTipSize;
		Label lblModelMaterialTxt;
		Label lblModelMaterial;
		ToolTip toolTip1;
		private PictureBox picCameraImage;
		private ResourceManager _rmApp;

		/// <summary>
		/// Maps a lower-case printer type to an index in imlPrinterPics, filled by
		/// initPrinterTypes.
		/// </summary>
		private Dictionary<string, int> _dicPrinterType2ImageIx;
		private IContainer components;
		private ImageList imlPrinterPics;
		private ImageList imlErrors;
		private Label lblErrorMsg;
		private Button bcZoom;

		/// <summary>
		/// If any step throws, the finally block disposes the partly built form before the
		/// exception leaves the constructor.
		/// </summary>
		public TClassInfoForm( DisplayUnits dspUnits ) {
			bool bOK = false;
			try {
				InitializeComponent();

				_rmApp = RaldezaUtil.GetApplicationResources();

				bcCancel.Visible = false;

				// Right-aligns OK with groupBox1. For example, with the panel at X=12 and 600 wide
				// and OK 75 wide, nMargin is 12-75=-63 and OK moves to X=537, so its right edge
				// lands at 612, the panel's right edge.
				Size clientSize = groupBox1.Size;
				Point pt = groupBox1.Location;
				Point ptOK = bcOK.Location;
				Size OKSize = bcOK.Size;
				int nMargin = pt.X - OKSize.Width;

				ptOK.X = clientSize.Width + nMargin;
				bcOK.Location = ptOK;

				_displayUnits = dspUnits;
				_bUsingVolumeOdo = true;

				_formCameraImage = new CameraImageForm();
				// The handler sizes the zoom window when it appears and re-enables bcZoom when it
				// hides.
				_formCameraImage.VisibleChanged += OnZoomedFormVisibleChanged;

				// Appends a degree sign and C to the designer's header text for both temperature
				// columns.
				lvcCurrentTemp.Text = string.Format( "{0} ({1}C)", lvcCurrentTemp.Text.ToString( ), Char.ToString( '°' ) );
				lvcSetTemp.Text = string.Format( "{0} ({1}C)", lvcSetTemp.Text.ToString( ), Char.ToString( '°' ) );

				string sUnits = _displayUnits.CubicVolumeUnits;
				lvcMatlAmount.Text = string.Format( "{0} ({1})", lvcMatlAmount.Text.ToString( ), sUnits );
				// Volume values are converted by _displayUnits before display, so the headers
				// carry its cubic unit name.
				_sVolumeOdoHeader = string.Format( "{0} ({1})", lvcOdoVolume.Text.ToString( ), sUnits );

				_sTimeOdoHeader = _rmApp.GetString( "TClassInfoForm.lvcOdoTime.Text" );

				lvcOdoVolume.Text = _sVolumeOdoHeader;

				initPrinterTypes( );

				// Each delegate points back at the member that invokes it. Cross-thread calls need
				// these bound, so they are set before the form is handed out.
				_setWindowTextDelegate = SetTitle;
				_setModelerNameDelegate = val => ModelerName = val;
				_setStatusDelegate = val => ModelerStatus = val;
				_setModelerTypeDelegate = val => ModelerType = val;
				_setSerialNumDelegate = val => SerialNumber = val;
				_setSWVersionDelegate = val => SWVersion = val;
				_setModelMaterialDelegate = val => ModelMaterial = val;
				_clearTempDelegate = ClearTempInfo;
				_setTempDelegate = AddTempInfo;
				_clearOdoDelegate = ClearOdometerInfo;
				_setVolumeOdoDelegate = AddVolumeOdoInfo;
				_setTimeOdoDelegate = AddTimeOdoInfo;
				_clearTipDelegate = ClearTipInfo;
				_setTipDelegate = AddTipInfo;
				_clearMaterialDelegate = ClearMaterialInfo;
				_setMaterialDelegate = AddMaterialInfo;
				_showCameraImageDelegate = ShowCameraImage;
				_showPrinterPictureByTypeDelegate = ShowPrinterPictureByType;
				_showPrinterPicErrorMsgDelegate = ShowPrinterPicErrorMsg;
				_showLabelErrorMsgDelegate = ShowLabelErrorMsg;
				_clearAllDelegate = ClearAll;
				bOK = true;
			} finally {
				if ( !bOK ) {
					base.Dispose( true );
				}
			}
		}

		#region Delegates
		private delegate void SetWindowTextDelegate( string text );
		private delegate void SetModelerNameDelegate( string name );
		private delegate void SetStatusDelegate( string status );
		private delegate void SetModelerTypeDelegate( string val );
		private delegate void SetSerialNumDelegate( string val );
		private delegate void SetSWVersionDelegate( string val );
		private delegate void SetModelMaterialDelegate( string val );
		private delegate void ClearTempDelegate( );
		private delegate void SetTempDelegate( string label, string curTemp, string setTemp );
		private delegate void ClearOdoDelegate( );
		private delegate void SetVolumeOdoDelegate( string label, double vol );
		private delegate void SetTimeOdoDelegate( string label, TimeSpan time);
		private delegate void ClearTipDelegate( );
		private delegate void SetTipDelegate( string label, string tip );
		private delegate void ClearMaterialDelegate( );
		private delegate void SetMaterialDelegate( string label, double vol );
		private delegate void ShowCameraImageDelegate( string sImageFileName );
		private delegate void ShowPrinterPictureByTypeDelegate( string sPrinterType );
		private delegate void ShowPrinterPicErrorMsgDelegate(ePictureErrorMessages ePicMsg);
		private delegate void ShowLabelErrorMsgDelegate( );
		private delegate void ClearAllDelegate( );

		private SetWindowTextDelegate _setWindowTextDelegate;
		private SetModelerNameDelegate _setModelerNameDelegate;
		private SetStatusDelegate _setStatusDelegate;
		private SetModelerTypeDelegate _setModelerTypeDelegate;
		private SetSerialNumDelegate _setSerialNumDelegate;
		private SetSWVersionDelegate _setSWVersionDelegate;
		private SetModelMaterialDelegate _setModelMaterialDelegate;
		private ClearTempDelegate _clearTempDelegate;
		private SetTempDelegate _setTempDelegate;
		private ClearOdoDelegate _clearOdoDelegate;
		private SetVolumeOdoDelegate _setVolumeOdoDelegate;
		private SetTimeOdoDelegate _setTimeOdoDelegate;
		private ClearTipDelegate _clearTipDelegate;
		private SetTipDelegate _setTipDelegate;
		private ClearMaterialDelegate _clearMaterialDelegate;
		private SetMaterialDelegate _setMaterialDelegate;
		private ShowCameraImageDelegate _showCameraImageDelegate;
		private ShowPrinterPictureByTypeDelegate _showPrinterPictureByTypeDelegate;
		private ShowPrinterPicErrorMsgDelegate _showPrinterPicErrorMsgDelegate;
		private ShowLabelErrorMsgDelegate _showLabelErrorMsgDelegate;
		private ClearAllDelegate _clearAllDelegate;

		#endregion

		/// <summary>
		/// Same marshalling pattern as every public member below: off the UI thread it re-invokes
		/// itself synchronously through its delegate, otherwise it writes the control.
		/// </summary>
		public void SetTitle( string text ) {
			if ( this.InvokeRequired ) {
				this.Invoke( _setWindowTextDelegate, new object[] { text } );
			} else {
				Text = text;
			}
		}

		public string ModelerName {
			set {
				if ( this.InvokeRequired ) {
					this.Invoke( _setModelerNameDelegate, new object[] { value } );
				} else {
					lblModelerNameTxt.Text = value;
				}
			}

			// The getter reads the label directly without marshalling.
			get {
				return lblModelerNameTxt.Text;
			}
		}

		public string ModelerType {
			set {
				if ( this.InvokeRequired ) {
					this.Invoke( _setModelerTypeDelegate, new object[] { value } );
				} else {
					lblModelerTypeTxt.Text = value;
					// Update repaints the label at once instead of waiting for the next paint
					// cycle.
					lblModelerTypeTxt.Update();
				}
			}
		}

		public string ModelerStatus {
			set {
				if ( this.InvokeRequired ) {
					this.Invoke( _setStatusDelegate, new object[] { value } );
				} else {
					lblPrinterStatusTxt.Text = value;
					// The status label uses AutoEllipsis, so the tooltip carries the full text
					// when it is cut off.
					toolTip1.SetToolTip( lblPrinterStatusTxt, value );
				}
			}
		}

		public string SerialNumber {
			set {
				if ( this.InvokeRequired ) {
					this.Invoke( _setSerialNumDelegate, new object[] { value } );
				} else {
					lblSerialNumberTxt.Text = value;
				}
			}
		}

		public string SWVersion {
			set {
				if ( this.InvokeRequired ) {
					this.Invoke( _setSWVersionDelegate, new object[] { value } );
				} else {
					lblSWVersionTxt.Text = value;
				}
			}
		}

		public string ModelMaterial {
			set {
				if ( this.InvokeRequired ) {
					this.Invoke( _setModelMaterialDelegate, new object[] { value } );
				} else {
					lblModelMaterialTxt.Text = value;
					lblModelMaterialTxt.Update();
				}
			}
		}

		public void ClearTempInfo( ) {
			if ( this.InvokeRequired ) {
				this.Invoke( _clearTempDelegate );
			} else {
				lvTemps.Items.Clear( );
			}
		}

		/// <summary>
		/// Adds one row whose columns follow lvTemps: label, current value, set value. The values
		/// arrive already formatted.
		/// </summary>
		public void AddTempInfo( string label, string curTemp, string setTemp ) {
			if ( this.InvokeRequired ) {
				this.Invoke( _setTempDelegate, new object[] { label, curTemp, setTemp } );
			} else {
				ListViewItem lvi = new ListViewItem( label );
				lvi.SubItems.Add( curTemp );
				lvi.SubItems.Add( setTemp );
				lvTemps.Items.Add( lvi );
			}
		}

		public void ClearOdometerInfo( ) {
			if ( this.InvokeRequired ) {
				this.Invoke( _clearOdoDelegate );
			} else {
				lvOdometers.Items.Clear( );
			}
		}

		/// <summary>
		/// Adds a volume row. If the list is in time mode, it first drops the time rows and
		/// restores the volume header, because both modes share the same column.
		/// </summary>
		public void AddVolumeOdoInfo( string label, double vol ) {
			if ( this.InvokeRequired ) {
				this.Invoke( _setVolumeOdoDelegate, new object[] { label, vol } );
			} else {
				if ( !_bUsingVolumeOdo ) {
					// Called directly because this branch already runs on the UI thread.
					ClearOdometerInfo( );
					lvcOdoVolume.Text = _sVolumeOdoHeader;
				}

				_bUsingVolumeOdo = true;

				ListViewItem lvi = new ListViewItem( label );
				// Converts to display units, then shows two decimals. For example, a converted
				// 3.14159 is shown as 3.14.
				vol = _displayUnits.VolumeToDisplayUnits( vol);

				lvi.SubItems.Add( string.Format( "{0:F2}", vol ) );

				lvOdometers.Items.Add( lvi );
			}
		}

		/// <summary>
		/// Adds a time row, switching the list out of volume mode first the same way
		/// AddVolumeOdoInfo does in reverse.
		/// </summary>
		public void AddTimeOdoInfo( string label, TimeSpan time ) {
			if ( this.InvokeRequired ) {
				this.Invoke( _setTimeOdoDelegate, new object[] { label, time } );
			} else {
				string sTimeSeparator = CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;
				if ( _bUsingVolumeOdo ) {
					ClearOdometerInfo( );
					lvcOdoVolume.Text = _sTimeOdoHeader;
				}

				_bUsingVolumeOdo = false;

				ListViewItem lvi = new ListViewItem( label );
				// Whole days are folded into hours and seconds are dropped. For example, 2 days 5
				// h 7 min with a ":" separator gives 48+5=53, shown as "53:07".
				int nHoursFromDays = time.Days * 24;
				lvi.SubItems.Add( string.Format( "{0:F0}{1}{2:D2}", time.Hours + nHoursFromDays, sTimeSeparator, time.Minutes ) );

				lvOdometers.Items.Add( lvi );
			}
		}

		public void ClearTipInfo( ) {
			if ( this.InvokeRequired ) {
				this.Invoke( _clearTipDelegate );
			} else {
				lvTips.Items.Clear( );
			}
		}

		public void AddTipInfo( string label, string tip ) {
			if ( this.InvokeRequired ) {
				this.Invoke( _setTipDelegate, new object[] { label, tip } );
			} else {
				ListViewItem lvi = new ListViewItem( label );
				lvi.SubItems.Add( tip );
				lvTips.Items.Add( lvi );
			}
		}

		public void ClearMaterialInfo( ) {
			if ( this.InvokeRequired ) {
				this.Invoke( _clearMaterialDelegate );
			} else {
				lvMaterial.Items.Clear( );
			}
		}

		/// <summary>
		/// Same conversion and two-decimal format as volume odometers.
		/// </summary>
		public void AddMaterialInfo( string label, double vol ) {
			if ( this.InvokeRequired ) {
				this.Invoke( _setMaterialDelegate, new object[] { label, vol } );
			} else {
				ListViewItem lvi = new ListViewItem( label );
				vol = _displayUnits.VolumeToDisplayUnits( vol );

				lvi.SubItems.Add( string.Format( "{0:F2}", vol ) );

				lvMaterial.Items.Add( lvi );
			}
		}

		/// <summary>
		/// Looks up the type case-insensitively by lower-casing it, since every key in
		/// _dicPrinterType2ImageIx is lower-case. An unknown type hides the picture and shows
		/// lblErrorMsg instead.
		/// </summary>
		public void ShowPrinterPictureByType( string sPrinterType ) {
			if ( this.InvokeRequired ) {
				this.Invoke( _showPrinterPictureByTypeDelegate, new object[] { sPrinterType } );
			} else {
				IDisposable bitmap = picCameraImage.Image;
				if ( bitmap != null ) {
					bitmap.Dispose( );
				}

				// Printer pictures are not zoomable, so the zoom button is hidden whichever branch
				// runs.
				bcZoom.Visible = false;
				string sPrinterTypeLower = sPrinterType.ToLower( );
				if ( _dicPrinterType2ImageIx.ContainsKey( sPrinterTypeLower ) ) {
					int imageIx = _dicPrinterType2ImageIx[ sPrinterTypeLower ];

					picCameraImage.SizeMode = PictureBoxSizeMode.Zoom;
					picCameraImage.Image = imlPrinterPics.Images[ imageIx ];
					picCameraImage.Visible = true;
					lblErrorMsg.Visible = false;

				} else {
					picCameraImage.Visible = false;
					lblErrorMsg.Visible = true;
				}
			}
		}

		public void ShowPrinterPicErrorMsg( ePictureErrorMessages ePicMsg ) {
			if ( this.InvokeRequired ) {
				// The enum value is boxed again as ePictureErrorMessages, which is the argument
				// type the delegate expects.
				this.Invoke( _showPrinterPicErrorMsgDelegate, new object[] { Enum.ToObject(typeof(ePictureErrorMessages), (int)ePicMsg) } );
			} else {
				IDisposable bitmap = picCameraImage.Image;
				if ( bitmap != null ) {
					bitmap.Dispose( );
				}

				// The enum value is used directly as an index into imlErrors. A value outside the
				// list falls back to the text label.
				if ( (int)ePicMsg >= 0 && (int)ePicMsg < imlErrors.Images.Count ) {
					// CenterImage shows the error picture at its own size rather than scaling it.
					picCameraImage.SizeMode = PictureBoxSizeMode.CenterImage;
					picCameraImage.Image = imlErrors.Images[ (int)ePicMsg ];
					picCameraImage.Visible = true;
					lblErrorMsg.Visible = false;
				} else {
					picCameraImage.Visible = false;
					lblErrorMsg.Visible = true;
				}
			}
		}

		/// <summary>
		/// Hides every picture output, including the zoom window, leaving only the text error
		/// label.
		/// </summary>
		public void ShowLabelErrorMsg( ) {
			if ( this.InvokeRequired ) {
				this.Invoke( _showLabelErrorMsgDelegate );
			} else {
				IDisposable bitmap = picCameraImage.Image;
				if ( bitmap != null ) {
					bitmap.Dispose( );
				}
				picCameraImage.Visible = false;
				bcZoom.Visible = false;
				_formCameraImage.Visible = false;
				lblErrorMsg.Visible = true;
			}
		}

		/// <summary>
		/// The small picture is loaded from a copy named tmp.jpg in the source file's folder. A
		/// Bitmap built from a file keeps that file open while it lives, so this leaves the
		/// original free and gives the zoom window its own path.
		/// </summary>
		public void ShowCameraImage( string sImageFileName ) {
			if ( this.InvokeRequired ) {
				this.Invoke( _showCameraImageDelegate, new object[] { sImageFileName } );
			} else {
				// The old image is disposed first so its hold on tmp.jpg is released before the
				// delete below.
				IDisposable bitmap = picCameraImage.Image;
				if ( bitmap != null ) {
					bitmap.Dispose( );
				}

				FileInfo origFileObj = new FileInfo( sImageFileName );

				StringBuilder sbTempFileName = new StringBuilder( );
				sbTempFileName.AppendFormat( @"{0}\tmp.jpg", origFileObj.DirectoryName );

				string sTempFileName = sbTempFileName.ToString( );
				// remove the leftover image that was being stored for the Small Picture
				try {
					// File.Delete does not fail when the file is absent. Any other failure is only
					// logged, and CopyTo then tries to overwrite anyway.
					File.Delete( sTempFileName );
				} catch ( Exception excp ) {
					Debug.WriteLine( string.Format( "** Excep in ShowCameraImage() --- deleting file <{0}> failed. [{1}] ", sTempFileName, excp.ToString( ) ) );
				}

				try {
					origFileObj.CopyTo( sTempFileName, true );

					picCameraImage.SizeMode = PictureBoxSizeMode.Zoom;
					picCameraImage.Image = new Bitmap( sTempFileName, false );
					picCameraImage.Visible = true;
					bcZoom.Visible = true;
					// The zoom window gets the original file, not the temporary copy.
					_formCameraImage.ShowZoomedImage( sImageFileName );
					lblErrorMsg.Visible = false;

				} catch ( Exception excp ) {
					Debug.WriteLine( string.Format( "** Excep in ShowCameraImage() --- ShowCameraImage() failed. [{0}] ", excp.ToString( ) ) );
					picCameraImage.Visible = false;
					lblErrorMsg.Visible = true;
					bcZoom.Visible = false;
					_formCameraImage.Visible = false;
				}

			}
		}

		/// <summary>
		/// Empties all lists, labels and the title and hides the zoom window. It does not touch the
		/// picture area or the odometer mode, so the odometer header stays as it was.
		/// </summary>
		public void ClearAll( ) {
			if ( this.InvokeRequired ) {
				this.Invoke( _clearAllDelegate );
			} else {
				ClearMaterialInfo( );
				ClearTempInfo( );
				ClearOdometerInfo( );
				ClearTipInfo( );
				lblModelerNameTxt.Text = "";
				lblModelerTypeTxt.Text = "";
				lblSerialNumberTxt.Text = "";
				lblSWVersionTxt.Text = "";
				lblModelMaterialTxt.Text = "";
				lblPrinterStatusTxt.Text = "";
				this.Text = "";

				_formCameraImage.Visible = false;
			}
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose( [System.Runtime.InteropServices.MarshalAs( System.Runtime.InteropServices.UnmanagedType.U1 )]bool disposing ) {
			// components owns the tooltip and both image lists, so disposing it releases them. The
			// current picture and the zoom window are disposed separately, and base.Dispose runs
			// even if one of them throws.
			if ( disposing ) {
				try {
					if ( components != null ) {
						components.Dispose( );
					}

					IDisposable bitmap = picCameraImage.Image;
					if ( bitmap != null ) {
						bitmap.Dispose( );
					}

					IDisposable frm = _formCameraImage;
					if ( frm != null ) {
						frm.Dispose( );
					}
				} finally {
					base.Dispose( disposing );
				}
			} else {
				base.Dispose( false );
			}
		}

		/// <summary>
		/// Every list's column widths come from lvTemps' width. With a width of 305, nHalf2 is 300:
		/// the three temperature columns get 100, 100 and 100, and each two-column list gets 150
		/// and 150. Any remainder goes to the last column, so with 306 they get 100, 100, 101 and
		/// 150, 151.
		/// </summary>
		private void TClassInfoForm_Load( object sender, EventArgs e ) {
			int nSixthOfWidth;
			int nHalfWidth;
			int nHalf2;
			int nSixth2;

			nHalf2 = lvTemps.Width - 5;				// account for border but issue only minor visible effect
			nSixth2 = nHalf2 / 3;
			nHalfWidth = nHalf2 / 2;

			lvcRowHeader.Width = nSixth2;
			lvcCurrentTemp.Width = nSixth2;
			lvcSetTemp.Width = nHalf2 - nSixth2 * 2;
			lvcOdoHeader.Width = nHalfWidth;
			nSixthOfWidth = nHalf2 - nHalfWidth;
			lvcOdoVolume.Width = nSixthOfWidth;
			lvcMatlHeader.Width = nHalfWidth;
			lvcMatlAmount.Width = nSixthOfWidth;
			lvcTipName.Width = nHalfWidth;
			lvcTipSize.Width = nSixthOfWidth;

			// We want no focus on Controls in this window
			bcOK.Focus();
		}

		private void bcOK_Click( object sender, EventArgs e ) {
			this.Close( );
		}

		/// <summary>
		/// The button stays disabled until the zoom window hides again, which
		/// OnZoomedFormVisibleChanged detects.
		/// </summary>
		private void bcZoom_Click( object sender, EventArgs e ) {
			_formCameraImage.Show( );
			bcZoom.Enabled = false;
			_formCameraImage.ShowZoomedImage( _formCameraImage.GetImageFile( ) );
		}

		/// <summary>
		/// When the window appears, its client area takes the image size capped at 90% of the
		/// screen's working area in each direction. For example, a 4000x3000 image on a 1920x1040
		/// working area gives 1728x936, which does not keep the image's aspect ratio.
		/// </summary>
		private void OnZoomedFormVisibleChanged( object sender, EventArgs e ) {
			if ( !_formCameraImage.Visible ) {
				bcZoom.Enabled = true;
			} else {
				Rectangle workingArea = Screen.FromControl( _formCameraImage ).WorkingArea;
				// The file is opened only to read its size, then disposed at once.
				Bitmap image = new Bitmap( _formCameraImage.GetImageFile( ), false );

				int nWidth = Math.Min( image.Size.Width, (int)(workingArea.Width * 0.9) );
				int nHeight = Math.Min( image.Size.Height, (int)(workingArea.Height * 0.9) );
				image.Dispose( );
				Size newSize = new Size( nWidth, nHeight );
				_formCameraImage.ClientSize = newSize;
				_formCameraImage.StartPosition = FormStartPosition.CenterScreen;
				_formCameraImage.Title = ModelerName;
			}
		}

		/// <summary>
		/// Each index must match the position set with SetKeyName in imlPrinterPics, so a new type
		/// needs an entry in both places. Adding a duplicate key would throw from the constructor.
		/// </summary>
		private void initPrinterTypes() {
			_dicPrinterType2ImageIx = new Dictionary<string, int>();

			_dicPrinterType2ImageIx.Add( "solo", 0 );
			_dicPrinterType2ImageIx.Add( "mercury", 1 );
			_dicPrinterType2ImageIx.Add( "lffs", 2 );
			_dicPrinterType2ImageIx.Add( "waikiki", 3 );
			_dicPrinterType2ImageIx.Add( "vt2l", 4 );
			_dicPrinterType2ImageIx.Add( "vt2s", 5 );
			_dicPrinterType2ImageIx.Add( "kahuku", 6 );
			_dicPrinterType2ImageIx.Add( "mc360l", 7 );
			_dicPrinterType2ImageIx.Add( "mc360", 8 );
			_dicPrinterType2ImageIx.Add( "kapaa", 9 );
			_dicPrinterType2ImageIx.Add( "200mc", 10 );
			_dicPrinterType2ImageIx.Add( "quantum", 11 );
			_dicPrinterType2ImageIx.Add( "titanti", 12 );
			_dicPrinterType2ImageIx.Add( "caesarc", 13 );
			_dicPrinterType2ImageIx.Add( "caesarb", 14 );
			_dicPrinterType2ImageIx.Add( "caesara", 15 );
			_dicPrinterType2ImageIx.Add( "caesarx", 16 );
			_dicPrinterType2ImageIx.Add( "fox", 17 );
			_dicPrinterType2ImageIx.Add( "spinnaker", 18 );
			_dicPrinterType2ImageIx.Add( "hana", 19 );
			_dicPrinterType2ImageIx.Add( "paia", 20 );
			_dicPrinterType2ImageIx.Add( "kaila", 21 );
			_dicPrinterType2ImageIx.Add( "molokai", 22 );
			_dicPrinterType2ImageIx.Add( "sst1230", 23 );
			_dicPrinterType2ImageIx.Add( "bst1230", 24 );
			_dicPrinterType2ImageIx.Add( "kona", 25 );
			_dicPrinterType2ImageIx.Add( "oahu", 26 );
			_dicPrinterType2ImageIx.Add( "lanai", 27 );
			_dicPrinterType2ImageIx.Add( "schooner", 28 );
			_dicPrinterType2ImageIx.Add( "dimension", 29 );
			_dicPrinterType2ImageIx.Add( "mariner", 30 );
			_dicPrinterType2ImageIx.Add( "f900", 31 );
			_dicPrinterType2ImageIx.Add( "kula", 32 );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent( ) {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TClassInfoForm));
			this.groupBox1 = new ClippedPanel();
			this.bcZoom = new System.Windows.Forms.Button();
			this.lblErrorMsg = new System.Windows.Forms.Label();
			this.picCameraImage = new System.Windows.Forms.PictureBox();
			this.lblModelMaterialTxt = new System.Windows.Forms.Label();
			this.lblModelMaterial = new System.Windows.Forms.Label();
			this.lvTips = new System.Windows.Forms.ListView();
			this.lvcTipName = new System.Windows.Forms.ColumnHeader();
			this.lvcTipSize = new System.Windows.Forms.ColumnHeader();
			this.lvTemps = new System.Windows.Forms.ListView();
			this.lvcRowHeader = new System.Windows.Forms.ColumnHeader();
			this.lvcCurrentTemp = new System.Windows.Forms.ColumnHeader();
			this.lvcSetTemp = new System.Windows.Forms.ColumnHeader();
			this.lvOdometers = new System.Windows.Forms.ListView();
			this.lvcOdoHeader = new System.Windows.Forms.ColumnHeader();
			this.lvcOdoVolume = new System.Windows.Forms.ColumnHeader();
			this.lvMaterial = new System.Windows.Forms.ListView();
			this.lvcMatlHeader = new System.Windows.Forms.ColumnHeader();
			this.lvcMatlAmount = new System.Windows.Forms.ColumnHeader();
			this.lblPrinterStatusTxt = new System.Windows.Forms.Label();
			this.lblPrinterStatus = new System.Windows.Forms.Label();
			this.lblSWVersionTxt = new System.Windows.Forms.Label();
			this.lblSWVersion = new System.Windows.Forms.Label();
			this.lblSerialNumberTxt = new System.Windows.Forms.Label();
			this.lblSerialNumber = new System.Windows.Forms.Label();
			this.lblModelerTypeTxt = new System.Windows.Forms.Label();
			this.lblModelerType = new System.Windows.Forms.Label();
			this.lblModelerNameTxt = new System.Windows.Forms.Label();
			this.lblModelerName = new System.Windows.Forms.Label();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.imlPrinterPics = new System.Windows.Forms.ImageList(this.components);
			this.imlErrors = new System.Windows.Forms.ImageList(this.components);
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.picCameraImage)).BeginInit();
			this.SuspendLayout();
			// 
			// bcCancel
			// 
			resources.ApplyResources(this.bcCancel, "bcCancel");
			this.bcCancel.Click += new System.EventHandler(this.bcOK_Click);
			// 
			// bcOK
			// 
			resources.ApplyResources(this.bcOK, "bcOK");
			this.bcOK.Click += new System.EventHandler(this.bcOK_Click);
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.groupBox1.ClipBottomLeft = false;
			this.groupBox1.ClipBottomRight = false;
			this.groupBox1.ClipTopLeft = false;
			this.groupBox1.ClipTopRight = false;
			this.groupBox1.ColoredBorder = false;
			this.groupBox1.Controls.Add(this.bcZoom);
			this.groupBox1.Controls.Add(this.lblErrorMsg);
			this.groupBox1.Controls.Add(this.picCameraImage);
			this.groupBox1.Controls.Add(this.lblModelMaterialTxt);
			this.groupBox1.Controls.Add(this.lblModelMaterial);
			this.groupBox1.Controls.Add(this.lvTips);
			this.groupBox1.Controls.Add(this.lvTemps);
			this.groupBox1.Controls.Add(this.lvOdometers);
			this.groupBox1.Controls.Add(this.lvMaterial);
			this.groupBox1.Controls.Add(this.lblPrinterStatusTxt);
			this.groupBox1.Controls.Add(this.lblPrinterStatus);
			this.groupBox1.Controls.Add(this.lblSWVersionTxt);
			this.groupBox1.Controls.Add(this.lblSWVersion);
			this.groupBox1.Controls.Add(this.lblSerialNumberTxt);
			this.groupBox1.Controls.Add(this.lblSerialNumber);
			this.groupBox1.Controls.Add(this.lblModelerTypeTxt);
			this.groupBox1.Controls.Add(this.lblModelerType);
			this.groupBox1.Controls.Add(this.lblModelerNameTxt);
			this.groupBox1.Controls.Add(this.lblModelerName);
			this.groupBox1.Name = "groupBox1";
			// 
			// bcZoom
			// 
			resources.ApplyResources(this.bcZoom, "bcZoom");
			this.bcZoom.Name = "bcZoom";
			this.bcZoom.UseVisualStyleBackColor = true;
			this.bcZoom.Click += new System.EventHandler(this.bcZoom_Click);
			// 
			// lblErrorMsg
			// 
			resources.ApplyResources(this.lblErrorMsg, "lblErrorMsg");
			this.lblErrorMsg.Name = "lblErrorMsg";
			// 
			// picCameraImage
			// 
			resources.ApplyResources(this.picCameraImage, "picCameraImage");
			this.picCameraImage.Name = "picCameraImage";
			this.picCameraImage.TabStop = false;
			// 
			// lblModelMaterialTxt
			// 
			resources.ApplyResources(this.lblModelMaterialTxt, "lblModelMaterialTxt");
			this.lblModelMaterialTxt.Name = "lblModelMaterialTxt";
			// 
			// lblModelMaterial
			// 
			resources.ApplyResources(this.lblModelMaterial, "lblModelMaterial");
			this.lblModelMaterial.Name = "lblModelMaterial";
			// 
			// lvTips
			// 
			this.lvTips.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.lvcTipName,
            this.lvcTipSize});
			resources.ApplyResources(this.lvTips, "lvTips");
			this.lvTips.FullRowSelect = true;
			this.lvTips.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lvTips.HideSelection = false;
			this.lvTips.MultiSelect = false;
			this.lvTips.Name = "lvTips";
			this.lvTips.Scrollable = false;
			this.lvTips.UseCompatibleStateImageBehavior = false;
			this.lvTips.View = System.Windows.Forms.View.Details;
			// 
			// lvcTipName
			// 
			resources.ApplyResources(this.lvcTipName, "lvcTipName");
			// 
			// lvcTipSize
			// 
			resources.ApplyResources(this.lvcTipSize, "lvcTipSize");
			// 
			// lvTemps
			// 
			this.lvTemps.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.lvcRowHeader,
            this.lvcCurrentTemp,
            this.lvcSetTemp});
			resources.ApplyResources(this.lvTemps, "lvTemps");
			this.lvTemps.FullRowSelect = true;
			this.lvTemps.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lvTemps.HideSelection = false;
			this.lvTemps.MultiSelect = false;
			this.lvTemps.Name = "lvTemps";
			this.lvTemps.Scrollable = false;
			this.lvTemps.UseCompatibleStateImageBehavior = false;
			this.lvTemps.View = System.Windows.Forms.View.Details;
			// 
			// lvcRowHeader
			// 
			resources.ApplyResources(this.lvcRowHeader, "lvcRowHeader");
			// 
			// lvcCurrentTemp
			// 
			resources.ApplyResources(this.lvcCurrentTemp, "lvcCurrentTemp");
			// 
			// lvcSetTemp
			// 
			resources.ApplyResources(this.lvcSetTemp, "lvcSetTemp");
			// 
			// lvOdometers
			// 
			this.lvOdometers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.lvcOdoHeader,
            this.lvcOdoVolume});
			resources.ApplyResources(this.lvOdometers, "lvOdometers");
			this.lvOdometers.FullRowSelect = true;
			this.lvOdometers.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lvOdometers.HideSelection = false;
			this.lvOdometers.MultiSelect = false;
			this.lvOdometers.Name = "lvOdometers";
			this.lvOdometers.Scrollable = false;
			this.lvOdometers.UseCompatibleStateImageBehavior = false;
			this.lvOdometers.View = System.Windows.Forms.View.Details;
			// 
			// lvcOdoHeader
			// 
			resources.ApplyResources(this.lvcOdoHeader, "lvcOdoHeader");
			// 
			// lvcOdoVolume
			// 
			resources.ApplyResources(this.lvcOdoVolume, "lvcOdoVolume");
			// 
			// lvMaterial
			// 
			this.lvMaterial.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.lvcMatlHeader,
            this.lvcMatlAmount});
			resources.ApplyResources(this.lvMaterial, "lvMaterial");
			this.lvMaterial.FullRowSelect = true;
			this.lvMaterial.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lvMaterial.HideSelection = false;
			this.lvMaterial.MultiSelect = false;
			this.lvMaterial.Name = "lvMaterial";
			this.lvMaterial.Scrollable = false;
			this.lvMaterial.UseCompatibleStateImageBehavior = false;
			this.lvMaterial.View = System.Windows.Forms.View.Details;
			// 
			// lvcMatlHeader
			// 
			resources.ApplyResources(this.lvcMatlHeader, "lvcMatlHeader");
			// 
			// lvcMatlAmount
			// 
			resources.ApplyResources(this.lvcMatlAmount, "lvcMatlAmount");
			// 
			// lblPrinterStatusTxt
			// 
			this.lblPrinterStatusTxt.AutoEllipsis = true;
			resources.ApplyResources(this.lblPrinterStatusTxt, "lblPrinterStatusTxt");
			this.lblPrinterStatusTxt.Name = "lblPrinterStatusTxt";
			// 
			// lblPrinterStatus
			// 
			resources.ApplyResources(this.lblPrinterStatus, "lblPrinterStatus");
			this.lblPrinterStatus.Name = "lblPrinterStatus";
			// 
			// lblSWVersionTxt
			// 
			resources.ApplyResources(this.lblSWVersionTxt, "lblSWVersionTxt");
			this.lblSWVersionTxt.Name = "lblSWVersionTxt";
			// 
			// lblSWVersion
			// 
			resources.ApplyResources(this.lblSWVersion, "lblSWVersion");
			this.lblSWVersion.Name = "lblSWVersion";
			// 
			// lblSerialNumberTxt
			// 
			resources.ApplyResources(this.lblSerialNumberTxt, "lblSerialNumberTxt");
			this.lblSerialNumberTxt.Name = "lblSerialNumberTxt";
			// 
			// lblSerialNumber
			// 
			resources.ApplyResources(this.lblSerialNumber, "lblSerialNumber");
			this.lblSerialNumber.Name = "lblSerialNumber";
			// 
			// lblModelerTypeTxt
			// 
			resources.ApplyResources(this.lblModelerTypeTxt, "lblModelerTypeTxt");
			this.lblModelerTypeTxt.Name = "lblModelerTypeTxt";
			// 
			// lblModelerType
			// 
			resources.ApplyResources(this.lblModelerType, "lblModelerType");
			this.lblModelerType.Name = "lblModelerType";
			// 
			// lblModelerNameTxt
			// 
			resources.ApplyResources(this.lblModelerNameTxt, "lblModelerNameTxt");
			this.lblModelerNameTxt.Name = "lblModelerNameTxt";
			// 
			// lblModelerName
			// 
			resources.ApplyResources(this.lblModelerName, "lblModelerName");
			this.lblModelerName.Name = "lblModelerName";
			// 
			// imlPrinterPics
			// 
			this.imlPrinterPics.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imlPrinterPics.ImageStream")));
			PrinterPictures.Fill(this.imlPrinterPics, 33, false);
			this.imlPrinterPics.TransparentColor = System.Drawing.Color.Transparent;
			this.imlPrinterPics.Images.SetKeyName(0, "solo.png");
			this.imlPrinterPics.Images.SetKeyName(1, "mercury.png");
			this.imlPrinterPics.Images.SetKeyName(2, "lffs.png");
			this.imlPrinterPics.Images.SetKeyName(3, "waikiki.png");
			this.imlPrinterPics.Images.SetKeyName(4, "vt2l.png");
			this.imlPrinterPics.Images.SetKeyName(5, "vt2s.png");
			this.imlPrinterPics.Images.SetKeyName(6, "kahuku.png");
			this.imlPrinterPics.Images.SetKeyName(7, "mc360l.png");
			this.imlPrinterPics.Images.SetKeyName(8, "mc360.png");
			this.imlPrinterPics.Images.SetKeyName(9, "kapaa.png");
			this.imlPrinterPics.Images.SetKeyName(10, "200mc.png");
			this.imlPrinterPics.Images.SetKeyName(11, "quantum.png");
			this.imlPrinterPics.Images.SetKeyName(12, "titanti.png");
			this.imlPrinterPics.Images.SetKeyName(13, "caesarc.png");
			this.imlPrinterPics.Images.SetKeyName(14, "caesarb.png");
			this.imlPrinterPics.Images.SetKeyName(15, "caesara.png");
			this.imlPrinterPics.Images.SetKeyName(16, "caesarx.png");
			this.imlPrinterPics.Images.SetKeyName(17, "fox.png");
			this.imlPrinterPics.Images.SetKeyName(18, "spinnaker.png");
			this.imlPrinterPics.Images.SetKeyName(19, "hana.png");
			this.imlPrinterPics.Images.SetKeyName(20, "paia.png");
			this.imlPrinterPics.Images.SetKeyName(21, "kaila.png");
			this.imlPrinterPics.Images.SetKeyName(22, "molokai.png");
			this.imlPrinterPics.Images.SetKeyName(23, "sst1230.png");
			this.imlPrinterPics.Images.SetKeyName(24, "bst1230.png");
			this.imlPrinterPics.Images.SetKeyName(25, "kona.png");
			this.imlPrinterPics.Images.SetKeyName(26, "oahu.png");
			this.imlPrinterPics.Images.SetKeyName(27, "lanai.png");
			this.imlPrinterPics.Images.SetKeyName(28, "schooner.png");
			this.imlPrinterPics.Images.SetKeyName(29, "dimension.png");
			this.imlPrinterPics.Images.SetKeyName(30, "mariner.png");
			this.imlPrinterPics.Images.SetKeyName(31, "f900.png");
			this.imlPrinterPics.Images.SetKeyName(32, "kula.png");
			// 
			// imlErrors
			// 
			this.imlErrors.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imlErrors.ImageStream")));
			PrinterPictures.Fill(this.imlErrors, 1, true);
			this.imlErrors.TransparentColor = System.Drawing.Color.Transparent;
			this.imlErrors.Images.SetKeyName(0, "Dorado_not_available.png");
			// 
			// TClassInfoForm
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.groupBox1);
			this.Name = "TClassInfoForm";
			this.Load += new System.EventHandler(this.TClassInfoForm_Load);
			this.Controls.SetChildIndex(this.groupBox1, 0);
			this.Controls.SetChildIndex(this.bcCancel, 0);
			this.Controls.SetChildIndex(this.bcOK, 0);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.picCameraImage)).EndInit();
			this.ResumeLayout(false);

        }
		#endregion
	}
}
