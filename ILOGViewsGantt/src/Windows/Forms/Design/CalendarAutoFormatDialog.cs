/*
 * Lets the user pick a calendar style scheme while watching a preview. The constructor lays out
 * the controls and creates a disabled CalendarView preview in the right-hand panel. It then loads
 * the schemes from embedded XSD and XML resources into a DataSet, fills the preview with sample
 * data, and binds the list box to the "Scheme" table. Picking a scheme copies each of its columns
 * onto the preview property of the same name. Pressing OK stores the list index, which
 * SelectedData turns back into that scheme's DataRow.
 */
namespace ILOG.Views.Gantt.Windows.Forms.Design
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Data;
    using System.IO;
    using System.Reflection;

	using ILOG.Views.Gantt.Data;

	internal class CalendarAutoFormatDialog : System.Windows.Forms.Form
	{
		CalendarView _chart;
		/// <summary>
		/// Preview control that SelectedStyleIndexChanged writes scheme values into, rather than
		/// into the chart given to the constructor.
		/// </summary>
		CalendarView _previewChart;

		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ListBox _styleNames;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;

		private System.Data.DataSet _dataSet;

		private System.Windows.Forms.Panel _panel;

		private void InitializeComponent()
		{
			label1 = new System.Windows.Forms.Label();
			label2 = new System.Windows.Forms.Label();
			_styleNames = new System.Windows.Forms.ListBox();
			button1 = new System.Windows.Forms.Button();
			button2 = new System.Windows.Forms.Button();
			_panel = new System.Windows.Forms.Panel();
			SuspendLayout();

			label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			label1.Location = new System.Drawing.Point(8, 8);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(100, 23);
			label1.TabIndex = 3;
			label1.Text = "Styles:";

			label2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			label2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			label2.Location = new System.Drawing.Point(152, 8);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(112, 16);
			label2.TabIndex = 4;
			label2.Text = "Preview:";

			_styleNames.Anchor =
				  System.Windows.Forms.AnchorStyles.Top
				| System.Windows.Forms.AnchorStyles.Bottom
				| System.Windows.Forms.AnchorStyles.Left
				| System.Windows.Forms.AnchorStyles.Right;
			_styleNames.DisplayMember = "SchemaName";
			_styleNames.IntegralHeight = false;
			_styleNames.Location = new System.Drawing.Point(8, 24);
			_styleNames.Name = "_styleNames";
			_styleNames.Size = new System.Drawing.Size(136, 246);
			_styleNames.TabIndex = 5;
			_styleNames.SelectedIndexChanged += new System.EventHandler(this.SelectedStyleIndexChanged);

			button1.Anchor =
				  System.Windows.Forms.AnchorStyles.Bottom
				| System.Windows.Forms.AnchorStyles.Right;
			button1.DialogResult = System.Windows.Forms.DialogResult.OK;
			button1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			button1.Location = new System.Drawing.Point(336, 273);
			button1.Name = "button1";
			button1.Size = new System.Drawing.Size(72, 24);
			button1.TabIndex = 6;
			button1.Text = "OK";
			button1.Click += new System.EventHandler(this.button1_Click);

			button2.Anchor =
				  System.Windows.Forms.AnchorStyles.Bottom
				| System.Windows.Forms.AnchorStyles.Right;
			button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			button2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			button2.Location = new System.Drawing.Point(416, 273);
			button2.Name = "button2";
			button2.Size = new System.Drawing.Size(72, 24);
			button2.TabIndex = 7;
			button2.Text = "Cancel";

			_panel.Anchor =
				  System.Windows.Forms.AnchorStyles.Top
				| System.Windows.Forms.AnchorStyles.Bottom
				| System.Windows.Forms.AnchorStyles.Right;
			_panel.Location = new System.Drawing.Point(152, 24);
			_panel.Name = "_panel";
			_panel.Size = new System.Drawing.Size(336, 242);
			_panel.TabIndex = 8;

			AcceptButton = this.button1;
			AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			CancelButton = this.button2;
			ClientSize = new System.Drawing.Size(498, 305);
			ControlBox = false;
			Controls.Add(this._panel);
			Controls.Add(this.button2);
			Controls.Add(this.button1);
			Controls.Add(this._styleNames);
			Controls.Add(this.label2);
			Controls.Add(this.label1);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			ImeMode = System.Windows.Forms.ImeMode.NoControl;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "CalendarAutoFormatDialog";
			ShowInTaskbar = false;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			Text = "Styles";
			ResumeLayout(false);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}
		
		public CalendarAutoFormatDialog(CalendarView chart)
			: this(chart, null)
		{
		}

		/// <summary>
		/// Set only by the OK button's click handler; it stays -1 until OK is pressed.
		/// </summary>
		int selectedIndex = -1;

		/// <summary>
		/// The first CalendarView argument is true only when no licensed type is given; when one is
		/// given, the preview is checked against that type instead.
		/// </summary>
		public CalendarAutoFormatDialog(CalendarView chart, Type licensedType)
		{
			_dataSet = new DataSet();
			// Invariant culture keeps string comparison and sorting in the loaded tables
			// independent of the user's culture.
			_dataSet.Locale = System.Globalization.CultureInfo.InvariantCulture;

			_chart = chart;
			ShowInTaskbar = false;

			// Must run before the preview is added below, because it creates _panel and
			// _styleNames.
			InitializeComponent();

			_previewChart = new CalendarView(licensedType == null, false);

			if (licensedType != null)
				_previewChart.ValidateLicense(licensedType, _previewChart);

			_previewChart.AutoFit = true;
			_previewChart.RowHeight = 50;
			_previewChart.FirstVisibleDate = DateTime.Now;
			_previewChart.Dock = DockStyle.Fill;
			_panel.Controls.Add(_previewChart);

			FillDataSetWithStyles();
			AddDataToCalendarView();
			// Binding the list can select its first row and raise SelectedStyleIndexChanged, so
			// the preview and its data have to exist first.
			_styleNames.DataSource = _dataSet.Tables["Scheme"];
			_styleNames.DisplayMember = "SchemeName";

			Focus();

		}

		/// <summary>
		/// The schema is read before the data so the XML rows load into the columns it defines; the
		/// resource names must match the embedded names exactly.
		/// </summary>
		private void FillDataSetWithStyles()
		{
			Assembly assembly = typeof(CalendarAutoFormatDialog).Assembly;
			Stream schemaStream = assembly.GetManifestResourceStream(
				"ILOG.Views.Gantt.Windows.Forms.Design.ctemplates.xsd");
			Stream dataStream = assembly.GetManifestResourceStream(
				"ILOG.Views.Gantt.Windows.Forms.Design.ctemplates.xml");

			_dataSet.ReadXmlSchema(schemaStream);
			_dataSet.ReadXml(dataStream);
		}

		/// <summary>
		/// Builds a small fixed model: activity #1 with three children and activity #5 at top
		/// level. Activity #4 is a milestone starting 6 days after now, linked end-to-start from
		/// activity #2, which runs 7 days from now. Resources #2 to #4 sit under resource #1, and
		/// resource #5 is at top level.
		/// </summary>
		private void AddDataToCalendarView()
		{
			this._previewChart.Enabled = false;
			SimpleGanttModel model = new SimpleGanttModel();

			IActivity firstAct = model.NewActivity();
			firstAct.Name = "Activity #1";
			model.Activities.Add(firstAct);

			IActivity act2 = model.NewActivity();
			act2.Name = "Activity #2";
			act2.StartTime = DateTime.Now;
			act2.Duration = new TimeSpan(7, 0, 0, 0);
			firstAct.ChildActivities.Add(act2);

			IActivity act3 = model.NewActivity();
			act3.StartTime = DateTime.Now.Add(new TimeSpan(1, 0, 0, 0));
			act3.Duration = new TimeSpan(5, 0, 0, 0);
			act3.Name = "Activity #3";
			firstAct.ChildActivities.Add(act3);

			IActivity act4 = model.NewActivity();
			act4.Name = "Activity #4";
			act4.StartTime = DateTime.Now.Add(new TimeSpan(6, 0, 0, 0));
			act4.Duration = new TimeSpan(2, 0, 0, 0);
			act4.Milestone = true;
			firstAct.ChildActivities.Add(act4);

			IConstraint constraint = model.NewConstraint(act2, act4, ConstraintType.EndToStart);
			model.Constraints.Add(constraint);

			IActivity act5 = model.NewActivity();
			act5.StartTime = DateTime.Now;
			act5.Duration = new TimeSpan(5, 0, 0, 0);
			act5.Name = "Activity #5";
			model.Activities.Add(act5);

			IResource firstRes = model.NewResource();
			firstRes.Name = "Resource #1";
			model.Resources.Add(firstRes);

			IResource res2 = model.NewResource();
			res2.Name = "Resource #2";
			firstRes.ChildResources.Add(res2);

			IResource res3 = model.NewResource();
			res3.Name = "Resource #3";
			firstRes.ChildResources.Add(res3);

			IResource res4 = model.NewResource();
			res4.Name = "Resource #4";
			firstRes.ChildResources.Add(res4);

			IResource res5 = model.NewResource();
			res5.Name = "Resource #5";
			model.Resources.Add(res5);

			this._previewChart.GanttModel = model;
		}

		/// <summary>
		/// Each scheme column is matched by name to a CalendarView property, and columns with no
		/// matching property are skipped. A DBNull or empty value resets the property. Any other
		/// value is parsed with the property's TypeConverter and set, and a value that fails to
		/// convert or set is ignored so the remaining columns still apply.
		/// </summary>
		private void SelectedStyleIndexChanged(object sender, System.EventArgs e)
		{
			DataRow style = ((DataRowView)_styleNames.Items[_styleNames.SelectedIndex]).Row;
			if (style != null)
			{
				PropertyDescriptorCollection chPropDescs  = TypeDescriptor.GetProperties(
					typeof(CalendarView));

				foreach (DataColumn col in style.Table.Columns)
				{
					object styleValue = style[col];
					PropertyDescriptor descriptor = chPropDescs[col.ColumnName];
					if (descriptor != null)
					{
						if (Convert.IsDBNull(styleValue) || styleValue.ToString().Length == 0)
						{
							descriptor.ResetValue(_previewChart);
						}
						else
						{
							try
							{
								TypeConverter converter = descriptor.Converter;

								object rowValue = converter.ConvertFromString(styleValue.ToString());

								descriptor.SetValue(_previewChart, rowValue);
							}
							catch (Exception)
							{
							}
						}
					}
				}
			}

			_previewChart.Invalidate();
		}

		/// <summary>
		/// Only the index is kept; SelectedData relies on this having run.
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
			selectedIndex = _styleNames.SelectedIndex;
		}

		/// <summary>
		/// Maps the stored index back through the list's DataRowView items to the scheme row.
		/// </summary>
		public DataRow SelectedData
		{
			get
			{
				if (_styleNames != null)
					return (((DataRowView)(_styleNames.Items[selectedIndex])).Row);
				else
					return null;
			}
		}


	}
}
