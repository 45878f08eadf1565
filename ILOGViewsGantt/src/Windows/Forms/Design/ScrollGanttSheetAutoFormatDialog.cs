namespace ILOG.Views.Gantt.Windows.Forms.Design
{
	using System;
	using System.ComponentModel;
	using System.Data;
	using System.Drawing;
	using System.IO;
	using System.Reflection;
	using System.Windows.Forms;

	using ILOG.Views.Gantt.Data;

	/// <summary>
	/// Design-time style picker for scroll gantt sheets, like the one of the hierarchy charts:
	/// selecting a scheme of the template table applies it to a private preview sheet; after OK,
	/// the caller reads the chosen scheme through SelectedData.
	/// </summary>
	internal class ScrollGanttSheetAutoFormatDialog : System.Windows.Forms.Form
	{
		ScrollGanttSheet _sheet;
		ScrollGanttSheet _previewSheet;
		ActivityTable _previewTable;

		private Label label1 = new Label();
		private Label label2 = new Label();
		private ListBox _styleNames = new ListBox();
		private Button button1 = new Button();
		private Button button2 = new Button();
		private Panel _panel = new Panel();

		DataSet _dataSet;

		/// <summary>
		/// Set only when OK is clicked; until then it holds -1.
		/// </summary>
		int selectedIndex = -1;

		private void InitializeComponent()
		{
			SuspendLayout();
			label1.Location = new Point(8, 8);
			label1.Size = new Size(100, 16);
			label1.Text = "Styles:";

			label2.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			label2.Location = new Point(152, 8);
			label2.Size = new Size(112, 16);
			label2.Text = "Preview:";

			_styleNames.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			_styleNames.IntegralHeight = false;
			_styleNames.Location = new Point(8, 24);
			_styleNames.Size = new Size(136, 188);
			_styleNames.SelectedIndexChanged += new EventHandler(SelectedStyleIndexChanged);

			button1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			button1.DialogResult = DialogResult.OK;
			button1.Location = new Point(336, 215);
			button1.Size = new Size(72, 24);
			button1.Text = "OK";
			button1.Click += new EventHandler(button1_Click);

			button2.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			button2.DialogResult = DialogResult.Cancel;
			button2.Location = new Point(416, 215);
			button2.Size = new Size(72, 24);
			button2.Text = "Cancel";

			_panel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
			_panel.Location = new Point(152, 24);
			_panel.Size = new Size(336, 184);

			AcceptButton = button1;
			CancelButton = button2;
			ClientSize = new Size(498, 247);
			ControlBox = false;
			Controls.AddRange(new Control[] { _panel, button2, button1, _styleNames, label2, label1 });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Styles";
			ResumeLayout(false);
		}

		public ScrollGanttSheetAutoFormatDialog(ScrollGanttSheet sheet)
			: this(sheet, null)
		{
		}

		/// <summary>
		/// With a null licensedType, the preview is built with its own license check; otherwise it
		/// is validated against licensedType (the Web control that shows the sheet).
		/// </summary>
		public ScrollGanttSheetAutoFormatDialog(ScrollGanttSheet sheet, Type licensedType)
		{
			_sheet = sheet;
			_dataSet = new DataSet();
			_dataSet.Locale = System.Globalization.CultureInfo.InvariantCulture;
			InitializeComponent();

			_previewSheet = new ScrollActivitySheet(licensedType == null);
			if (licensedType != null)
				_previewSheet.ValidateLicense(licensedType, _previewSheet);
			_previewSheet.Dock = DockStyle.Fill;
			_panel.Controls.Add(_previewSheet);

			FillDataSetWithStyles();
			AddDataToSheet();
			_styleNames.DataSource = _dataSet.Tables["Scheme"];
			_styleNames.DisplayMember = "SchemeName";
		}

		/// <summary>
		/// The schemes are those of the hierarchy charts: the columns that do not name a property
		/// of the sheet are ignored.
		/// </summary>
		private void FillDataSetWithStyles()
		{
			Assembly assembly = typeof(ScrollGanttSheetAutoFormatDialog).Assembly;
			_dataSet.ReadXmlSchema(assembly.GetManifestResourceStream(
				"ILOG.Views.Gantt.Windows.Forms.Design.templates.xsd"));
			_dataSet.ReadXml(assembly.GetManifestResourceStream(
				"ILOG.Views.Gantt.Windows.Forms.Design.templates.xml"));
		}

		/// <summary>
		/// A small sample plan relative to now, shown through a hidden activity table that gives
		/// the preview its rows.
		/// </summary>
		private void AddDataToSheet()
		{
			SimpleGanttModel model = new SimpleGanttModel();
			IActivity first = model.NewActivity();
			first.Name = "Activity #1";
			model.Activities.Add(first);
			IActivity act2 = model.NewActivity();
			act2.Name = "Activity #2";
			act2.StartTime = DateTime.Now;
			act2.Duration = new TimeSpan(7, 0, 0, 0);
			first.ChildActivities.Add(act2);
			IActivity act3 = model.NewActivity();
			act3.Name = "Activity #3";
			act3.StartTime = DateTime.Now.AddDays(1);
			act3.Duration = new TimeSpan(5, 0, 0, 0);
			first.ChildActivities.Add(act3);

			_previewTable = new ActivityTable(model, false);
			_previewTable.Visible = false;
			_panel.Controls.Add(_previewTable);
			_previewTable.ExpandAll();
			_previewSheet.RowController = _previewTable;
			_previewSheet.Enabled = false;
			_previewSheet.FirstVisibleTime = DateTime.Now.AddDays(-1);
		}

		/// <summary>
		/// Every column whose name is a property of the sheet is applied; DBNull or empty text resets
		/// the property, and a value that fails to convert or set is skipped.
		/// </summary>
		private void SelectedStyleIndexChanged(object sender, EventArgs e)
		{
			if (_styleNames.SelectedIndex < 0)
				return;
			DataRow style = ((DataRowView)_styleNames.Items[_styleNames.SelectedIndex]).Row;
			PropertyDescriptorCollection props = TypeDescriptor.GetProperties(typeof(ScrollGanttSheet));
			foreach (DataColumn col in style.Table.Columns)
			{
				object styleValue = style[col];
				PropertyDescriptor descriptor = props[col.ColumnName];
				if (descriptor == null)
					continue;
				if (Convert.IsDBNull(styleValue) || styleValue.ToString().Length == 0)
				{
					descriptor.ResetValue(_previewSheet);
				}
				else
				{
					try
					{
						descriptor.SetValue(_previewSheet, descriptor.Converter.ConvertFromString(styleValue.ToString()));
					}
					catch (Exception)
					{
					}
				}
			}
			_previewSheet.Invalidate();
		}

		private void button1_Click(object sender, EventArgs e)
		{
			selectedIndex = _styleNames.SelectedIndex;
		}

		/// <summary>
		/// Returns the scheme selected when OK was clicked, or null.
		/// </summary>
		public DataRow SelectedData
		{
			get
			{
				if (selectedIndex < 0)
					return null;
				return ((DataRowView)_styleNames.Items[selectedIndex]).Row;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_previewSheet.Dispose();
				_previewTable.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
