/*
 * Edits the print settings of an ExtendedPrintDocument in a modal form, working on private copies
 * of its page settings, page order, header and footer. Assigning Document, or loading the form
 * when no copies exist yet, calls Initialize. Initialize clones the document's values and then
 * refreshes every control from those copies. Control events change only the copies: the paper and
 * orientation controls update the page settings, the margin boxes convert typed text to hundredths
 * of an inch on validation, and the header and footer come from preset lists rebuilt for each
 * document or from a customize dialog. The OK button writes everything back through SetUpDocument,
 * while Cancel leaves the document as it was. Two flags keep handlers from acting while the fields
 * are being refreshed, so filling the controls cannot overwrite the values they display.
 */
namespace ILOG.Views.Windows.Forms.Printing {

  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Collections;
  using System.Drawing.Printing;
  using System.Windows.Forms;
  using System.Globalization;
  using System.Security.Permissions;

  using ILOG.Views.Internal;

  /// <include file='CodeDoc/DocPageSetupDialog.xml' path='doc/member[@name="T:ILOG.Views.Printing.DocumentPageSetupDialog"]/*' />
  [Designer("ILOG.Views.Windows.Forms.Design.DialogDesigner")]
  [Description("Displays a dialog box that allows the user to configure the printing of an ExtendedPrintDocument")]
  [DesignTimeVisible(true)]
  [UIPermission(SecurityAction.Assert, Unrestricted = true)]
  public class DocumentPageSetupDialog : Form {

    /// <summary>
    /// Source of the page-order preview images. Both UpdatePageSettingsField and
    /// PageOrderRadioButton_CheckedChanged index it by the order flag.
    /// </summary>
    private ImageList _pageOrderImageList;
    /// <summary>
    /// False while the paper lists are being bound and selected. The size and source handlers check
    /// it before writing to the local page settings.
    /// </summary>
    private bool _areCombosInitialized;

    private IContainer components;
    private GroupBox _paperGroupBox;
    private Label _sizeLabel;
    private Label _sourceLlabel;
    private GroupBox _orientationGroupBox;
    private RadioButton _portraitRadioButton;
    private RadioButton _landscapeRadioButton;
    private GroupBox _marginGroupBox;
    private ComboBox _sourceComboBox;
    private ComboBox _sizeComboBox;
    private TextBox _leftMarginTextBox;
    private TextBox _rightMarginTextBox;
    private TextBox _topMarginTextBox;
    private TextBox _bottomMarginTextBox;
    private GroupBox _pageOrderGroupBox;
    private PictureBox _pageOrderPictureBox;
    private RadioButton _pageOrderOverRadioButton;
    private RadioButton _pageOrderDownRadioButton;
    private GroupBox _headerGroupBox;
    private Button _headerCustomButton;
    private ComboBox _headerComboBox;
    private Panel _headerPanel;
    private GroupBox _footerGroupBox;
    private Panel _footerPanel;
    private Button _footerCustomButton;
    private ComboBox _footerComboBox;
    private Label _bottomLabel;
    private Label _rightLabel;
    private Label _topLabel;
    private Label _leftLabel;
    private HelpProvider helpProvider;

    /// <summary>
    /// Backing field of Document. The paint handlers test it directly, so nothing is drawn before a
    /// document is assigned.
    /// </summary>
    private ExtendedPrintDocument _document;
    /// <summary>
    /// Working copies of the document's header, footer, page order and page settings. A null header
    /// or footer means none is printed.
    /// </summary>
    private Header _localHeader;
    private Footer _localFooter;
    private bool _localIsOverThenDownOrder;
    private PageSettings _localPageSettings;
    /// <summary>
    /// Records that the working copies have been built, so a later Load can tell whether Initialize
    /// still has to run.
    /// </summary>
    private bool _isInitialized;
    /// <summary>
    /// True while UpdateFields runs. The header combo handler checks it to ignore the change events
    /// raised by that refresh.
    /// </summary>
    private bool _updatingFields;
    /// <summary>
    /// Decides whether the page-order group and its controls are shown. It defaults to true and is
    /// applied on each field refresh.
    /// </summary>
    private bool _isPageOrderVisible = true;
    private Button _CancelButton;
    /// <summary>
    /// Preset lists that run parallel to the combo items: combo index i selects element i here.
    /// Both lists and both combos are rebuilt on every header and footer refresh.
    /// </summary>
    private ArrayList _defaultFooters = new ArrayList();
    private ArrayList _defaultHeaders = new ArrayList();
    /// <summary>
    /// Display text for the no-header or no-footer entry. It is loaded once from resources and
    /// shared by all instances.
    /// </summary>
    private static readonly String NONE = ViewsResourceManager.GetString("Printing.none");
    protected TabControl tabControl;
    private TabPage pageTab;
    private TabPage headerFooterTab;
    private Button _OKButton;

    /// <include file='CodeDoc/DocPageSetupDialog.xml' path='doc/member[@name="M:ILOG.Views.Printing.DocumentPageSetupDialog.#ctor"]/*' />
    public DocumentPageSetupDialog() : base() {
      // InitializeComponent applies the resources first, so the margin group's localized text
      // exists before the placeholder below is replaced.
      InitializeComponent();
      this.Name = string.Empty;
      RegionInfo reg =
        new RegionInfo(CultureInfo.CurrentCulture.LCID);
      // If the resource text has no %s, Replace returns it unchanged and no unit is shown.
      string marginText = _marginGroupBox.Text;
      // The unit name uses the same metric test as the margin conversions, so the label always
      // agrees with the numbers shown.
      _marginGroupBox.Text = marginText.Replace("%s", (reg.IsMetric) ? "mm" : "inches");
    }

    // Initialize the value of the headers combo box.
    private void InitHeaderCombo(ExtendedPrintDocument document) {
      // The shared list is cleared and refilled, so presets built for an earlier document are
      // dropped on each call.
      ArrayList tempArrayList = this._defaultHeaders;
      tempArrayList.Clear();
      String pageString = ViewsResourceManager.GetString("Printing.pageX");

      // Entry 0, the none choice, is an empty Header object rather than null. It is therefore
      // described through Header.ToString, and selecting it gives a non-null local header.
      tempArrayList.Add(new Header()); // none

      // Two presets are always present. Example: a document with a name and an author but no file
      // yields 1 + 2 + 3 + 2 = 8 entries.
      tempArrayList.Add(new Header(null, pageString, null));
      tempArrayList.Add(new Header(null, ViewsResourceManager.GetString("Printing.pageXofY"), null));
      // Presets that show the document name, file name or author are offered only when that value
      // is non-empty. Because of this, the list length varies from one document to another.
      if (document != null && document.DocumentName != null && document.DocumentName.Length > 0) {
        tempArrayList.Add(new Header(null, HeaderFooter.DocumentPattern, null));
        tempArrayList.Add(new Header(null, pageString, HeaderFooter.DocumentPattern));
        tempArrayList.Add(new Header(HeaderFooter.DocumentPattern, HeaderFooter.DatePattern, pageString));
      }
      if (document != null && document.File != null && document.File.Length > 0) {
        tempArrayList.Add(new Header(null, HeaderFooter.FileNamePattern, null));
        tempArrayList.Add(new Header(null, pageString, HeaderFooter.FileNamePattern));
        tempArrayList.Add(new Header(HeaderFooter.FileNamePattern, HeaderFooter.DatePattern, pageString));
      }
      if (document != null && document.Author != null && document.Author.Length > 0) {
        tempArrayList.Add(new Header(HeaderFooter.AuthorPattern, pageString, HeaderFooter.DatePattern));
        tempArrayList.Add(new Header(null, ViewsResourceManager.GetString("Printing.preparedBy"), pageString));
      } else {
        // Without an author, the last two presets pair the page number with the date, one on each
        // side.
        tempArrayList.Add(new Header(null, pageString, HeaderFooter.DatePattern));
        tempArrayList.Add(new Header(null, HeaderFooter.DatePattern, pageString));
      }

      // The combo items must stay in the same order as _defaultHeaders, because the selected index
      // is used to look up the preset.
      _headerComboBox.Items.Clear();
      foreach (Header h in tempArrayList) {
        _headerComboBox.Items.Add(h == null ? NONE : h.ToString(Document));
      }
    }

    // Initialize the value of the footers combo box.
    private void InitFooterCombo(ExtendedPrintDocument document) {
      // Builds the same presets as InitHeaderCombo, in the same order, as Footer objects. A given
      // index therefore means the same layout in both combos, apart from entry 0.
      ArrayList tempArrayList = this._defaultFooters;

      tempArrayList.Clear();
      string pageString = ViewsResourceManager.GetString("Printing.pageX");

      // Entry 0 stands for no footer. It is shown as NONE, and selecting it sets the local footer
      // to null.
      tempArrayList.Add(null); // none

      tempArrayList.Add(new Footer(null, pageString, null));
      tempArrayList.Add(new Footer(null, ViewsResourceManager.GetString("Printing.pageXofY"), null));
      if (document != null && document.DocumentName != null && document.DocumentName.Length > 0) {
        tempArrayList.Add(new Footer(null, HeaderFooter.DocumentPattern, null));
        tempArrayList.Add(new Footer(null, pageString, HeaderFooter.DocumentPattern));
        tempArrayList.Add(new Footer(HeaderFooter.DocumentPattern, HeaderFooter.DatePattern, pageString));
      }
      if (document != null && document.File != null && document.File.Length > 0) {
        tempArrayList.Add(new Footer(null, HeaderFooter.FileNamePattern, null));
        tempArrayList.Add(new Footer(null, pageString, HeaderFooter.FileNamePattern));
        tempArrayList.Add(new Footer(HeaderFooter.FileNamePattern, HeaderFooter.DatePattern, pageString));
      }
      if (document != null && document.Author != null && document.Author.Length > 0) {
        tempArrayList.Add(new Footer(HeaderFooter.AuthorPattern, pageString, HeaderFooter.DatePattern));
        tempArrayList.Add(new Footer(null, ViewsResourceManager.GetString("Printing.preparedBy"), pageString));
      } else {
        tempArrayList.Add(new Footer(null, pageString, HeaderFooter.DatePattern));
        tempArrayList.Add(new Footer(null, HeaderFooter.DatePattern, pageString));
      }

      // Refilling the items in list order keeps them aligned with _defaultFooters by index, which
      // UpdateWithLocalSettings depends on.
      _footerComboBox.Items.Clear();
      foreach (Footer f in tempArrayList) {
        _footerComboBox.Items.Add(f == null ? NONE : f.ToString(Document));
      }
    }

    /// <include file='CodeDoc/DocPageSetupDialog.xml' path='doc/member[@name="M:ILOG.Views.Printing.DocumentPageSetupDialog.Dispose(System.Boolean)"]/*' />
    protected override void Dispose(bool disposing) {
      // components owns the image list that InitializeComponent created with it. The child
      // controls are disposed by the base Form.
      if (disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <include file='CodeDoc/DocPageSetupDialog.xml' path='doc/member[@name="M:ILOG.Views.Printing.DocumentPageSetupDialog.InitializeComponent"]/*' />
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DocumentPageSetupDialog));
      this._paperGroupBox = new System.Windows.Forms.GroupBox();
      this._sourceComboBox = new System.Windows.Forms.ComboBox();
      this._sourceLlabel = new System.Windows.Forms.Label();
      this._sizeComboBox = new System.Windows.Forms.ComboBox();
      this._sizeLabel = new System.Windows.Forms.Label();
      this._CancelButton = new System.Windows.Forms.Button();
      this._pageOrderImageList = new System.Windows.Forms.ImageList(this.components);
      this.tabControl = new System.Windows.Forms.TabControl();
      this.pageTab = new System.Windows.Forms.TabPage();
      this._pageOrderGroupBox = new System.Windows.Forms.GroupBox();
      this._pageOrderPictureBox = new System.Windows.Forms.PictureBox();
      this._pageOrderOverRadioButton = new System.Windows.Forms.RadioButton();
      this._pageOrderDownRadioButton = new System.Windows.Forms.RadioButton();
      this._marginGroupBox = new System.Windows.Forms.GroupBox();
      this._bottomLabel = new System.Windows.Forms.Label();
      this._bottomMarginTextBox = new System.Windows.Forms.TextBox();
      this._topMarginTextBox = new System.Windows.Forms.TextBox();
      this._rightMarginTextBox = new System.Windows.Forms.TextBox();
      this._rightLabel = new System.Windows.Forms.Label();
      this._leftMarginTextBox = new System.Windows.Forms.TextBox();
      this._topLabel = new System.Windows.Forms.Label();
      this._leftLabel = new System.Windows.Forms.Label();
      this._orientationGroupBox = new System.Windows.Forms.GroupBox();
      this._landscapeRadioButton = new System.Windows.Forms.RadioButton();
      this._portraitRadioButton = new System.Windows.Forms.RadioButton();
      this.headerFooterTab = new System.Windows.Forms.TabPage();
      this._headerGroupBox = new System.Windows.Forms.GroupBox();
      this._headerCustomButton = new System.Windows.Forms.Button();
      this._headerComboBox = new System.Windows.Forms.ComboBox();
      this._headerPanel = new System.Windows.Forms.Panel();
      this._footerGroupBox = new System.Windows.Forms.GroupBox();
      this._footerPanel = new System.Windows.Forms.Panel();
      this._footerCustomButton = new System.Windows.Forms.Button();
      this._footerComboBox = new System.Windows.Forms.ComboBox();
      this._OKButton = new System.Windows.Forms.Button();
      this.helpProvider = new System.Windows.Forms.HelpProvider();
      this.tabControl.SuspendLayout();
      this.pageTab.SuspendLayout();
      this._pageOrderGroupBox.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this._pageOrderPictureBox)).BeginInit();
      this._marginGroupBox.SuspendLayout();
      this._orientationGroupBox.SuspendLayout();
      this._paperGroupBox.SuspendLayout();
      this.headerFooterTab.SuspendLayout();
      this._headerGroupBox.SuspendLayout();
      this._footerGroupBox.SuspendLayout();
      this.SuspendLayout();
      // 
      // _CancelButton
      // 
      this._CancelButton.AccessibleDescription = null;
      this._CancelButton.AccessibleName = null;
      resources.ApplyResources(this._CancelButton, "_CancelButton");
      this._CancelButton.BackgroundImage = null;
      this._CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this._CancelButton.Font = null;
      this.helpProvider.SetHelpKeyword(this._CancelButton, null);
      this.helpProvider.SetHelpNavigator(this._CancelButton, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_CancelButton.HelpNavigator"))));
      this.helpProvider.SetHelpString(this._CancelButton, resources.GetString("_CancelButton.HelpString"));
      this._CancelButton.Name = "_CancelButton";
      this.helpProvider.SetShowHelp(this._CancelButton, ((bool)(resources.GetObject("_CancelButton.ShowHelp"))));
      // 
      // _pageOrderImageList
      // 
      this._pageOrderImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_pageOrderImageList.ImageStream")));
      this._pageOrderImageList.TransparentColor = System.Drawing.Color.Transparent;
      this._pageOrderImageList.Images.SetKeyName(0, "");
      this._pageOrderImageList.Images.SetKeyName(1, "");
      // 
      // tabControl
      // 
      this.tabControl.AccessibleDescription = null;
      this.tabControl.AccessibleName = null;
      resources.ApplyResources(this.tabControl, "tabControl");
      this.tabControl.BackgroundImage = null;
      this.tabControl.Controls.Add(this.pageTab);
      this.tabControl.Controls.Add(this.headerFooterTab);
      this.tabControl.Font = null;
      this.helpProvider.SetHelpKeyword(this.tabControl, null);
      this.helpProvider.SetHelpNavigator(this.tabControl, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("tabControl.HelpNavigator"))));
      this.helpProvider.SetHelpString(this.tabControl, null);
      this.tabControl.Name = "tabControl";
      this.tabControl.SelectedIndex = 0;
      this.helpProvider.SetShowHelp(this.tabControl, ((bool)(resources.GetObject("tabControl.ShowHelp"))));
      // 
      // pageTab
      // 
      this.pageTab.AccessibleDescription = null;
      this.pageTab.AccessibleName = null;
      resources.ApplyResources(this.pageTab, "pageTab");
      this.pageTab.BackgroundImage = null;
      this.pageTab.Controls.Add(this._pageOrderGroupBox);
      this.pageTab.Controls.Add(this._marginGroupBox);
      this.pageTab.Controls.Add(this._orientationGroupBox);
      this.pageTab.Controls.Add(this._paperGroupBox);
      this.pageTab.Font = null;
      this.helpProvider.SetHelpKeyword(this.pageTab, null);
      this.helpProvider.SetHelpNavigator(this.pageTab, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("pageTab.HelpNavigator"))));
      this.helpProvider.SetHelpString(this.pageTab, null);
      this.pageTab.Name = "pageTab";
      this.helpProvider.SetShowHelp(this.pageTab, ((bool)(resources.GetObject("pageTab.ShowHelp"))));
      this.pageTab.UseVisualStyleBackColor = true;
      // 
      // _pageOrderGroupBox
      // 
      this._pageOrderGroupBox.AccessibleDescription = null;
      this._pageOrderGroupBox.AccessibleName = null;
      resources.ApplyResources(this._pageOrderGroupBox, "_pageOrderGroupBox");
      this._pageOrderGroupBox.BackColor = System.Drawing.Color.Transparent;
      this._pageOrderGroupBox.BackgroundImage = null;
      this._pageOrderGroupBox.Controls.Add(this._pageOrderPictureBox);
      this._pageOrderGroupBox.Controls.Add(this._pageOrderOverRadioButton);
      this._pageOrderGroupBox.Controls.Add(this._pageOrderDownRadioButton);
      this._pageOrderGroupBox.Font = null;
      this.helpProvider.SetHelpKeyword(this._pageOrderGroupBox, null);
      this.helpProvider.SetHelpNavigator(this._pageOrderGroupBox, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_pageOrderGroupBox.HelpNavigator"))));
      this.helpProvider.SetHelpString(this._pageOrderGroupBox, null);
      this._pageOrderGroupBox.Name = "_pageOrderGroupBox";
      this.helpProvider.SetShowHelp(this._pageOrderGroupBox, ((bool)(resources.GetObject("_pageOrderGroupBox.ShowHelp"))));
      this._pageOrderGroupBox.TabStop = false;
      // 
      // _pageOrderPictureBox
      // 
      this._pageOrderPictureBox.AccessibleDescription = null;
      this._pageOrderPictureBox.AccessibleName = null;
      resources.ApplyResources(this._pageOrderPictureBox, "_pageOrderPictureBox");
      this._pageOrderPictureBox.BackgroundImage = null;
      this._pageOrderPictureBox.Font = null;
      this.helpProvider.SetHelpKeyword(this._pageOrderPictureBox, null);
      this.helpProvider.SetHelpNavigator(this._pageOrderPictureBox, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_pageOrderPictureBox.HelpNavigator"))));
      this.helpProvider.SetHelpString(this._pageOrderPictureBox, null);
      this._pageOrderPictureBox.ImageLocation = null;
      this._pageOrderPictureBox.Name = "_pageOrderPictureBox";
      this.helpProvider.SetShowHelp(this._pageOrderPictureBox, ((bool)(resources.GetObject("_pageOrderPictureBox.ShowHelp"))));
      this._pageOrderPictureBox.TabStop = false;
      // 
      // _pageOrderOverRadioButton
      // 
      this._pageOrderOverRadioButton.AccessibleDescription = null;
      this._pageOrderOverRadioButton.AccessibleName = null;
      resources.ApplyResources(this._pageOrderOverRadioButton, "_pageOrderOverRadioButton");
      this._pageOrderOverRadioButton.BackColor = System.Drawing.Color.Transparent;
      this._pageOrderOverRadioButton.BackgroundImage = null;
      this._pageOrderOverRadioButton.Checked = true;
      this._pageOrderOverRadioButton.Font = null;
      this.helpProvider.SetHelpKeyword(this._pageOrderOverRadioButton, resources.GetString("_pageOrderOverRadioButton.HelpKeyword"));
      this.helpProvider.SetHelpNavigator(this._pageOrderOverRadioButton, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_pageOrderOverRadioButton.HelpNavigator"))));
      this.helpProvider.SetHelpString(this._pageOrderOverRadioButton, resources.GetString("_pageOrderOverRadioButton.HelpString"));
      this._pageOrderOverRadioButton.Name = "_pageOrderOverRadioButton";
      this.helpProvider.SetShowHelp(this._pageOrderOverRadioButton, ((bool)(resources.GetObject("_pageOrderOverRadioButton.ShowHelp"))));
      this._pageOrderOverRadioButton.TabStop = true;
      this._pageOrderOverRadioButton.UseVisualStyleBackColor = false;
      this._pageOrderOverRadioButton.CheckedChanged += new System.EventHandler(this.PageOrderRadioButton_CheckedChanged);
      // 
      // _pageOrderDownRadioButton
      // 
      this._pageOrderDownRadioButton.AccessibleDescription = null;
      this._pageOrderDownRadioButton.AccessibleName = null;
      resources.ApplyResources(this._pageOrderDownRadioButton, "_pageOrderDownRadioButton");
      this._pageOrderDownRadioButton.BackColor = System.Drawing.Color.Transparent;
      this._pageOrderDownRadioButton.BackgroundImage = null;
      this._pageOrderDownRadioButton.Font = null;
      this.helpProvider.SetHelpKeyword(this._pageOrderDownRadioButton, resources.GetString("_pageOrderDownRadioButton.HelpKeyword"));
      this.helpProvider.SetHelpNavigator(this._pageOrderDownRadioButton, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_pageOrderDownRadioButton.HelpNavigator"))));
      this.helpProvider.SetHelpString(this._pageOrderDownRadioButton, resources.GetString("_pageOrderDownRadioButton.HelpString"));
      this._pageOrderDownRadioButton.Name = "_pageOrderDownRadioButton";
      this.helpProvider.SetShowHelp(this._pageOrderDownRadioButton, ((bool)(resources.GetObject("_pageOrderDownRadioButton.ShowHelp"))));
      this._pageOrderDownRadioButton.UseVisualStyleBackColor = false;
      this._pageOrderDownRadioButton.CheckedChanged += new System.EventHandler(this.PageOrderRadioButton_CheckedChanged);
      // 
      // _marginGroupBox
      // 
      this._marginGroupBox.AccessibleDescription = null;
      this._marginGroupBox.AccessibleName = null;
      resources.ApplyResources(this._marginGroupBox, "_marginGroupBox");
      this._marginGroupBox.BackColor = System.Drawing.Color.Transparent;
      this._marginGroupBox.BackgroundImage = null;
      this._marginGroupBox.Controls.Add(this._bottomLabel);
      this._marginGroupBox.Controls.Add(this._bottomMarginTextBox);
      this._marginGroupBox.Controls.Add(this._topMarginTextBox);
      this._marginGroupBox.Controls.Add(this._rightMarginTextBox);
      this._marginGroupBox.Controls.Add(this._rightLabel);
      this._marginGroupBox.Controls.Add(this._leftMarginTextBox);
      this._marginGroupBox.Controls.Add(this._topLabel);
      this._marginGroupBox.Controls.Add(this._leftLabel);
      this._marginGroupBox.Font = null;
      this.helpProvider.SetHelpKeyword(this._marginGroupBox, null);
      this.helpProvider.SetHelpNavigator(this._marginGroupBox, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_marginGroupBox.HelpNavigator"))));
      this.helpProvider.SetHelpString(this._marginGroupBox, null);
      this._marginGroupBox.Name = "_marginGroupBox";
      this.helpProvider.SetShowHelp(this._marginGroupBox, ((bool)(resources.GetObject("_marginGroupBox.ShowHelp"))));
      this._marginGroupBox.TabStop = false;
      // 
      // _bottomLabel
      // 
      this._bottomLabel.AccessibleDescription = null;
      this._bottomLabel.AccessibleName = null;
      resources.ApplyResources(this._bottomLabel, "_bottomLabel");
      this._bottomLabel.BackColor = System.Drawing.Color.Transparent;
      this._bottomLabel.Font = null;
      this.helpProvider.SetHelpKeyword(this._bottomLabel, null);
      this.helpProvider.SetHelpNavigator(this._bottomLabel, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_bottomLabel.HelpNavigator"))));
      this.helpProvider.SetHelpString(this._bottomLabel, null);
      this._bottomLabel.Name = "_bottomLabel";
      this.helpProvider.SetShowHelp(this._bottomLabel, ((bool)(resources.GetObject("_bottomLabel.ShowHelp"))));
      // 
      // _bottomMarginTextBox
      // 
      this._bottomMarginTextBox.AccessibleDescription = null;
      this._bottomMarginTextBox.AccessibleName = null;
      resources.ApplyResources(this._bottomMarginTextBox, "_bottomMarginTextBox");
      this._bottomMarginTextBox.BackgroundImage = null;
      this._bottomMarginTextBox.Font = null;
      this.helpProvider.SetHelpKeyword(this._bottomMarginTextBox, null);
      this.helpProvider.SetHelpNavigator(this._bottomMarginTextBox, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_bottomMarginTextBox.HelpNavigator"))));
      this.helpProvider.SetHelpString(this._bottomMarginTextBox, resources.GetString("_bottomMarginTextBox.HelpString"));
      this._bottomMarginTextBox.Name = "_bottomMarginTextBox";
      this.helpProvider.SetShowHelp(this._bottomMarginTextBox, ((bool)(resources.GetObject("_bottomMarginTextBox.ShowHelp"))));
      this._bottomMarginTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.MarginsTextBox_OnKeyPress);
      this._bottomMarginTextBox.Validated += new System.EventHandler(this.BottomMarginTextBox_Validated);
      // 
      // _topMarginTextBox
      // 
      this._topMarginTextBox.AccessibleDescription = null;
      this._topMarginTextBox.AccessibleName = null;
      resources.ApplyResources(this._topMarginTextBox, "_topMarginTextBox");
      this._topMarginTextBox.BackgroundImage = null;
      this._topMarginTextBox.Font = null;
      this.helpProvider.SetHelpKeyword(this._topMarginTextBox, null);
      this.helpProvider.SetHelpNavigator(this._topMarginTextBox, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_topMarginTextBox.HelpNavigator"))));
      this.helpProvider.SetHelpString(this._topMarginTextBox, resources.GetString("_topMarginTextBox.HelpString"));
      this._topMarginTextBox.Name = "_topMarginTextBox";
      this.helpProvider.SetShowHelp(this._topMarginTextBox, ((bool)(resources.GetObject("_topMarginTextBox.ShowHelp"))));
      this._topMarginTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.MarginsTextBox_OnKeyPress);
      this._topMarginTextBox.Validated += new System.EventHandler(this.TopMarginTextBox_Validated);
      // 
      // _rightMarginTextBox
      // 
      this._rightMarginTextBox.AccessibleDescription = null;
      this._rightMarginTextBox.AccessibleName = null;
      resources.ApplyResources(this._rightMarginTextBox, "_rightMarginTextBox");
      this._rightMarginTextBox.BackgroundImage = null;
      this._rightMarginTextBox.Font = null;
      this.helpProvider.SetHelpKeyword(this._rightMarginTextBox, null);
      this.helpProvider.SetHelpNavigator(this._rightMarginTextBox, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_rightMarginTextBox.HelpNavigator"))));
      this.helpProvider.SetHelpString(this._rightMarginTextBox, resources.GetString("_rightMarginTextBox.HelpString"));
      this._rightMarginTextBox.Name = "_rightMarginTextBox";
      this.helpProvider.SetShowHelp(this._rightMarginTextBox, ((bool)(resources.GetObject("_rightMarginTextBox.ShowHelp"))));
      this._rightMarginTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.MarginsTextBox_OnKeyPress);
      this._rightMarginTextBox.Validated += new System.EventHandler(this.RightMarginTextBox_Validated);
      // 
      // _rightLabel
      // 
      this._rightLabel.AccessibleDescription = null;
      this._rightLabel.AccessibleName = null;
      resources.ApplyResources(this._rightLabel, "_rightLabel");
      this._rightLabel.BackColor = System.Drawing.Color.Transparent;
      this._rightLabel.Font = null;
      this.helpProvider.SetHelpKeyword(this._rightLabel, null);
      this.helpProvider.SetHelpNavigator(this._rightLabel, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_rightLabel.HelpNavigator"))));
      this.helpProvider.SetHelpString(this._rightLabel, null);
      this._rightLabel.Name = "_rightLabel";
      this.helpProvider.SetShowHelp(this._rightLabel, ((bool)(resources.GetObject("_rightLabel.ShowHelp"))));
      // 
      // _leftMarginTextBox
      // 
      this._leftMarginTextBox.AccessibleDescription = null;
      this._leftMarginTextBox.AccessibleName = null;
      resources.ApplyResources(this._leftMarginTextBox, "_leftMarginTextBox");
      this._leftMarginTextBox.BackgroundImage = null;
      this._leftMarginTextBox.Font = null;
      this.helpProvider.SetHelpKeyword(this._leftMarginTextBox, null);
      this.helpProvider.SetHelpNavigator(this._leftMarginTextBox, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_leftMarginTextBox.HelpNavigator"))));
      this.helpProvider.SetHelpString(this._leftMarginTextBox, resources.GetString("_leftMarginTextBox.HelpString"));
      this._leftMarginTextBox.Name = "_leftMarginTextBox";
      this.helpProvider.SetShowHelp(this._leftMarginTextBox, ((bool)(resources.GetObject("_leftMarginTextBox.ShowHelp"))));
      this._leftMarginTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.MarginsTextBox_OnKeyPress);
      this._leftMarginTextBox.Validated += new System.EventHandler(this.LeftMarginTextBox_Validated);
      // 
      // _topLabel
      // 
      this._topLabel.AccessibleDescription = null;
      this._topLabel.AccessibleName = null;
      resources.ApplyResources(this._topLabel, "_topLabel");
      this._topLabel.BackColor = System.Drawing.Color.Transparent;
      this._topLabel.Font = null;
      this.helpProvider.SetHelpKeyword(this._topLabel, null);
      this.helpProvider.SetHelpNavigator(this._topLabel, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_topLabel.HelpNavigator"))));
      this.helpProvider.SetHelpString(this._topLabel, null);
      this._topLabel.Name = "_topLabel";
      this.helpProvider.SetShowHelp(this._topLabel, ((bool)(resources.GetObject("_topLabel.ShowHelp"))));
      // 
      // _leftLabel
      // 
      this._leftLabel.AccessibleDescription = null;
      this._leftLabel.AccessibleName = null;
      resources.ApplyResources(this._leftLabel, "_leftLabel");
      this._leftLabel.BackColor = System.Drawing.Color.Transparent;
      this._leftLabel.Font = null;
      this.helpProvider.SetHelpKeyword(this._leftLabel, null);
      this.helpProvider.SetHelpNavigator(this._leftLabel, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_leftLabel.HelpNavigator"))));
      this.helpProvider.SetHelpString(this._leftLabel, null);
      this._leftLabel.Name = "_leftLabel";
      this.helpProvider.SetShowHelp(this._leftLabel, ((bool)(resources.GetObject("_leftLabel.ShowHelp"))));
      // 
      // _orientationGroupBox
      // 
      this._orientationGroupBox.AccessibleDescription = null;
      this._orientationGroupBox.AccessibleName = null;
      resources.ApplyResources(this._orientationGroupBox, "_orientationGroupBox");
      this._orientationGroupBox.BackColor = System.Drawing.Color.Transparent;
      this._orientationGroupBox.BackgroundImage = null;
      this._orientationGroupBox.Controls.Add(this._landscapeRadioButton);
      this._orientationGroupBox.Controls.Add(this._portraitRadioButton);
      this._orientationGroupBox.Font = null;
      this.helpProvider.SetHelpKeyword(this._orientationGroupBox, null);
      this.helpProvider.SetHelpNavigator(this._orientationGroupBox, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_orientationGroupBox.HelpNavigator"))));
      this.helpProvider.SetHelpString(this._orientationGroupBox, null);
      this._orientationGroupBox.Name = "_orientationGroupBox";
      this.helpProvider.SetShowHelp(this._orientationGroupBox, ((bool)(resources.GetObject("_orientationGroupBox.ShowHelp"))));
      this._orientationGroupBox.TabStop = false;
      // 
      // _landscapeRadioButton
      // 
      this._landscapeRadioButton.AccessibleDescription = null;
      this._landscapeRadioButton.AccessibleName = null;
      resources.ApplyResources(this._landscapeRadioButton, "_landscapeRadioButton");
      this._landscapeRadioButton.BackColor = System.Drawing.Color.Transparent;
      this._landscapeRadioButton.BackgroundImage = null;
      this._landscapeRadioButton.Font = null;
      this.helpProvider.SetHelpKeyword(this._landscapeRadioButton, null);
      this.helpProvider.SetHelpNavigator(this._landscapeRadioButton, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_landscapeRadioButton.HelpNavigator"))));
      this.helpProvider.SetHelpString(this._landscapeRadioButton, resources.GetString("_landscapeRadioButton.HelpString"));
      this._landscapeRadioButton.Name = "_landscapeRadioButton";
      this.helpProvider.SetShowHelp(this._landscapeRadioButton, ((bool)(resources.GetObject("_landscapeRadioButton.ShowHelp"))));
      this._landscapeRadioButton.UseVisualStyleBackColor = false;
      this._landscapeRadioButton.CheckedChanged += new System.EventHandler(this.OrientationRadioButton_CheckedChanged);
      // 
      // _portraitRadioButton
      // 
      this._portraitRadioButton.AccessibleDescription = null;
      this._portraitRadioButton.AccessibleName = null;
      resources.ApplyResources(this._portraitRadioButton, "_portraitRadioButton");
      this._portraitRadioButton.BackColor = System.Drawing.Color.Transparent;
      this._portraitRadioButton.BackgroundImage = null;
      this._portraitRadioButton.Checked = true;
      this._portraitRadioButton.Font = null;
      this.helpProvider.SetHelpKeyword(this._portraitRadioButton, null);
      this.helpProvider.SetHelpNavigator(this._portraitRadioButton, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_portraitRadioButton.HelpNavigator"))));
      this.helpProvider.SetHelpString(this._portraitRadioButton, resources.GetString("_portraitRadioButton.HelpString"));
      this._portraitRadioButton.Name = "_portraitRadioButton";
      this.helpProvider.SetShowHelp(this._portraitRadioButton, ((bool)(resources.GetObject("_portraitRadioButton.ShowHelp"))));
      this._portraitRadioButton.TabStop = true;
      this._portraitRadioButton.UseVisualStyleBackColor = false;
      this._portraitRadioButton.CheckedChanged += new System.EventHandler(this.OrientationRadioButton_CheckedChanged);
      // 
      // _paperGroupBox
      // 
      this._paperGroupBox.AccessibleDescription = null;
      this._paperGroupBox.AccessibleName = null;
      resources.ApplyResources(this._paperGroupBox, "_paperGroupBox");
      this._paperGroupBox.BackColor = System.Drawing.Color.Transparent;
      this._paperGroupBox.BackgroundImage = null;
      this._paperGroupBox.Controls.Add(this._sourceComboBox);
      this._paperGroupBox.Controls.Add(this._sourceLlabel);
      this._paperGroupBox.Controls.Add(this._sizeComboBox);
      this._paperGroupBox.Controls.Add(this._sizeLabel);
      this._paperGroupBox.Font = null;
      this.helpProvider.SetHelpKeyword(this._paperGroupBox, null);
      this.helpProvider.SetHelpNavigator(this._paperGroupBox, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_paperGroupBox.HelpNavigator"))));
      this.helpProvider.SetHelpString(this._paperGroupBox, null);
      this._paperGroupBox.Name = "_paperGroupBox";
      this.helpProvider.SetShowHelp(this._paperGroupBox, ((bool)(resources.GetObject("_paperGroupBox.ShowHelp"))));
      this._paperGroupBox.TabStop = false;
      // 
      // _sourceComboBox
      // 
      this._sourceComboBox.AccessibleDescription = null;
      this._sourceComboBox.AccessibleName = null;
      resources.ApplyResources(this._sourceComboBox, "_sourceComboBox");
      this._sourceComboBox.BackgroundImage = null;
      this._sourceComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this._sourceComboBox.Font = null;
      this.helpProvider.SetHelpKeyword(this._sourceComboBox, null);
      this.helpProvider.SetHelpNavigator(this._sourceComboBox, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_sourceComboBox.HelpNavigator"))));
      this.helpProvider.SetHelpString(this._sourceComboBox, resources.GetString("_sourceComboBox.HelpString"));
      this._sourceComboBox.Name = "_sourceComboBox";
      this.helpProvider.SetShowHelp(this._sourceComboBox, ((bool)(resources.GetObject("_sourceComboBox.ShowHelp"))));
      this._sourceComboBox.SelectedIndexChanged += new System.EventHandler(this.SourceComboBox_SelectedIndexChanged);
      // 
      // _sourceLlabel
      // 
      this._sourceLlabel.AccessibleDescription = null;
      this._sourceLlabel.AccessibleName = null;
      resources.ApplyResources(this._sourceLlabel, "_sourceLlabel");
      this._sourceLlabel.BackColor = System.Drawing.Color.Transparent;
      this._sourceLlabel.Font = null;
      this.helpProvider.SetHelpKeyword(this._sourceLlabel, null);
      this.helpProvider.SetHelpNavigator(this._sourceLlabel, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_sourceLlabel.HelpNavigator"))));
      this.helpProvider.SetHelpString(this._sourceLlabel, null);
      this._sourceLlabel.Name = "_sourceLlabel";
      this.helpProvider.SetShowHelp(this._sourceLlabel, ((bool)(resources.GetObject("_sourceLlabel.ShowHelp"))));
      // 
      // _sizeComboBox
      // 
      this._sizeComboBox.AccessibleDescription = null;
      this._sizeComboBox.AccessibleName = null;
      resources.ApplyResources(this._sizeComboBox, "_sizeComboBox");
      this._sizeComboBox.BackgroundImage = null;
      this._sizeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this._sizeComboBox.Font = null;
      this.helpProvider.SetHelpKeyword(this._sizeComboBox, null);
      this.helpProvider.SetHelpNavigator(this._sizeComboBox, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_sizeComboBox.HelpNavigator"))));
      this.helpProvider.SetHelpString(this._sizeComboBox, resources.GetString("_sizeComboBox.HelpString"));
      this._sizeComboBox.Name = "_sizeComboBox";
      this.helpProvider.SetShowHelp(this._sizeComboBox, ((bool)(resources.GetObject("_sizeComboBox.ShowHelp"))));
      this._sizeComboBox.SelectedIndexChanged += new System.EventHandler(this.SizeComboBox_SelectedIndexChanged);
      // 
      // _sizeLabel
      // 
      this._sizeLabel.AccessibleDescription = null;
      this._sizeLabel.AccessibleName = null;
      resources.ApplyResources(this._sizeLabel, "_sizeLabel");
      this._sizeLabel.BackColor = System.Drawing.Color.Transparent;
      this._sizeLabel.Font = null;
      this.helpProvider.SetHelpKeyword(this._sizeLabel, null);
      this.helpProvider.SetHelpNavigator(this._sizeLabel, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_sizeLabel.HelpNavigator"))));
      this.helpProvider.SetHelpString(this._sizeLabel, null);
      this._sizeLabel.Name = "_sizeLabel";
      this.helpProvider.SetShowHelp(this._sizeLabel, ((bool)(resources.GetObject("_sizeLabel.ShowHelp"))));
      // 
      // headerFooterTab
      // 
      this.headerFooterTab.AccessibleDescription = null;
      this.headerFooterTab.AccessibleName = null;
      resources.ApplyResources(this.headerFooterTab, "headerFooterTab");
      this.headerFooterTab.BackgroundImage = null;
      this.headerFooterTab.Controls.Add(this._headerGroupBox);
      this.headerFooterTab.Controls.Add(this._footerGroupBox);
      this.headerFooterTab.Font = null;
      this.helpProvider.SetHelpKeyword(this.headerFooterTab, null);
      this.helpProvider.SetHelpNavigator(this.headerFooterTab, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("headerFooterTab.HelpNavigator"))));
      this.helpProvider.SetHelpString(this.headerFooterTab, null);
      this.headerFooterTab.Name = "headerFooterTab";
      this.helpProvider.SetShowHelp(this.headerFooterTab, ((bool)(resources.GetObject("headerFooterTab.ShowHelp"))));
      this.headerFooterTab.UseVisualStyleBackColor = true;
      // 
      // _headerGroupBox
      // 
      this._headerGroupBox.AccessibleDescription = null;
      this._headerGroupBox.AccessibleName = null;
      resources.ApplyResources(this._headerGroupBox, "_headerGroupBox");
      this._headerGroupBox.BackColor = System.Drawing.Color.Transparent;
      this._headerGroupBox.BackgroundImage = null;
      this._headerGroupBox.Controls.Add(this._headerCustomButton);
      this._headerGroupBox.Controls.Add(this._headerComboBox);
      this._headerGroupBox.Controls.Add(this._headerPanel);
      this._headerGroupBox.Font = null;
      this.helpProvider.SetHelpKeyword(this._headerGroupBox, null);
      this.helpProvider.SetHelpNavigator(this._headerGroupBox, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_headerGroupBox.HelpNavigator"))));
      this.helpProvider.SetHelpString(this._headerGroupBox, null);
      this._headerGroupBox.Name = "_headerGroupBox";
      this.helpProvider.SetShowHelp(this._headerGroupBox, ((bool)(resources.GetObject("_headerGroupBox.ShowHelp"))));
      this._headerGroupBox.TabStop = false;
      // 
      // _headerCustomButton
      // 
      this._headerCustomButton.AccessibleDescription = null;
      this._headerCustomButton.AccessibleName = null;
      resources.ApplyResources(this._headerCustomButton, "_headerCustomButton");
      this._headerCustomButton.BackgroundImage = null;
      this._headerCustomButton.Font = null;
      this.helpProvider.SetHelpKeyword(this._headerCustomButton, null);
      this.helpProvider.SetHelpNavigator(this._headerCustomButton, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_headerCustomButton.HelpNavigator"))));
      this.helpProvider.SetHelpString(this._headerCustomButton, resources.GetString("_headerCustomButton.HelpString"));
      this._headerCustomButton.Name = "_headerCustomButton";
      this.helpProvider.SetShowHelp(this._headerCustomButton, ((bool)(resources.GetObject("_headerCustomButton.ShowHelp"))));
      this._headerCustomButton.Click += new System.EventHandler(this.HeaderCustomButton_Click);
      // 
      // _headerComboBox
      // 
      this._headerComboBox.AccessibleDescription = null;
      this._headerComboBox.AccessibleName = null;
      resources.ApplyResources(this._headerComboBox, "_headerComboBox");
      this._headerComboBox.BackgroundImage = null;
      this._headerComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this._headerComboBox.Font = null;
      this.helpProvider.SetHelpKeyword(this._headerComboBox, null);
      this.helpProvider.SetHelpNavigator(this._headerComboBox, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_headerComboBox.HelpNavigator"))));
      this.helpProvider.SetHelpString(this._headerComboBox, resources.GetString("_headerComboBox.HelpString"));
      this._headerComboBox.Name = "_headerComboBox";
      this.helpProvider.SetShowHelp(this._headerComboBox, ((bool)(resources.GetObject("_headerComboBox.ShowHelp"))));
      this._headerComboBox.SelectedIndexChanged += new System.EventHandler(this.HeaderComboBox_SelectedIndexChanged);
      this._headerComboBox.SelectedValueChanged += new System.EventHandler(this.HeaderComboBox_SelectedIndexChanged);
      // 
      // _headerPanel
      // 
      this._headerPanel.AccessibleDescription = null;
      this._headerPanel.AccessibleName = null;
      resources.ApplyResources(this._headerPanel, "_headerPanel");
      this._headerPanel.BackColor = System.Drawing.SystemColors.Window;
      this._headerPanel.BackgroundImage = null;
      this._headerPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this._headerPanel.Font = null;
      this.helpProvider.SetHelpKeyword(this._headerPanel, null);
      this.helpProvider.SetHelpNavigator(this._headerPanel, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_headerPanel.HelpNavigator"))));
      this.helpProvider.SetHelpString(this._headerPanel, resources.GetString("_headerPanel.HelpString"));
      this._headerPanel.Name = "_headerPanel";
      this.helpProvider.SetShowHelp(this._headerPanel, ((bool)(resources.GetObject("_headerPanel.ShowHelp"))));
      this._headerPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.HeaderPanel_Paint);
      // 
      // _footerGroupBox
      // 
      this._footerGroupBox.AccessibleDescription = null;
      this._footerGroupBox.AccessibleName = null;
      resources.ApplyResources(this._footerGroupBox, "_footerGroupBox");
      this._footerGroupBox.BackColor = System.Drawing.Color.Transparent;
      this._footerGroupBox.BackgroundImage = null;
      this._footerGroupBox.Controls.Add(this._footerPanel);
      this._footerGroupBox.Controls.Add(this._footerCustomButton);
      this._footerGroupBox.Controls.Add(this._footerComboBox);
      this._footerGroupBox.Font = null;
      this.helpProvider.SetHelpKeyword(this._footerGroupBox, null);
      this.helpProvider.SetHelpNavigator(this._footerGroupBox, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_footerGroupBox.HelpNavigator"))));
      this.helpProvider.SetHelpString(this._footerGroupBox, null);
      this._footerGroupBox.Name = "_footerGroupBox";
      this.helpProvider.SetShowHelp(this._footerGroupBox, ((bool)(resources.GetObject("_footerGroupBox.ShowHelp"))));
      this._footerGroupBox.TabStop = false;
      // 
      // _footerPanel
      // 
      this._footerPanel.AccessibleDescription = null;
      this._footerPanel.AccessibleName = null;
      resources.ApplyResources(this._footerPanel, "_footerPanel");
      this._footerPanel.BackColor = System.Drawing.SystemColors.Window;
      this._footerPanel.BackgroundImage = null;
      this._footerPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this._footerPanel.Font = null;
      this.helpProvider.SetHelpKeyword(this._footerPanel, null);
      this.helpProvider.SetHelpNavigator(this._footerPanel, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_footerPanel.HelpNavigator"))));
      this.helpProvider.SetHelpString(this._footerPanel, resources.GetString("_footerPanel.HelpString"));
      this._footerPanel.Name = "_footerPanel";
      this.helpProvider.SetShowHelp(this._footerPanel, ((bool)(resources.GetObject("_footerPanel.ShowHelp"))));
      this._footerPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.FooterPanel_Paint);
      // 
      // _footerCustomButton
      // 
      this._footerCustomButton.AccessibleDescription = null;
      this._footerCustomButton.AccessibleName = null;
      resources.ApplyResources(this._footerCustomButton, "_footerCustomButton");
      this._footerCustomButton.BackgroundImage = null;
      this._footerCustomButton.Font = null;
      this.helpProvider.SetHelpKeyword(this._footerCustomButton, null);
      this.helpProvider.SetHelpNavigator(this._footerCustomButton, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_footerCustomButton.HelpNavigator"))));
      this.helpProvider.SetHelpString(this._footerCustomButton, resources.GetString("_footerCustomButton.HelpString"));
      this._footerCustomButton.Name = "_footerCustomButton";
      this.helpProvider.SetShowHelp(this._footerCustomButton, ((bool)(resources.GetObject("_footerCustomButton.ShowHelp"))));
      this._footerCustomButton.Click += new System.EventHandler(this.FooterCustomButton_Click);
      // 
      // _footerComboBox
      // 
      this._footerComboBox.AccessibleDescription = null;
      this._footerComboBox.AccessibleName = null;
      resources.ApplyResources(this._footerComboBox, "_footerComboBox");
      this._footerComboBox.BackgroundImage = null;
      this._footerComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this._footerComboBox.Font = null;
      this.helpProvider.SetHelpKeyword(this._footerComboBox, null);
      this.helpProvider.SetHelpNavigator(this._footerComboBox, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_footerComboBox.HelpNavigator"))));
      this.helpProvider.SetHelpString(this._footerComboBox, resources.GetString("_footerComboBox.HelpString"));
      this._footerComboBox.Name = "_footerComboBox";
      this.helpProvider.SetShowHelp(this._footerComboBox, ((bool)(resources.GetObject("_footerComboBox.ShowHelp"))));
      this._footerComboBox.SelectedIndexChanged += new System.EventHandler(this.FooterComboBox_SelectedIndexChanged);
      // 
      // _OKButton
      // 
      this._OKButton.AccessibleDescription = null;
      this._OKButton.AccessibleName = null;
      resources.ApplyResources(this._OKButton, "_OKButton");
      this._OKButton.BackgroundImage = null;
      this._OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
      this._OKButton.Font = null;
      this.helpProvider.SetHelpKeyword(this._OKButton, null);
      this.helpProvider.SetHelpNavigator(this._OKButton, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_OKButton.HelpNavigator"))));
      this.helpProvider.SetHelpString(this._OKButton, resources.GetString("_OKButton.HelpString"));
      this._OKButton.Name = "_OKButton";
      this.helpProvider.SetShowHelp(this._OKButton, ((bool)(resources.GetObject("_OKButton.ShowHelp"))));
      this._OKButton.Click += new System.EventHandler(this.OKButton_Click);
      // 
      // helpProvider
      // 
      this.helpProvider.HelpNamespace = null;
      // 
      // DocumentPageSetupDialog
      // 
      this.AcceptButton = this._OKButton;
      this.AccessibleDescription = null;
      this.AccessibleName = null;
      resources.ApplyResources(this, "$this");
      this.BackgroundImage = null;
      this.CancelButton = this._CancelButton;
      this.Controls.Add(this._CancelButton);
      this.Controls.Add(this._OKButton);
      this.Controls.Add(this.tabControl);
      this.Font = null;
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.HelpButton = true;
      this.helpProvider.SetHelpKeyword(this, null);
      this.helpProvider.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
      this.helpProvider.SetHelpString(this, null);
      this.Icon = null;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "DocumentPageSetupDialog";
      this.helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
      this.ShowInTaskbar = false;
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.TopMost = true;
      this.Load += new System.EventHandler(this.DocumentPrintSetupDialog_Load);
      this.tabControl.ResumeLayout(false);
      this.pageTab.ResumeLayout(false);
      this._pageOrderGroupBox.ResumeLayout(false);
      this._pageOrderGroupBox.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this._pageOrderPictureBox)).EndInit();
      this._marginGroupBox.ResumeLayout(false);
      this._marginGroupBox.PerformLayout();
      this._orientationGroupBox.ResumeLayout(false);
      this._paperGroupBox.ResumeLayout(false);
      this.headerFooterTab.ResumeLayout(false);
      this._headerGroupBox.ResumeLayout(false);
      this._footerGroupBox.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    /// <include file='CodeDoc/DocPageSetupDialog.xml' path='doc/member[@name="M:ILOG.Views.Printing.DocumentPageSetupDialog.Initialize"]/*' />
    protected virtual void Initialize() {
      if (Document == null) {
        // Initialize is reached from the Document setter and from Load. Showing the dialog without
        // setting Document therefore throws here, except in design mode.
        throw new NullReferenceException("Document not initialized (in DocumentPrintSetupDialog)");
      }
      // The dialog edits clones, so Cancel leaves the document untouched. Changes reach it only
      // through SetUpDocument.
      _localPageSettings = (PageSettings)Document.DefaultPageSettings.Clone();
      // A null header or footer stays null rather than being replaced by an empty one.
      _localHeader = (Document.Header != null ? (Header)Document.Header.Clone() : null);
      _localFooter = (Document.Footer != null ? (Footer)Document.Footer.Clone() : null);
      _localIsOverThenDownOrder = Document.IsOverThenDownOrder;
      // UpdateFields must run only after all four copies exist, because it reads every one of
      // them.
      UpdateFields();
    }

    // Resfresh the value of headers and footers combo boxes .
    private void UpdateHeaderFooterFields() {
      // The combos are rebuilt before their Text is set, so the text can match one of the fresh
      // items.
      InitFooterCombo(Document);
      InitHeaderCombo(Document);
      _headerComboBox.Text = _localHeader == null ? NONE : _localHeader.ToString(Document);
      _footerComboBox.Text = _localFooter == null ? NONE : _localFooter.ToString(Document);
    }


    // Refresh all the fields of the dialog in accordance with the current
    // page settings and document.
    private void UpdatePageSettingsField() {
      // The paper lists come from the printer settings held by the local page settings, so they
      // follow whichever printer those settings name.
      PrinterSettings ps = _localPageSettings.PrinterSettings;
      // Binding a DataSource and changing SelectedIndex raise SelectedIndexChanged. While this
      // flag is false, those handlers leave the page settings alone, so loading the lists cannot
      // overwrite the current paper size or source with the first entry.
      _areCombosInitialized = false;
      // Add paper sizes
      ArrayList temp = new ArrayList(ps.PaperSizes);
      // The current names are read before binding and then looked up with an exact, case-sensitive
      // string comparison.
      string papername = _localPageSettings.PaperSize.PaperName;
      _sizeComboBox.DisplayMember = "PaperName";
      // DataSource binds a fresh ArrayList copy of the printer's sizes, and DisplayMember makes
      // each entry show its PaperName.
      _sizeComboBox.DataSource = temp;

      int index = -1;
      IEnumerator enumer = temp.GetEnumerator();
      int i = 0;

      // The loop stops at the first match. Example: with sizes Letter, Legal and A4 and a current
      // name of A4, index ends at 2.
      while (index == -1 && enumer.MoveNext()) {
        PaperSize papsize = (PaperSize)(enumer.Current);
        if (papsize.PaperName.Equals(papername)) {
          index = i;
        }
        i++;
      }
      // If no name matches, the combo shows whatever binding selected, but the page settings keep
      // their own size.
      if (index != -1) {
        _sizeComboBox.SelectedIndex = index;
      }

      // Add paper sources
      ArrayList temp2 = new ArrayList(ps.PaperSources);
      // The source name is matched the same way, against the printer's paper sources.
      string sourcename = _localPageSettings.PaperSource.SourceName;
      _sourceComboBox.DisplayMember = "SourceName";
      _sourceComboBox.DataSource = temp2;
      index = -1;
      enumer = temp2.GetEnumerator();
      i = 0;
      while (index == -1 && enumer.MoveNext()) {
        PaperSource papsrc = (PaperSource)(enumer.Current);
        if (papsrc.SourceName.Equals(sourcename)) {
          index = i;
        }
        i++;
      }
      if (index != -1) {
        _sourceComboBox.SelectedIndex = index;
      }

      _areCombosInitialized = true;
      // This runs after the combos are marked initialized. The orientation handler writes back the
      // same value it reads here.
      _landscapeRadioButton.Checked = _localPageSettings.Landscape;
      _portraitRadioButton.Checked = !_landscapeRadioButton.Checked;

      // Do margins

      RegionInfo reg =
        new RegionInfo(CultureInfo.CurrentCulture.LCID);
      // Margins are stored in hundredths of an inch; this factor turns them into millimetres or
      // inches for display. Example: 100 gives 25.4 mm or 1 inch.
      double koeff = (reg.IsMetric) ? 0.254 : 0.01;

      // Example: a left margin of 75 hundredths of an inch shows as 0.75 in a non-metric region.
      // ToString formats with the current culture.
      _leftMarginTextBox.Text = (_localPageSettings.Margins.Left * koeff).ToString();
      _topMarginTextBox.Text = (_localPageSettings.Margins.Top * koeff).ToString();
      _rightMarginTextBox.Text = (_localPageSettings.Margins.Right * koeff).ToString();
      _bottomMarginTextBox.Text = (_localPageSettings.Margins.Bottom * koeff).ToString();

      // page order
      _pageOrderOverRadioButton.Checked = _localIsOverThenDownOrder;
      _pageOrderDownRadioButton.Checked = !(_pageOrderOverRadioButton.Checked);
      if (_localIsOverThenDownOrder) {
        // Image 1 stands for over-then-down order and image 0 for down-then-over. The radio
        // handler uses the same mapping.
        _pageOrderPictureBox.Image = _pageOrderImageList.Images[1];
      } else {
        _pageOrderPictureBox.Image = _pageOrderImageList.Images[0];
      }

      // CanSpecifyPageOrder is read only here, so it must be set before Document is assigned or
      // the form loads.
      _pageOrderDownRadioButton.Visible = _isPageOrderVisible;
      _pageOrderOverRadioButton.Visible = _isPageOrderVisible;
      _pageOrderGroupBox.Visible = _isPageOrderVisible;
      _pageOrderPictureBox.Visible   = _isPageOrderVisible;
    }

    // Refresh all the fields of the dialog in accordance with the current
    // page settings and document.
    private void UpdateFields() {
      _updatingFields = true;
      UpdatePageSettingsField();
      UpdateHeaderFooterFields();
      _updatingFields = false;
    }

    /// <include file='CodeDoc/DocPageSetupDialog.xml' path='doc/member[@name="M:ILOG.Views.Printing.DocumentPageSetupDialog.SetUpDocument"]/*' />
    protected virtual void SetUpDocument() {
      // Header, footer and page settings are cloned so later edits in this dialog do not reach the
      // document.
      Document.Header = (_localHeader == null) ? null : (Header)_localHeader.Clone();
      Document.Footer = (_localFooter == null) ? null : (Footer)_localFooter.Clone();
      Document.IsOverThenDownOrder = _localIsOverThenDownOrder;
      // Page order and page settings are written along with the header and footer, so one OK
      // applies every edit made in the dialog.
      Document.DefaultPageSettings = (PageSettings)_localPageSettings.Clone();
    }

    // Update the panel GroupBox.
    private void UpdatePanel(GroupBox ctrl) {
      // The group's area is invalidated on the tab, including children, and Update then forces an
      // immediate repaint of the preview panel.
      Rectangle bounds = ctrl.Bounds;
      // The bounds are in the tab page's coordinates because both group boxes are children of
      // headerFooterTab. Passing true also invalidates the child preview panel.
      this.headerFooterTab.Invalidate(bounds, true);
      ctrl.Update();
    }

    // Update the header or footer local field  with the proper selection in the combo.
    private void UpdateWithLocalSettings(bool isHeader) {
      if (isHeader) {
        int index = _headerComboBox.SelectedIndex;
        // With no selection, the current local value is kept.
        if (index != -1) {
          Header temp = (Header)_defaultHeaders[index];
          // The preset is cloned because ShowCustomizeDialog edits the local header or footer in
          // place, which would otherwise alter the shared preset list.
          _localHeader = temp == null ? null : (Header)temp.Clone();
        }
      } else {
        int index = _footerComboBox.SelectedIndex;
        if (index != -1) {
          Footer temp = (Footer)_defaultFooters[index];
          _localFooter = temp == null ? null : (Footer)temp.Clone();
        }
      }
    }

    /// <summary>
    /// Load covers two cases: the dialog shown before any Document was assigned, and a previous
    /// Initialize that failed. Passing false keeps the working copies of an already assigned
    /// Document.
    /// </summary>
    private void DocumentPrintSetupDialog_Load(object sender, EventArgs e) {
      DocumentChanged(false);
    }

    // Called when the user wants to use the printer Dialog .
    private void PrinterButton_Click(object sender, EventArgs e) {
      // The dialog receives the local printer settings. After OK, the page fields are re-read,
      // which rebuilds both paper lists from those settings.
      PrintDialog pd = new PrintDialog();
      pd.PrinterSettings = _localPageSettings.PrinterSettings;
      if (pd.ShowDialog(this) == DialogResult.OK) {
        UpdatePageSettingsField();
      }
    }

    // Called when the user has finished.
    private void OKButton_Click(object sender, EventArgs e) {
      // Copies the working values into the document. This runs before the button's DialogResult
      // ends the modal loop.
      SetUpDocument();
    }

    /// <summary>
    /// Null text is returned unchanged, so an empty section stays null.
    /// </summary>
    private String NormalizePagesPattern(string text) {
      if (text == null)
        return text;
      // The preview has no real page numbers, so the total-pages pattern shows "?" and the page
      // pattern shows "1". The total is replaced first; if one pattern contains the other,
      // reversing the order would change the result.
      return text.Replace(HeaderFooter.PagesPattern, "?").
                  Replace(HeaderFooter.PagePattern, "1");
    }

    private void HeaderPanel_Paint(object sender, PaintEventArgs e) {
      // Nothing is drawn until a document is set, or when no header is chosen.
      if (!this.DesignMode && _localHeader != null && _document != null) {
        string left_text = _localHeader.LeftText;
        string center_text = _localHeader.CenterText;
        string right_text = _localHeader.RightText;
        // The texts are swapped for preview values only while printing. The finally block restores
        // the stored patterns even if Print throws, so OK never saves the preview substitutions.
        try {
	      _localHeader.LeftText = NormalizePagesPattern(left_text);
	      _localHeader.RightText = NormalizePagesPattern(right_text);
	      _localHeader.CenterText = NormalizePagesPattern(center_text);
	      // Printing into the panel's DisplayRectangle lays the preview out in the panel's client
	      // area instead of on a page.
	      _localHeader.Print(e.Graphics, _headerPanel.DisplayRectangle, _document);
        } finally {
          _localHeader.LeftText = left_text;
	      _localHeader.CenterText = center_text;
	      _localHeader.RightText = right_text;
        }
      }
    }

    /// <summary>
    /// Uses the same preview logic as HeaderPanel_Paint, applied to the local footer and the footer
    /// panel.
    /// </summary>
    private void FooterPanel_Paint(object sender, PaintEventArgs e) {
      if (!this.DesignMode && _localFooter != null && _document != null) {
        string left_text = _localFooter.LeftText;
        string center_text = _localFooter.CenterText;
        string right_text = _localFooter.RightText;
        try {
	      _localFooter.LeftText = NormalizePagesPattern(left_text);
	      _localFooter.RightText = NormalizePagesPattern(right_text);
	      _localFooter.CenterText = NormalizePagesPattern(center_text);
	      _localFooter.Print(e.Graphics, _footerPanel.DisplayRectangle, _document);
        } finally {
          _localFooter.LeftText = left_text;
	      _localFooter.CenterText = center_text;
	      _localFooter.RightText = right_text;
        }
      }
    }

    private void HeaderComboBox_SelectedIndexChanged(object sender, EventArgs e) {
      // Refreshing the fields sets the combo text, and this guard keeps that from re-deriving the
      // local header during the refresh. The handler is attached to both index and value change
      // events, so it can run twice for one change.
      if (!_updatingFields) {
        UpdateWithLocalSettings(true);
        // Repaints the header preview through the area of its group box.
        UpdatePanel(_headerGroupBox);
      }
    }

    /// <summary>
    /// Replaces the local footer with a clone of the chosen preset and repaints the footer preview.
    /// </summary>
    private void FooterComboBox_SelectedIndexChanged(object sender, EventArgs e) {
      UpdateWithLocalSettings(false);
      UpdatePanel(_footerGroupBox);
    }

    /// <summary>
    /// The preview is repainted only when the customize dialog was confirmed. A cancelled dialog
    /// changes nothing.
    /// </summary>
    private void HeaderCustomButton_Click(object sender, EventArgs e) {
      bool ok = ShowCustomizeDialog(true);
      if (ok)
        UpdatePanel(this._headerGroupBox);
    }

    private void FooterCustomButton_Click(object sender, EventArgs e) {
      bool ok = ShowCustomizeDialog(false);
      if (ok)
        UpdatePanel(this._footerGroupBox);

    }

    /// <summary>
    /// Both radio buttons share this handler, so it runs for the button being cleared and again for
    /// the one being set. Reading the over button each time gives the same final value.
    /// </summary>
    private void PageOrderRadioButton_CheckedChanged(object sender, EventArgs e) {
      _localIsOverThenDownOrder = _pageOrderOverRadioButton.Checked;
      if (_localIsOverThenDownOrder) {
        _pageOrderPictureBox.Image = _pageOrderImageList.Images[1];

      } else {
        _pageOrderPictureBox.Image = _pageOrderImageList.Images[0];
      }
    }

    private void SizeComboBox_SelectedIndexChanged(object sender, EventArgs e) {
      if (_areCombosInitialized) {
        // With no ValueMember set, SelectedValue is the bound PaperSize item itself, and that item
        // is stored in the local settings.
        _localPageSettings.PaperSize = (PaperSize)(_sizeComboBox.SelectedValue);
      }
    }

    private void SourceComboBox_SelectedIndexChanged(object sender, EventArgs e) {
      if (_areCombosInitialized) {
        _localPageSettings.PaperSource = (PaperSource)(_sourceComboBox.SelectedValue);
      }
    }

    private void OrientationRadioButton_CheckedChanged(object sender, EventArgs e) {
      // Runs for both radio buttons. Reading the landscape button each time makes the final value
      // follow whichever button ends up checked.
      _localPageSettings.Landscape = _landscapeRadioButton.Checked;
    }

    // Event handler that allows to set the values of the margins component.
    [SecurityPermission(SecurityAction.Assert, Flags=SecurityPermissionFlag.UnmanagedCode)]
      private void MarginsTextBox_OnKeyPress(object sender, KeyPressEventArgs e) {
      // Each key is checked by a trial parse, but only letters and digits are tested. Separators,
      // signs and editing keys pass through unchecked.
      try {
        char charPress = e.KeyChar;
        // These two control characters are refused with a beep, and the key is swallowed.
        if (charPress == (char)0x16 || charPress == (char)0x18) {
          throw new FormatException();
        }
        // Example: text 12 plus key a gives 12a, which fails to parse, so the key is refused. Text
        // 1 plus key 5 gives 15 and is accepted.
        if (Char.IsLetterOrDigit(charPress)) {
          // The trial text adds the key at the end, whatever the caret position.
          string toCompute = ((TextBox)sender).Text + charPress;
          double.Parse(toCompute);
        }
      } catch (FormatException) {
        UnsafeNativeMethods.MessageBeep(1);
        e.Handled = true;
      } catch (OverflowException) {
        UnsafeNativeMethods.MessageBeep(1);
        e.Handled = true;
      }
    }

    // Event handler for validating the text typed in the left margin 
    // text box. 
    private void LeftMarginTextBox_Validated(object sender, EventArgs e) {
      // Validated fires after focus leaves the box. Empty or unparsable text stores a margin of 0,
      // as do the other three margin handlers.
      _localPageSettings.Margins.Left = ComputeMargin(_leftMarginTextBox.Text);
    }

    private void TopMarginTextBox_Validated(object sender, EventArgs e) {
      _localPageSettings.Margins.Top = ComputeMargin(_topMarginTextBox.Text);
    }

    private void RightMarginTextBox_Validated(object sender, EventArgs e) {
      _localPageSettings.Margins.Right = ComputeMargin(_rightMarginTextBox.Text);
    }

    private void BottomMarginTextBox_Validated(object sender, EventArgs e) {
      _localPageSettings.Margins.Bottom = ComputeMargin(_bottomMarginTextBox.Text);
    }

    /// <include file='CodeDoc/DocPageSetupDialog.xml' path='doc/member[@name="P:ILOG.Views.Printing.DocumentPageSetupDialog.Document"]/*' />
    [Browsable(true)]
    [Category("Data")]
    [Description("The document to edit.")]
    public ExtendedPrintDocument Document {
      // Every assignment, even of the same document, rebuilds the working copies and discards any
      // unsaved edits in the dialog.
      set {
        // Assigning null also reaches Initialize, which throws outside design mode.
        _document = value;
        DocumentChanged(true);
      }
      get {
        return _document;
      }
    }

    private void DocumentChanged(bool force) {
      // In design mode nothing is initialized, so the designer can host the form without a
      // document.
      if (DesignMode == false) {
        // Assigning Document always reinitializes. Load reinitializes only if no Document was
        // assigned yet.
        if (force || !_isInitialized) {
          // This flag stays false if Initialize throws, so the next Load tries again.
          _isInitialized = false;
          // Initialize reads Document, which the setter has already stored before this call.
          Initialize();
          _isInitialized = true;
        }
      }
    }

    /// <include file='CodeDoc/DocPageSetupDialog.xml' path='doc/member[@name="P:ILOG.Views.Printing.DocumentPageSetupDialog.CanSpecifyPageOrder"]/*' />
    protected bool CanSpecifyPageOrder {
      // The new value takes effect at the next field refresh, which happens when Document is
      // assigned or the form first loads.
      set {
        _isPageOrderVisible = value;
      }
      get {
        return _isPageOrderVisible;
      }
    }

    /// <summary>
    /// Converts a displayed margin back to hundredths of an inch. Example: 0.5 in a non-metric
    /// region gives 0.5 / 0.01 = 50.
    /// </summary>
    private int ComputeMargin(string s) {
      RegionInfo reg =
        new RegionInfo(CultureInfo.CurrentCulture.LCID);
      // Inverse of the display factor. Example: "10" in a metric region gives 10 / 0.254 = 39.37,
      // rounded to 39 hundredths of an inch, which redisplays as 9.906. Any parse failure,
      // including empty text, yields a margin of 0.
      double koeff = (reg.IsMetric) ? 0.254 : 0.01;
      try {
        // Parsing follows the current culture, matching the ToString used when the fields are
        // filled, so the decimal separator agrees both ways.
        double result = double.Parse(s);
        result /= koeff;
        // Convert.ToInt32 rounds to the nearest integer, and exact halves go to the even
        // neighbour. A result outside the Int32 range throws OverflowException, which the catch
        // turns into 0.
        return Convert.ToInt32(result);
      } catch (Exception) {
        return 0;
      }
    }

    // Opens a dialog box that allows the the current footer of header to be 
    // modified if the given boolean is true. Returns true if the dialogbox
    // has not been canceled and if any change have happen.
    private bool ShowCustomizeDialog(bool isHeader) {
      // The existing header or footer is edited in place, so a confirmed edit changes the working
      // copy at once. The document still changes only on OK.
      bool changed = false;
      CustomizeHeaderFooter dlgBox = new CustomizeHeaderFooter();
      dlgBox.Text = isHeader ? this._headerGroupBox.Text : this._footerGroupBox.Text;
      ComboBox combo;
      HeaderFooter hf;
      if (isHeader) {
        combo = _headerComboBox;
        hf = _localHeader;
      }else{
        combo = _footerComboBox;
        hf = _localFooter;
      }

      // With no current header or footer, the editor starts with empty sections in the default
      // control font.
      if (hf == null) {
        dlgBox.LeftSection = "";
        dlgBox.LeftFont = System.Windows.Forms.Control.DefaultFont;

        dlgBox.CenterSection = "";
        dlgBox.CenterFont = System.Windows.Forms.Control.DefaultFont;
        
        dlgBox.RightSection = "";
        dlgBox.RightFont = System.Windows.Forms.Control.DefaultFont;

      }else{
        dlgBox.LeftSection = hf.LeftText;
        dlgBox.LeftFont = hf.LeftFont;
        dlgBox.CenterSection = hf.CenterText;
        dlgBox.CenterFont = hf.CenterFont;
        dlgBox.RightSection = hf.RightText;
        dlgBox.RightFont = hf.RightFont;

      }
      // A new header or footer is created only when the user confirms. Cancel leaves a null local
      // value null.
      if (dlgBox.ShowDialog() == DialogResult.OK) {
        if (hf == null) {
          if (isHeader) {
            hf = new Header();
            this._localHeader = (Header)hf;
          }else{
            hf = new Footer();
            this._localFooter = (Footer)hf;
          }
        }
        // Texts and fonts are copied back section by section from the editor into the working
        // copy.
        hf.LeftText = dlgBox.LeftSection;
        hf.CenterText = dlgBox.CenterSection;
        hf.RightText = dlgBox.RightSection;
        hf.LeftFont = dlgBox.LeftFont;
        hf.CenterFont = dlgBox.CenterFont;
        hf.RightFont = dlgBox.RightFont;
        // The combo shows the description of the edited value. If it matches a preset, selecting
        // it replaces the local value with an equal clone.
        combo.Text = hf.ToString(this.Document);
        changed = true;
      }
      return changed;
    }

    private void HeaderComboBox_DrawItem(object sender, DrawItemEventArgs e) {
      // The background is painted before the text, so the item's highlight shows behind it.
      e.DrawBackground();
      TextRenderer.DrawText(e.Graphics, ((HeaderFooter)_headerComboBox.Items[e.Index]).ToString(this.Document), e.Font,
                              e.Bounds, e.ForeColor);
    }
  }
}
