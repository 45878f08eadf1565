using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Windows.Forms;
using commonnet;
using DynHelpControl;
using RaldezaControls;

namespace raldeza
{
    /// <summary>
    /// Form1's start (the constructor) and the members its other half calls but does not hold.
    /// </summary>
    public partial class Form1
    {
        private const string SettingsFileName = "Form1Settings.dat";
        private const string HistoryFileName = "ProcessHistory.dat";
        private const string PudFileName = "PartUsage.dat";

        // The delegates handed to the engines; the GCHandles in Module1 keep them alive.
        private Module1.ProgressCallback _progressCallback;
        private Module1.InterruptedCallback _interruptedCallback;
        private Module1.StlSizeCallback _stlSizeCallback;
        private Module1.MessageCallback _messageCallback;

        public Form1(string[] args)
        {
            rmApp = RaldezaUtil.GetApplicationResources();
            rmStr = RaldezaUtil.GetStringResources();
            rmPucApp = RaldezaUtil.GetPucApplicationResources();

            _formSizes = new Form1Sizes();
            _savedSettings = new Form1Settings();
            _sarrContext = new string[] { "GettingStarted", "General" };
            _stlFullPath = new StringBuilder();
            _cmbList = new ArrayList();
            _initialDraw = true;
            _createOpenGLDelegate = new CreateOpenGLDelegate(CreateOpenGL);
            _settingsFilename = SettingsFileName;
            _stlHistoryFileName = Path.Combine(RaldezaUtil.GetUserAppDataPath(false), HistoryFileName);
            _helpFile = Path.Combine(Path.Combine(RaldezaUtil.Stratadir, "Help"), "index.htm");
            _zipCMB = !"false".Equals(System.Configuration.ConfigurationManager.AppSettings["ZipCMB"], StringComparison.OrdinalIgnoreCase);

            InitializeComponent();

            this.dynHelp1 = new DynHelp();
            this.dynHelp1.Dock = DockStyle.Fill;
            this.dynHelp1.Name = "dynHelp1";
            this.dctDynamicHelp.Controls.Add(this.dynHelp1);
            this.buttonPanel1.ZipCMB = _zipCMB;
            // The General tab's bottom row: the preview takes what the options leave.
            this.tblGeneralBottom.ColumnStyles.Clear();
            this.tblGeneralBottom.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tblGeneralBottom.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 276F));
            this.tblGeneralBottom.RowStyles.Clear();
            this.tblGeneralBottom.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            // The product's banner above the tabs.
            this.pboxDimensionBanner.Visible = RaldezaUtil.IsCatalystEX();
            this.pboxDesignjet3DBanner.Visible = RaldezaUtil.IsDesignjet3D();

            // The shared subjects: each control hands out what it owns, then every control takes
            // what it follows.
            _subjects = new ArrayList();
            ExportSubjects(_subjects);
            gbcSelect3DPrinter.ExportSubjects(_subjects);
            printerOptionsControl1.ExportSubjects(_subjects);
            buttonPanel1.ExportSubjects(_subjects);
            printerPackingControl1.ExportSubjects(_subjects);
            printerServicesControl1.ExportSubjects(_subjects);

            ImportSubjects(_subjects);
            gbcSelect3DPrinter.ImportSubjects(_subjects);
            printerOptionsControl1.ImportSubjects(_subjects);
            buttonPanel1.ImportSubjects(_subjects);
            printerPackingControl1.ImportSubjects(_subjects);
            printerServicesControl1.ImportSubjects(_subjects);
            printerQueueControl1.ImportSubjects(_subjects);
            processHistoryControl.ImportSubjects(_subjects);
            gbcPreview.ImportSubjects(_subjects);
            orientPanelControl1.ImportSubjects(_subjects);

            this.SettingsChangedEvent += new SettingsChangedEventHandler(SettingsChangedHandler);
            printerServicesControl1.SettingsChangedEvent += new PrinterServices.PrinterServicesControl.SettingsChangedEventHandler(SettingsChangedHandler);
            printerServicesControl1.ResizePrinterHistoryEvent += new PrinterServices.PrinterServicesControl.ResizePrinterHistoryEventHandler(dctLeftDockWindow_Expand);
            buttonPanel1.ChangeCursorEvent += new ButtonPanel.ButtonPanelControl.ChangeCursorEventHandler(ChangeCursorHandler);
            buttonPanel1.ActivatePackTabEvent += new ButtonPanel.ButtonPanelControl.ActivatePackTabEventHandler(ActivatePackTabHandler);
            buttonPanel1.STLProcessCompleteEvent += new ButtonPanel.ButtonPanelControl.STLProcessCompleteEventHandler(StlProcessCompleteHandler);
            printerPackingControl1.AddToScheduleEvent += new PrinterPacking.PrinterPackingControl.AddToScheduleHandler(printerPackingControl1_AddToSchedule);
            printerPackingControl1.PrintScreenEvent += new PrinterPacking.PrinterPackingControl.PrintScreenEventHandler(PrintScreenEventHandler);
            printerPackingControl1.FileInsertCMBEvent += new PrinterPacking.PrinterPackingControl.FileInsertCmbEnabledHandler(FileInsertMenu);
            gbcSelect3DPrinter.StatusStartedEvent += new PrinterSelect.PrinterSelectControl.StatusStartedEventHandler(StatusStartedHandler);
            gbcSelect3DPrinter.PrinterListChangedEvent += new PrinterSelect.PrinterSelectControl.PrinterListChangedEventHandler(PrinterListChangedHandler);
            gbcSelect3DPrinter.SettingsChangedEvent += new PrinterSelect.PrinterSelectControl.SettingsChangedEventHandler(SettingsChangedHandler);
            // The status bar is shared by every window: this one stops listening when it goes.
            RaldezaStatusBar.ProgressEvent += new RaldezaStatusBar.ProgressEventHandler(ProgressEventHandler);
            this.Disposed += delegate { RaldezaStatusBar.ProgressEvent -= new RaldezaStatusBar.ProgressEventHandler(ProgressEventHandler); };

            RegisterEngineCallbacks();

            RestoreSettings();
            printerOptionsControl1.initializeDisplayValues();
            _shadeToolpaths = _savedSettings.ShadeToolpaths;
            this.Update_Title("");

            InitMenuState();
            // The full-window dock starts closed; the Part Summary, history and printer log open it.
            this.dctLeftDockWindow.Close();

            if (args != null && args.Length > 0)
            {
                ParseCommandLine(Program.CommandLine(args));
            }
        }

        /// <summary>
        /// Hands the engines the progress, interrupt, STL-size and message callbacks; exit() clears them and
        /// frees the handles.
        /// </summary>
        private unsafe void RegisterEngineCallbacks()
        {
            _progressCallback = new Module1.ProgressCallback(updateProgress);
            Module1.progressCallbackHandle = GCHandle.Alloc(_progressCallback);
            Module1.SetInsightProgressCallback(_progressCallback);
            Module1.SetAdminProgressCallback(_progressCallback);
            Module1.SetSpdqProgressCallback(_progressCallback);

            _interruptedCallback = new Module1.InterruptedCallback(interrupted);
            Module1.interruptedCallbackHandle = GCHandle.Alloc(_interruptedCallback);
            Module1.SetAdminInterruptedCallback(_interruptedCallback);
            Module1.SetSpdqInterruptedCallback(_interruptedCallback);

            _stlSizeCallback = new Module1.StlSizeCallback(updateRaldezaStlSize);
            Module1.stlSizeCallbackHandle = GCHandle.Alloc(_stlSizeCallback);
            Module1.SetStlSizeCallback(_stlSizeCallback);

            // The engine's message is handed on as the pointer it is (message takes it boxed).
            _messageCallback = new Module1.MessageCallback(delegate(int type, IntPtr msg) { message(type, msg); });
            Module1.messageCallbackHandle = GCHandle.Alloc(_messageCallback);
            Module1.SetInsightMessageCallback(_messageCallback);
        }

        /// <summary>
        /// Writes the form's own section of the settings file, after the controls' sections
        /// (RestoreSettings(BinaryFormatter, FileStream) reads it back).
        /// </summary>
        public void SaveSettings(BinaryFormatter bf, FileStream fs)
        {
            Form1Settings sf = _savedSettings;

            sf.DisplayUnits = _displayUnits.Units;
            MenuItem[] items = new MenuItem[] { menuMRU1, menuMRU2, menuMRU3, menuMRU4 };
            sf.MruNames = new string[4];
            for (int i = 0; i < 4; i++)
            {
                // Menu text has the form "&n path".
                string text = items[i].Text;
                sf.MruNames[i] = (items[i].Visible && text.Length > 3) ? text.Substring(3) : "";
            }
            // The normal frame as it is now, as Form1_Resize records it (a window never resized
            // since the start has no record yet, and the next start sets its size from this one).
            if (this.WindowState == FormWindowState.Normal)
            {
                sf.Location = this.Location;
                sf.WindowSize = this.Size;
                sf.DocSize = this.doc.Size;
            }
            sf.WindowState = (this.WindowState == FormWindowState.Minimized) ? FormWindowState.Normal : this.WindowState;
            sf.ShadeToolpaths = _shadeToolpaths;
            sf.DynamicHelp = menuHelpDynamic.Checked;
            sf.AllowTClassDownload = _rndOptions.AllowTClassDownload;
            sf.AllowPMDAcroSharing = _rndOptions.AllowTClassPMDAcroSharing;
            sf.AllowVT2Sharing = _rndOptions.AllowVT2Sharing;
            sf.AllowNoneRequiredTower = _rndOptions.AllowNoneRequiredTower;
            sf.AllowUnknownMaterialDownload = _rndOptions.AllowUnknownMaterialDownload;

            bf.Serialize(fs, sf);
        }

        /// <summary>
        /// The full-window dock is closing: the menus, the frame and the documents come back, and
        /// the preview returns from the Part Summary to its tab.
        /// </summary>
        private void dctLeftDockWindow_Closing(object sender, TD.SandDock.DockControlClosingEventArgs e)
        {
            if (_subMenuState != null)
            {
                RestoreMenuState();
            }
            this.MinimizeBox = true;
            this.MaximizeBox = true;
            this.doc.Show();
            sandDockManager1.MaximumDockContainerSize = _formSizes.MaxContainerSize;

            if (this.partSummaryControl.Parent == this.dctLeftDockWindow && this.partSummaryControl.Contains(this.gbcPreview))
            {
                PopStlOnlyView();
                if (ButtonPanel.ButtonPanelControl._buttons.Context == ButtonPanel.CommandContext.ORIENT)
                {
                    this.preferencesTab.Controls.Add(this.gbcPreview);
                    this.gbcPreview.Location = this.pnlOrientPreviewAnchor.Location;
                    this.gbcPreview.resize(this.pnlOrientPreviewAnchor.Width, this.pnlOrientPreviewAnchor.Height, PrinterPreview.ResizeGLMode.ORIENT);
                }
                else
                {
                    addPreviewToGeneral();
                    restoreGLPreviewSize();
                }
            }
        }

        /// <summary>
        /// Appends the opened model's data (no processing data yet) to the part usage file of the
        /// data folder, one line a model.
        /// </summary>
        private void SaveStlDataForPUD()
        {
            try
            {
                PartSummaryInfo psi = new PartSummaryInfo();
                psi.StlPath = _stlFullPath.ToString();
                psi.ModelerTypeInternal = _modelerInfo != null ? _modelerInfo.ModelerType : "";
                if (_stlSize != null)
                {
                    psi.StlScale = _stlSize.Scale;
                    psi.StlSize = (float[])_stlSize.Size.Clone();
                }
                File.AppendAllText(Path.Combine(RaldezaUtil.StrataDatadir, PudFileName), psi.DumpDataForPUD() + Environment.NewLine);
            }
            catch (Exception e)
            {
                Debug.WriteLine(String.Format("CATEX: ** Excep in Form1.SaveStlDataForPUD(), [{0}]", e.ToString()));
            }
        }

        /// <summary>
        /// A part was processed into a CMB: its summary becomes the Part Summary and is appended
        /// to the processing history.
        /// </summary>
        private void StlProcessCompleteHandler(object sender, ButtonPanel.StlProcessCompleteEventArgs e)
        {
            PartSummaryInfo psi = new PartSummaryInfo();
            psi.StlPath = _stlFullPath.ToString();
            psi.CmbPath = e.CmbPath;
            psi.ModelerTypeInternal = InsightValue("modelerType");
            psi.ModelerType = ModeLabel("modelerType", psi.ModelerTypeInternal);
            psi.PartInteriorInternal = InsightValue("partInteriorStyle");
            psi.PartInterior = ModeLabel("partInteriorStyle", psi.PartInteriorInternal);
            psi.SupportFillInternal = InsightValue("supportType");
            psi.SupportFill = ModeLabel("supportType", psi.SupportFillInternal);
            psi.StlScale = InsightNumber("stlScale");
            if (_stlSize != null)
            {
                psi.StlSize = (float[])_stlSize.Size.Clone();
            }
            psi.EstimatedBuildTime = TimeSpan.FromSeconds(InsightNumber("estimatedTime"));
            psi.ModelMatlVolume = InsightNumber("mainMatlVolume");
            psi.SupportMatlVolume = InsightNumber("altMatlVolume");
            psi.LayerRes = InsightNumber("sliceHeight");
            psi.CompleteDate = DateTime.Now;

            _partSummaryInfo = psi;
            menuPartSummary.Enabled = true;
            e.PartSummaryInfoID = psi.ID;

            FileStream fs = null;
            try
            {
                fs = new FileStream(_stlHistoryFileName, FileMode.Append);
                new BinaryFormatter().Serialize(fs, psi);
            }
            catch (Exception ex)
            {
                Debug.WriteLine(String.Format("CATEX: ** Excep in Form1.StlProcessCompleteHandler(), [{0}]", ex.ToString()));
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
            }
        }

        private static string InsightValue(string name)
        {
            StringBuilder sb = new StringBuilder(256);
            Module1.doInsightCmd(String.Format("set {0}", name), sb, sb.Capacity);
            return sb.ToString();
        }

        private static float InsightNumber(string name)
        {
            float value;
            float.TryParse(InsightValue(name), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            return value;
        }

        // The engine's label of a mode of one of its variables; the mode itself when it has none.
        private static string ModeLabel(string varName, string mode)
        {
            Hashtable modes = new Hashtable();
            InsightUtil.GetInsightModes(varName, modes, false);
            return modes.ContainsKey(mode) ? (string)modes[mode] : mode;
        }
    }
}
