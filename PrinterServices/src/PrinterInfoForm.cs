/*
 * Shows a desktop printer's identity and status in labels, plus three lists of temperatures,
 * material bays and odometers that a caller fills row by row. Each public setter, Add and Clear
 * method wraps its change in a delegate and passes it to pvtOnUIThread, so a status thread can
 * call them directly. The usual order is a Clear call for a list, then its Add calls. The
 * DisplayUnits given at construction may be null; it sets the volume column caption and converts
 * each bay's volume, and without it volumes are shown as given.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Windows.Forms;
using commonnet;

namespace PrinterServices
{
	/// <summary>
	/// Printer information window of the desktop printers: name, type, status, software version
	/// and serial number, then temperatures, material bays and odometers. Like TClassInfoForm,
	/// every setter and Add/Clear method may be called from any thread; the update runs on the
	/// window's thread.
	/// </summary>
	public class PrinterInfoForm : DialogFormBase
	{
		/// <summary>
		/// May be null; then volumes pass through unconverted and the volume column gets no unit
		/// suffix.
		/// </summary>
		private DisplayUnits _displayUnits;

		/// <param name="bIncludeOperationOdometers">whether the caller lists the run and build
		/// odometers; the caller adds the rows, this window shows whatever it is given</param>
		public PrinterInfoForm(DisplayUnits dspUnits, bool bIncludeOperationOdometers)
		{
			InitializeComponent();
			_displayUnits = dspUnits;
			bcCancel.Visible = false;
			// Units are appended once, here, to the captions set in InitializeComponent, e.g.
			// "Current" becomes "Current (°C)"; ClearAll leaves these captions as they are.
			this.lvcCurrentTemp.Text = string.Format("{0} (\u00b0C)", this.lvcCurrentTemp.Text);
			this.lvcSetTemp.Text = string.Format("{0} (\u00b0C)", this.lvcSetTemp.Text);
			if (_displayUnits != null)
			{
				this.lvcMatlAmount.Text = string.Format("{0} ({1})", this.lvcMatlAmount.Text, _displayUnits.CubicVolumeUnits);
			}
		}

		/// <summary>
		/// Runs the update on the window's thread, waiting for it when called from another.
		/// </summary>
		private void pvtOnUIThread(MethodInvoker update)
		{
			// Invoke is synchronous, so a background caller waits until the control has changed,
			// and the delegate's captured arguments are read on the window's thread.
			if (this.InvokeRequired)
			{
				this.Invoke(update);
			}
			else
			{
				update();
			}
		}

		public void SetTitle(string text)
		{
			pvtOnUIThread(delegate { this.Text = text; });
		}

		public string ModelerName
		{
			get { return this.lblModelerNameTxt.Text; }
			set { pvtOnUIThread(delegate { this.lblModelerNameTxt.Text = value; }); }
		}

		public string ModelerType
		{
			set { pvtOnUIThread(delegate { this.lblModelerTypeTxt.Text = value; }); }
		}

		public string ModelerStatus
		{
			set { pvtOnUIThread(delegate { this.lblPrinterStatusTxt.Text = value; }); }
		}

		public string SWVersion
		{
			set { pvtOnUIThread(delegate { this.lblSWVersionTxt.Text = value; }); }
		}

		public string SerialNumber
		{
			set { pvtOnUIThread(delegate { this.lblSerialNumberTxt.Text = value; }); }
		}

		/// <summary>
		/// Caption of the bay column: cartridge or carrier, by printer.
		/// </summary>
		public string BayHeader
		{
			set { pvtOnUIThread(delegate { this.lvcMatlHeader.Text = value; }); }
		}

		public void ClearTempInfo()
		{
			pvtOnUIThread(delegate { this.lvTemps.Items.Clear(); });
		}

		public void AddTempInfo(string label, string curTemp, string setTemp)
		{
			// The three strings fill the label, current and set columns in that order; nothing is
			// parsed or checked.
			pvtOnUIThread(delegate { this.lvTemps.Items.Add(new ListViewItem(new string[] { label, curTemp, setTemp })); });
		}

		public void ClearMaterialInfo()
		{
			pvtOnUIThread(delegate { this.lvMaterial.Items.Clear(); });
		}

		/// <summary>
		/// One bay: its material type, the serial of what is loaded and the volume left (inches³,
		/// shown in display units).
		/// </summary>
		public void AddMaterialInfo(string materialType, string serial, double vol)
		{
			pvtOnUIThread(delegate
			{
				// Conversion happens when the row is added, using the units given to the
				// constructor; e.g. 12.3456 with no units shows as "12.35", or "12,35" where the
				// culture uses a comma.
				double shown = (_displayUnits != null) ? _displayUnits.VolumeToDisplayUnits(vol) : vol;
				this.lvMaterial.Items.Add(new ListViewItem(new string[] { materialType, serial, shown.ToString("F2", CultureInfo.CurrentCulture) }));
			});
		}

		public void ClearOdometerInfo()
		{
			pvtOnUIThread(delegate { this.lvOdometers.Items.Clear(); });
		}

		/// <summary>
		/// One odometer, in hours and minutes (days folded into the hours).
		/// </summary>
		public void AddOdoInfo(string label, TimeSpan time)
		{
			pvtOnUIThread(delegate
			{
				string sep = CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;
				// Days are folded into hours so long runs don't wrap: 1 day 3 h 5 min gives
				// "27:05" with a colon separator; seconds are dropped, not rounded.
				string text = string.Format("{0}{1}{2:D2}", (time.Days * 24) + time.Hours, sep, time.Minutes);
				this.lvOdometers.Items.Add(new ListViewItem(new string[] { label, text }));
			});
		}

		public void ClearAll()
		{
			pvtOnUIThread(delegate
			{
				// Empties every list and text label in one pass on the window's thread; the bay
				// caption and the unit captions keep their values.
				this.lvTemps.Items.Clear();
				this.lvMaterial.Items.Clear();
				this.lvOdometers.Items.Clear();
				this.lblModelerNameTxt.Text = "";
				this.lblModelerTypeTxt.Text = "";
				this.lblPrinterStatusTxt.Text = "";
				this.lblSWVersionTxt.Text = "";
				this.lblSerialNumberTxt.Text = "";
				this.Text = "";
			});
		}

		private void bcOK_Click(object sender, EventArgs e)
		{
			Close();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Adds a caption label at x 10 and an empty value label at x 144 on the same row of
		/// groupBox1 and returns the value label; callers space rows 24 pixels apart.
		/// </summary>
		private Label AddField(string caption, int y)
		{
			Label lblCaption = new Label();
			lblCaption.Location = new Point(10, y);
			lblCaption.Size = new Size(130, 20);
			lblCaption.Text = caption;
			lblCaption.TextAlign = ContentAlignment.MiddleLeft;
			Label lblValue = new Label();
			lblValue.Location = new Point(144, y);
			lblValue.Size = new Size(266, 20);
			lblValue.AutoEllipsis = true;
			lblValue.TextAlign = ContentAlignment.MiddleLeft;
			this.groupBox1.Controls.Add(lblCaption);
			this.groupBox1.Controls.Add(lblValue);
			return lblValue;
		}

		/// <summary>
		/// Builds a non-sortable, single-selection details list 400 pixels wide at the given height
		/// inside groupBox1.
		/// </summary>
		private ListView AddList(int y, int height, params ColumnHeader[] columns)
		{
			ListView lv = new ListView();
			lv.Columns.AddRange(columns);
			lv.FullRowSelect = true;
			lv.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			lv.Location = new Point(10, y);
			lv.MultiSelect = false;
			lv.Size = new Size(400, height);
			lv.UseCompatibleStateImageBehavior = false;
			lv.View = View.Details;
			this.groupBox1.Controls.Add(lv);
			return lv;
		}

		private static ColumnHeader Column(string text, int width)
		{
			ColumnHeader col = new ColumnHeader();
			col.Text = text;
			col.Width = width;
			return col;
		}

		/// <summary>
		/// The unit-free captions set here are the ones the constructor extends; the three lists
		/// stack at y 136, 224 and 332 below the five fields.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox1 = new ClippedPanel();
			this.SuspendLayout();
			this.groupBox1.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.groupBox1.Location = new Point(10, 10);
			this.groupBox1.Size = new Size(420, 420);
			this.lblModelerNameTxt = AddField("Name:", 10);
			this.lblModelerTypeTxt = AddField("Type:", 34);
			this.lblPrinterStatusTxt = AddField("Status:", 58);
			this.lblSWVersionTxt = AddField("Software version:", 82);
			this.lblSerialNumberTxt = AddField("Serial number:", 106);
			this.lvcCurrentTemp = Column("Current", 120);
			this.lvcSetTemp = Column("Set", 120);
			this.lvTemps = AddList(136, 80, Column("Temperature", 150), this.lvcCurrentTemp, this.lvcSetTemp);
			this.lvcMatlHeader = Column("Cartridge", 110);
			this.lvcMatlAmount = Column("Remaining", 140);
			this.lvMaterial = AddList(224, 100, this.lvcMatlHeader, Column("Serial number", 140), this.lvcMatlAmount);
			this.lvOdometers = AddList(332, 80, Column("Odometer", 200), Column("Hours", 190));
			this.bcOK.Location = new Point(355, 440);
			this.bcOK.Click += new EventHandler(this.bcOK_Click);
			this.ClientSize = new Size(440, 474);
			this.Controls.Add(this.groupBox1);
			this.Name = "PrinterInfoForm";
			this.ShowIcon = false;
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Panel holding every field and list; AddField and AddList both add to it, so it must
		/// exist before they run.
		/// </summary>
		private ClippedPanel groupBox1;
		private Label lblModelerNameTxt;
		private Label lblModelerTypeTxt;
		private Label lblPrinterStatusTxt;
		private Label lblSWVersionTxt;
		private Label lblSerialNumberTxt;
		private ListView lvTemps;
		private ColumnHeader lvcCurrentTemp;
		private ColumnHeader lvcSetTemp;
		private ListView lvMaterial;
		private ColumnHeader lvcMatlHeader;
		private ColumnHeader lvcMatlAmount;
		private ListView lvOdometers;
	}
}
