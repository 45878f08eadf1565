using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using commonnet;

namespace RaldezaControls
{
	/// <summary>
	/// Lists the parts processed on this machine (the PartSummaryInfo records of the processing
	/// history file), one row each, lengths and volumes in the current display units.
	/// </summary>
	public class ProcessHistoryControl : System.Windows.Forms.UserControl
	{
		public ProcessHistoryControl()
		{
			InitializeComponent();
			_history = new ArrayList();
		}

		/// <summary>
		/// Takes the DisplayUnits subject, so that UpdateDisplay can show the current units.
		/// </summary>
		public void ImportSubjects(ArrayList subjects)
		{
			foreach (object subject in subjects)
			{
				if (subject.GetType().ToString().Equals("commonnet.DisplayUnits"))
				{
					_displayUnits = (DisplayUnits)subject;
				}
			}
		}

		/// <summary>
		/// Shows the given records; entries that are not PartSummaryInfo are skipped.
		/// </summary>
		public void DisplayHistoryData(ArrayList history)
		{
			_history = (history == null) ? new ArrayList() : history;
			UpdateDisplay();
		}

		/// <summary>
		/// Rebuilds the rows from the records last given, in the current display units.
		/// </summary>
		public void UpdateDisplay()
		{
			CultureInfo ci = CultureInfo.CurrentCulture;
			bool mm = (_displayUnits != null) && _displayUnits.Units.Equals("mm");
			string lenUnits = mm ? "mm" : "in";
			string volUnits = (_displayUnits != null) ? _displayUnits.CubicVolumeUnits : "in\u00b3";

			this.lvHistory.BeginUpdate();
			this.lvHistory.Items.Clear();
			foreach (object o in _history)
			{
				PartSummaryInfo info = o as PartSummaryInfo;
				if (info == null)
				{
					continue;
				}
				TimeSpan t = info.EstimatedBuildTime;
				string[] cells = {
					info.CompleteDate.ToString(ci),
					Path.GetFileName(info.StlPath),
					Path.GetFileName(info.CmbPath),
					info.ModelerType,
					String.Format(ci, "{0:F4} {1}", Length(info.LayerRes), lenUnits),
					info.PartInterior,
					info.SupportFill,
					info.StlScale.ToString("0.0###", ci),
					String.Format(ci, "{0:F2} x {1:F2} x {2:F2} {3}", Length(info.StlSize[0]), Length(info.StlSize[1]), Length(info.StlSize[2]), lenUnits),
					String.Format(ci, "{0}:{1:D2}", (t.Days * 24) + t.Hours, t.Minutes),
					String.Format(ci, "{0:F3} {1}", Volume(info.ModelMatlVolume), volUnits),
					String.Format(ci, "{0:F3} {1}", Volume(info.SupportMatlVolume), volUnits),
					info.AppVersion };
				ListViewItem lvi = new ListViewItem(cells);
				lvi.ToolTipText = info.StlPath;
				this.lvHistory.Items.Add(lvi);
			}
			this.lvHistory.EndUpdate();
		}

		/// <summary>
		/// Writes the column widths as one object, the section this control owns in the main
		/// window's settings stream.
		/// </summary>
		public void SaveSettings(BinaryFormatter bf, FileStream fs)
		{
			int[] widths = new int[this.lvHistory.Columns.Count];
			for (int i = 0; i < widths.Length; i++)
			{
				widths[i] = this.lvHistory.Columns[i].Width;
			}
			bf.Serialize(fs, widths);
		}

		/// <summary>
		/// Reads back the object SaveSettings wrote and applies the widths it holds.
		/// </summary>
		public void RestoreSettings(BinaryFormatter bf, FileStream fs)
		{
			int[] widths = (int[])bf.Deserialize(fs);
			for (int i = 0; i < widths.Length && i < this.lvHistory.Columns.Count; i++)
			{
				this.lvHistory.Columns[i].Width = widths[i];
			}
		}

		private double Length(double inches)
		{
			return (_displayUnits != null) ? _displayUnits.LengthToDisplayUnits(inches) : inches;
		}

		private double Volume(double cubicInches)
		{
			return (_displayUnits != null) ? _displayUnits.VolumeToDisplayUnits(cubicInches) : cubicInches;
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.lvHistory = new System.Windows.Forms.ListView();
			this.SuspendLayout();
			//
			// lvHistory
			//
			string[] captions = { "Date", "STL file", "Toolpath file", "Printer type", "Layer resolution", "Model interior",
				"Support fill", "Scale", "Size (X x Y x Z)", "Build time (h:mm)", "Model material", "Support material", "Version" };
			int[] widths = { 130, 140, 140, 100, 100, 100, 100, 60, 170, 100, 100, 100, 120 };
			for (int i = 0; i < captions.Length; i++)
			{
				ColumnHeader col = new ColumnHeader();
				col.Text = captions[i];
				col.Width = widths[i];
				this.lvHistory.Columns.Add(col);
			}
			this.lvHistory.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvHistory.FullRowSelect = true;
			this.lvHistory.HideSelection = false;
			this.lvHistory.Name = "lvHistory";
			this.lvHistory.ShowItemToolTips = true;
			this.lvHistory.TabIndex = 0;
			this.lvHistory.UseCompatibleStateImageBehavior = false;
			this.lvHistory.View = System.Windows.Forms.View.Details;
			//
			// ProcessHistoryControl
			//
			this.Controls.Add(this.lvHistory);
			this.Name = "ProcessHistoryControl";
			this.Size = new System.Drawing.Size(694, 354);
			this.ResumeLayout(false);
		}
		#endregion

		private ArrayList _history;
		private DisplayUnits _displayUnits;
		private System.Windows.Forms.ListView lvHistory;
	}
}
