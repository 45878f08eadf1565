/*
 * Provides a page setup tab for printing a Gantt chart: pages per band, whether the table repeats,
 * how many table columns to print, and the date range. Initialize copies the settings of Document
 * into private local fields, and UpdateFields pushes them into the controls. The control event
 * handlers write each edit back into those local fields. SetUpDocument then copies the fields onto
 * Document. When the whole time range is chosen, the date pickers are disabled and show the
 * chart's time bounds, while the user's own dates stay in the local fields.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;

using System.Windows.Forms;

using ILOG.Views.Gantt;
using ILOG.Views.Windows.Forms.Printing;

namespace ILOG.Views.Gantt.Windows.Forms.Printing {
  /// <summary>
  /// Displays a dialog box that enables the user to configure
  /// the printing of a Gantt chart.
  /// </summary>
  [DesignTimeVisible(true)]
  [Designer("ILOG.Views.Windows.Forms.Design.DialogDesigner")]
  [Description("Displays a dialog box that enables the user to configure the printing of a Gantt chart.")]
  public class GanttPageSetupDialog
    : DocumentPageSetupDialog {
    private IContainer components = null;
    private GroupBox _tableGroupBox;
    private CheckBox _tableRepeatTableCheckBox;
    private Label _tableColumnLabel;
    private NumericUpDown _tableColumnNumericUpDown;
    private Label _tablePrintLabel;
    private GroupBox _dateRangeGroupBox;
    private Label _printRangePageWideLabel;
    private NumericUpDown _printRangePagePerBoundsNumericUpDown;
    private DateTimePicker _printRangeEndDateTimePicker;
    private Label _printRangeToLabel;
    private Label _printRangeFitToLabel;
    private DateTimePicker _printRangeStartDateTimePicker;
    private Label _printRangeFromLabel;
    private RadioButton _printRangeDatesRadio;
    private RadioButton _printRangeAllRadio;
    private HelpProvider helpProvider;
    /// <summary>
    /// Working copies of the document settings; the document itself changes only when SetUpDocument
    /// copies them back.
    /// </summary>
    private int _localPagesPerBand;
    private bool _localRepeatTable;
    private DateTime _localFirstDate;
    private DateTime _localLastDate;
    private bool _localDoesUseAllDateRange;
    private TabPage sheetPage;
    private int _localColumnsNumber;

    /// <summary>
    /// Initializes a new instance of the GanttPageSetupDialog class.
    /// </summary>
    public GanttPageSetupDialog() {
      // This call is required by the Windows Form Designer.
      InitializeComponent();

      // Both casts assume the base dialog has set AcceptButton and CancelButton to Button
      // instances.
      Button okButton = (Button)AcceptButton;
      Button cancelButton = (Button)CancelButton;

      int left = 10;
      int bottom = 10;

      // OK sits to the left of Cancel with a 10 pixel gap, and both sit 10 pixels from the right
      // and bottom edges; with a width of 400 and 75-pixel buttons, Cancel goes at x=315 and OK at
      // x=230.
      okButton.Location =
        new Point(ClientSize.Width - okButton.Width - cancelButton.Width - left - 10,
                  ClientSize.Height - bottom - okButton.Height);
      cancelButton.Location =
        new Point(ClientSize.Width - cancelButton.Width - left,
                  ClientSize.Height - bottom - cancelButton.Height);

      CanSpecifyPageOrder = true;
      Name = String.Empty;
    }

    /// <summary>
    /// Cleans up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing) {
        if (components != null)
          components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code
    private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources =
        new System.ComponentModel.ComponentResourceManager(typeof(GanttPageSetupDialog));

      this.sheetPage = new System.Windows.Forms.TabPage();
      this._tableGroupBox = new System.Windows.Forms.GroupBox();
      this._tableRepeatTableCheckBox = new System.Windows.Forms.CheckBox();
      this._tableColumnLabel = new System.Windows.Forms.Label();
      this._tableColumnNumericUpDown = new System.Windows.Forms.NumericUpDown();
      this._tablePrintLabel = new System.Windows.Forms.Label();
      this._dateRangeGroupBox = new System.Windows.Forms.GroupBox();
      this._printRangePageWideLabel = new System.Windows.Forms.Label();
      this._printRangePagePerBoundsNumericUpDown = new System.Windows.Forms.NumericUpDown();
      this._printRangeEndDateTimePicker = new System.Windows.Forms.DateTimePicker();
      this._printRangeToLabel = new System.Windows.Forms.Label();
      this._printRangeFitToLabel = new System.Windows.Forms.Label();
      this._printRangeStartDateTimePicker = new System.Windows.Forms.DateTimePicker();
      this._printRangeFromLabel = new System.Windows.Forms.Label();
      this._printRangeDatesRadio = new System.Windows.Forms.RadioButton();
      this._printRangeAllRadio = new System.Windows.Forms.RadioButton();
      this.helpProvider = new System.Windows.Forms.HelpProvider();
      this.tabControl.SuspendLayout();
      this.sheetPage.SuspendLayout();
      this._tableGroupBox.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this._tableColumnNumericUpDown)).BeginInit();
      this._dateRangeGroupBox.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this._printRangePagePerBoundsNumericUpDown)).BeginInit();
      this.SuspendLayout();
      // 
      // tabControl
      // 
      this.tabControl.Controls.Add(this.sheetPage);
      this.helpProvider.SetShowHelp(this.tabControl, ((bool)(resources.GetObject("tabControl.ShowHelp"))));
      resources.ApplyResources(this.tabControl, "tabControl");
      this.tabControl.Controls.SetChildIndex(this.sheetPage, 0);
      // 
      // sheetPage
      // 
      this.sheetPage.Controls.Add(this._tableGroupBox);
      this.sheetPage.Controls.Add(this._dateRangeGroupBox);
      resources.ApplyResources(this.sheetPage, "sheetPage");
      this.sheetPage.Name = "sheetPage";
      this.helpProvider.SetShowHelp(this.sheetPage, ((bool)(resources.GetObject("sheetPage.ShowHelp"))));
      this.sheetPage.UseVisualStyleBackColor = true;
      // 
      // _tableGroupBox
      // 
      resources.ApplyResources(this._tableGroupBox, "_tableGroupBox");
      this._tableGroupBox.BackColor = System.Drawing.Color.Transparent;
      this._tableGroupBox.Controls.Add(this._tableRepeatTableCheckBox);
      this._tableGroupBox.Controls.Add(this._tableColumnLabel);
      this._tableGroupBox.Controls.Add(this._tableColumnNumericUpDown);
      this._tableGroupBox.Controls.Add(this._tablePrintLabel);
      this._tableGroupBox.Name = "_tableGroupBox";
      this.helpProvider.SetShowHelp(this._tableGroupBox, ((bool)(resources.GetObject("_tableGroupBox.ShowHelp"))));
      this._tableGroupBox.TabStop = false;
      // 
      // _tableRepeatTableCheckBox
      // 
      this._tableRepeatTableCheckBox.BackColor = System.Drawing.Color.Transparent;
      resources.ApplyResources(this._tableRepeatTableCheckBox, "_tableRepeatTableCheckBox");
      this.helpProvider.SetHelpString(this._tableRepeatTableCheckBox, resources.GetString("_tableRepeatTableCheckBox.HelpString"));
      this._tableRepeatTableCheckBox.Name = "_tableRepeatTableCheckBox";
      this.helpProvider.SetShowHelp(this._tableRepeatTableCheckBox, ((bool)(resources.GetObject("_tableRepeatTableCheckBox.ShowHelp"))));
      this._tableRepeatTableCheckBox.UseVisualStyleBackColor = false;
      this._tableRepeatTableCheckBox.CheckedChanged += new System.EventHandler(this.TableRepeatTableCheckBox_CheckedChanged);
      // 
      // _tableColumnLabel
      // 
      this._tableColumnLabel.BackColor = System.Drawing.Color.Transparent;
      resources.ApplyResources(this._tableColumnLabel, "_tableColumnLabel");
      this._tableColumnLabel.Name = "_tableColumnLabel";
      this.helpProvider.SetShowHelp(this._tableColumnLabel, ((bool)(resources.GetObject("_tableColumnLabel.ShowHelp"))));
      // 
      // _tableColumnNumericUpDown
      // 
      this.helpProvider.SetHelpString(this._tableColumnNumericUpDown, resources.GetString("_tableColumnNumericUpDown.HelpString"));
      resources.ApplyResources(this._tableColumnNumericUpDown, "_tableColumnNumericUpDown");
      this._tableColumnNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this._tableColumnNumericUpDown.Name = "_tableColumnNumericUpDown";
      this.helpProvider.SetShowHelp(this._tableColumnNumericUpDown, ((bool)(resources.GetObject("_tableColumnNumericUpDown.ShowHelp"))));
      this._tableColumnNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this._tableColumnNumericUpDown.ValueChanged += new System.EventHandler(this.TableColumnNumericUpDown_ValueChanged);
      this._tableColumnNumericUpDown.TextChanged += new System.EventHandler(this.TableColumnNumericUpDown_ValueChanged);
      // 
      // _tablePrintLabel
      // 
      this._tablePrintLabel.BackColor = System.Drawing.Color.Transparent;
      resources.ApplyResources(this._tablePrintLabel, "_tablePrintLabel");
      this._tablePrintLabel.Name = "_tablePrintLabel";
      this.helpProvider.SetShowHelp(this._tablePrintLabel, ((bool)(resources.GetObject("_tablePrintLabel.ShowHelp"))));
      // 
      // _dateRangeGroupBox
      // 
      resources.ApplyResources(this._dateRangeGroupBox, "_dateRangeGroupBox");
      this._dateRangeGroupBox.BackColor = System.Drawing.Color.Transparent;
      this._dateRangeGroupBox.Controls.Add(this._printRangePageWideLabel);
      this._dateRangeGroupBox.Controls.Add(this._printRangePagePerBoundsNumericUpDown);
      this._dateRangeGroupBox.Controls.Add(this._printRangeEndDateTimePicker);
      this._dateRangeGroupBox.Controls.Add(this._printRangeToLabel);
      this._dateRangeGroupBox.Controls.Add(this._printRangeFitToLabel);
      this._dateRangeGroupBox.Controls.Add(this._printRangeStartDateTimePicker);
      this._dateRangeGroupBox.Controls.Add(this._printRangeFromLabel);
      this._dateRangeGroupBox.Controls.Add(this._printRangeDatesRadio);
      this._dateRangeGroupBox.Controls.Add(this._printRangeAllRadio);
      this._dateRangeGroupBox.Name = "_dateRangeGroupBox";
      this.helpProvider.SetShowHelp(this._dateRangeGroupBox, ((bool)(resources.GetObject("_dateRangeGroupBox.ShowHelp"))));
      this._dateRangeGroupBox.TabStop = false;
      // 
      // _printRangePageWideLabel
      // 
      this._printRangePageWideLabel.BackColor = System.Drawing.Color.Transparent;
      resources.ApplyResources(this._printRangePageWideLabel, "_printRangePageWideLabel");
      this._printRangePageWideLabel.Name = "_printRangePageWideLabel";
      this.helpProvider.SetShowHelp(this._printRangePageWideLabel, ((bool)(resources.GetObject("_printRangePageWideLabel.ShowHelp"))));
      // 
      // _printRangePagePerBoundsNumericUpDown
      // 
      this.helpProvider.SetHelpString(this._printRangePagePerBoundsNumericUpDown, resources.GetString("_printRangePagePerBoundsNumericUpDown.HelpString"));
      resources.ApplyResources(this._printRangePagePerBoundsNumericUpDown, "_printRangePagePerBoundsNumericUpDown");
      this._printRangePagePerBoundsNumericUpDown.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
      this._printRangePagePerBoundsNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this._printRangePagePerBoundsNumericUpDown.Name = "_printRangePagePerBoundsNumericUpDown";
      this.helpProvider.SetShowHelp(this._printRangePagePerBoundsNumericUpDown, ((bool)(resources.GetObject("_printRangePagePerBoundsNumericUpDown.ShowHelp"))));
      this._printRangePagePerBoundsNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this._printRangePagePerBoundsNumericUpDown.ValueChanged += new System.EventHandler(this.PrintRangePagePerBoundsNumericUpDown_ValueChanged);
      this._printRangePagePerBoundsNumericUpDown.TextChanged += new System.EventHandler(this.PrintRangePagePerBoundsNumericUpDown_ValueChanged);
      // 
      // _printRangeEndDateTimePicker
      // 
      this.helpProvider.SetHelpString(this._printRangeEndDateTimePicker, resources.GetString("_printRangeEndDateTimePicker.HelpString"));
      resources.ApplyResources(this._printRangeEndDateTimePicker, "_printRangeEndDateTimePicker");
      this._printRangeEndDateTimePicker.Name = "_printRangeEndDateTimePicker";
      this.helpProvider.SetShowHelp(this._printRangeEndDateTimePicker, ((bool)(resources.GetObject("_printRangeEndDateTimePicker.ShowHelp"))));
      this._printRangeEndDateTimePicker.ValueChanged += new System.EventHandler(this.PrintRangeEndDateTimePicker_ValueChanged);
      // 
      // _printRangeToLabel
      // 
      this._printRangeToLabel.BackColor = System.Drawing.Color.Transparent;
      resources.ApplyResources(this._printRangeToLabel, "_printRangeToLabel");
      this._printRangeToLabel.Name = "_printRangeToLabel";
      this.helpProvider.SetShowHelp(this._printRangeToLabel, ((bool)(resources.GetObject("_printRangeToLabel.ShowHelp"))));
      // 
      // _printRangeFitToLabel
      // 
      this._printRangeFitToLabel.BackColor = System.Drawing.Color.Transparent;
      resources.ApplyResources(this._printRangeFitToLabel, "_printRangeFitToLabel");
      this._printRangeFitToLabel.Name = "_printRangeFitToLabel";
      this.helpProvider.SetShowHelp(this._printRangeFitToLabel, ((bool)(resources.GetObject("_printRangeFitToLabel.ShowHelp"))));
      // 
      // _printRangeStartDateTimePicker
      // 
      this.helpProvider.SetHelpString(this._printRangeStartDateTimePicker, resources.GetString("_printRangeStartDateTimePicker.HelpString"));
      resources.ApplyResources(this._printRangeStartDateTimePicker, "_printRangeStartDateTimePicker");
      this._printRangeStartDateTimePicker.Name = "_printRangeStartDateTimePicker";
      this.helpProvider.SetShowHelp(this._printRangeStartDateTimePicker, ((bool)(resources.GetObject("_printRangeStartDateTimePicker.ShowHelp"))));
      this._printRangeStartDateTimePicker.ValueChanged += new System.EventHandler(this.PrintRangeStartDateTimePicker_ValueChanged);
      // 
      // _printRangeFromLabel
      // 
      this._printRangeFromLabel.BackColor = System.Drawing.Color.Transparent;
      resources.ApplyResources(this._printRangeFromLabel, "_printRangeFromLabel");
      this._printRangeFromLabel.Name = "_printRangeFromLabel";
      this.helpProvider.SetShowHelp(this._printRangeFromLabel, ((bool)(resources.GetObject("_printRangeFromLabel.ShowHelp"))));
      // 
      // _printRangeDatesRadio
      // 
      this._printRangeDatesRadio.BackColor = System.Drawing.Color.Transparent;
      this.helpProvider.SetHelpString(this._printRangeDatesRadio, resources.GetString("_printRangeDatesRadio.HelpString"));
      resources.ApplyResources(this._printRangeDatesRadio, "_printRangeDatesRadio");
      this._printRangeDatesRadio.Name = "_printRangeDatesRadio";
      this.helpProvider.SetShowHelp(this._printRangeDatesRadio, ((bool)(resources.GetObject("_printRangeDatesRadio.ShowHelp"))));
      this._printRangeDatesRadio.UseVisualStyleBackColor = false;
      this._printRangeDatesRadio.CheckedChanged += new System.EventHandler(this.PrintRangeDatesRadio_CheckedChanged);
      // 
      // _printRangeAllRadio
      // 
      this._printRangeAllRadio.BackColor = System.Drawing.Color.Transparent;
      this._printRangeAllRadio.Checked = true;
      this.helpProvider.SetHelpString(this._printRangeAllRadio, resources.GetString("_printRangeAllRadio.HelpString"));
      resources.ApplyResources(this._printRangeAllRadio, "_printRangeAllRadio");
      this._printRangeAllRadio.Name = "_printRangeAllRadio";
      this.helpProvider.SetShowHelp(this._printRangeAllRadio, ((bool)(resources.GetObject("_printRangeAllRadio.ShowHelp"))));
      this._printRangeAllRadio.TabStop = true;
      this._printRangeAllRadio.UseVisualStyleBackColor = false;
      this._printRangeAllRadio.CheckedChanged += new System.EventHandler(this.PrintRangeAllRadio_CheckedChanged);
      // 
      // $this
      // 
      resources.ApplyResources(this, "$this");
      this.Name = "GanttPageSetupDialog";
      this.helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
      this.tabControl.ResumeLayout(false);
      this.sheetPage.ResumeLayout(false);
      this._tableGroupBox.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this._tableColumnNumericUpDown)).EndInit();
      this._dateRangeGroupBox.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this._printRangePagePerBoundsNumericUpDown)).EndInit();
      this.ResumeLayout(false);
    }
    #endregion

    /// <summary>
    /// The flag always follows the All radio, whichever radio raised the event. It is set before
    /// UpdateDateFields, so the picker changes made there are ignored by the picker handlers.
    /// </summary>
    private void PrintRangeAllRadio_CheckedChanged(object sender, EventArgs e) {
      _localDoesUseAllDateRange = _printRangeAllRadio.Checked;
      if (_printRangeAllRadio.Checked) {
        UpdateDateFields();
      }
    }

    /// <summary>
    /// Updates only when this radio becomes checked, so the handler for the radio being unchecked
    /// does not refresh the fields a second time.
    /// </summary>
    private void PrintRangeDatesRadio_CheckedChanged(object sender, EventArgs e) {
      _localDoesUseAllDateRange = _printRangeAllRadio.Checked;
      if (_printRangeDatesRadio.Checked) {
        UpdateDateFields();
      }
    }

    /// <summary>
    /// While the whole range is used, the pickers show the chart bounds, so their changes must not
    /// overwrite the custom dates kept for later.
    /// </summary>
    private void PrintRangeStartDateTimePicker_ValueChanged(object sender, EventArgs e) {
      if (!_localDoesUseAllDateRange) {
        _localFirstDate = _printRangeStartDateTimePicker.Value;
      }
    }

    private void PrintRangeEndDateTimePicker_ValueChanged(object sender, EventArgs e) {
      if (!_localDoesUseAllDateRange) {
        _localLastDate = _printRangeEndDateTimePicker.Value;
      }
    }

    /// <summary>
    /// Also wired to TextChanged, not just ValueChanged.
    /// </summary>
    private void PrintRangePagePerBoundsNumericUpDown_ValueChanged(object sender, EventArgs e) {
      _localPagesPerBand = Convert.ToInt32(_printRangePagePerBoundsNumericUpDown.Value);
    }

    private void TableColumnNumericUpDown_ValueChanged(object sender, EventArgs e) {
      _localColumnsNumber = Convert.ToInt32(_tableColumnNumericUpDown.Value);
    }

    private void TableRepeatTableCheckBox_CheckedChanged(object sender, EventArgs e) {
      _localRepeatTable = _tableRepeatTableCheckBox.Checked;
    }

    /// <summary>
    /// Gets or sets the size of the client area (that part of the form
    /// other than borders and title bar).
    /// </summary>
    public new Size ClientSize {
      get { return base.ClientSize; }
      set { base.ClientSize = value; }
    }

    /// <summary>
    /// The designer serializes ClientSize only when it differs from the value stored in the form's
    /// resources.
    /// </summary>
    private bool ShouldSerializeClientSize() {
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(GanttPageSetupDialog));
      return
        (ClientSize != (Size)resources.GetObject("$this.ClientSize"));
    }

    /// <summary>
    /// The control's baseline dimensions (not used).
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public override Size AutoScaleBaseSize {
      get { return base.AutoScaleBaseSize; }
      set { base.AutoScaleBaseSize = value; }
    }

    /// <summary>
    /// Never serialized, so the designer writes no AutoScaleBaseSize.
    /// </summary>
    private bool ShouldSerializeAutoScaleBaseSize() {
      return false;
    }

    /// <summary>
    /// The text associated with this control.
    /// </summary>
    [Browsable(true)]
    public override string Text {
      get { return base.Text; }
      set { base.Text = value; }
    }

    /// <summary>
    /// The designer serializes Text only when it differs from the resource string.
    /// </summary>
    private bool ShouldSerializeText() {
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(GanttPageSetupDialog));
      return
        (Text != resources.GetString("$this.Text"));
    }

    /// <summary>
    /// Initializes this dialog.
    /// </summary>
    protected override void Initialize() {
      base.Initialize();
      // The local fields below are read from Document, so a dialog without a document is rejected
      // here.
      if (Document == null) {
        throw new System.NullReferenceException("Document not initialized (in GanttPageSetupDialog)");
      }

      _localPagesPerBand = Document.PagesPerBand;
      _localRepeatTable = Document.RepeatTable;
      _localFirstDate = Document.FirstDate;
      _localLastDate = Document.LastDate;
      _localDoesUseAllDateRange = Document.PrintAllTimeRange;

      // Lowers the designer's minimum of 1 to 0, and caps the maximum at the number of table
      // columns in the chart.
      _tableColumnNumericUpDown.Minimum = 0;
      _tableColumnNumericUpDown.Maximum = Document.Chart.TableColumns.Count;
      // Clamps the count so the later Value assignment stays in range; for example, 7 requested
      // columns with 5 in the chart gives 5.
      _localColumnsNumber = (int)Math.Min(Document.TableColumnCount,
                                          _tableColumnNumericUpDown.Maximum);
      UpdateFields();
    }

    private void UpdateFields() {
      // Setting control values raises their handlers, which write the same values back into the
      // local fields. PagesPerBand must lie within the control's 1 to 1000 range.
      _printRangePagePerBoundsNumericUpDown.Value = _localPagesPerBand;
      _tableRepeatTableCheckBox.Checked = _localRepeatTable;
      _tableColumnNumericUpDown.Value = _localColumnsNumber;
      if (_localDoesUseAllDateRange) {
        _printRangeAllRadio.Checked = true;
        _printRangeDatesRadio.Checked = false;
      } else {
        _printRangeAllRadio.Checked = false;
        _printRangeDatesRadio.Checked = true;
      }
      // Called explicitly because the radios raise no event when their state is already correct.
      UpdateDateFields();
    }

    /// <summary>
    /// Sets up the document according to the selection
    /// made in this dialog.
    /// </summary>
    protected override void SetUpDocument() {
      // The base class applies its own settings first, and then the Gantt-specific fields are
      // copied.
      base.SetUpDocument();
      Document.PagesPerBand = _localPagesPerBand;

      Document.RepeatTable = _localRepeatTable;
      Document.FirstDate = _localFirstDate;
      Document.LastDate = _localLastDate;
      Document.PrintAllTimeRange = _localDoesUseAllDateRange;

      Document.TableColumnCount = _localColumnsNumber;
    }

    private void UpdateDateFields() {
      // The disabled pickers show the chart's time bounds, or the local dates if there is no
      // document.
      if (_localDoesUseAllDateRange) {
        _printRangeStartDateTimePicker.Enabled = false;
        _printRangeEndDateTimePicker.Enabled = false;
        _printRangeFromLabel.Enabled = false;
        _printRangeToLabel.Enabled = false;
        if (Document != null) {
          GanttPrintDocument document = Document;
          ITimeRange bounds = document.Chart.TimeBounds;
          _printRangeStartDateTimePicker.Value = bounds.StartTime;
          _printRangeEndDateTimePicker.Value = bounds.EndTime;
        } else {
          _printRangeStartDateTimePicker.Value = _localFirstDate;
          _printRangeEndDateTimePicker.Value = _localLastDate;
        }
      } else {
        _printRangeStartDateTimePicker.Enabled = true;
        _printRangeEndDateTimePicker.Enabled = true;
        _printRangeFromLabel.Enabled = true;
        _printRangeToLabel.Enabled = true;
        // Restores the user's custom dates when switching back from the whole range.
        _printRangeStartDateTimePicker.Value = _localFirstDate;
        _printRangeEndDateTimePicker.Value = _localLastDate;
      }
    }

    /// <summary>
    /// Gets or sets the document to print.
    /// </summary>
    [Category("Data")]
    [Browsable(true)]
    [DefaultValue(null)]
    [Description("The document to print.")]
    public GanttPrintDocument Document {
      // The base document must be a GanttPrintDocument, or this cast throws InvalidCastException.
      get { return (GanttPrintDocument)base.Document; }
      set { base.Document = value; }
    }
  }
}
