/*
 * Main window of a WinForms program that loads 3D model files, arranges them into packs and sends
 * them to printers. It drives a separate command engine through Module1 text commands such as
 * fileOpenJob, rotateSTL and view fit. The tabbed pages share one button panel, one printer
 * selector and one preview control, and each tab's Enter handler moves these into that tab.
 * Startup runs in this order: RestoreSettings, then OnLoad, which starts a worker thread for the
 * OpenGL probe and the update launcher, then a one-time pass in Form1_Activated that applies saved
 * sizes and runs the command line. ParseCommandLine fills string fields that ProcessCommandLine
 * later turns into ProcessCommand calls in a fixed order. exit() releases the native callbacks,
 * stops the engines, saves or deletes the settings file and sets _exitingAppl so the Closing and
 * tab handlers stand down.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using TD.SandDock;
using System.Diagnostics;
using System.Threading;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using System.Text;
using System.Collections.Specialized;
using System.Reflection;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.ServiceProcess;
using System.Security.Permissions;
using raldeza;
using ModelServer;
using ModelServerTypes;
using OrientPanel;
using PackingGrid;
using PackMethods;
using PrinterOptions;
using PrinterPacking;
using PrinterPreview;
using PrinterQueue;
using PrinterSelect;
using PrinterServices;
using StatusBarProgress;
using commonnet;
using openGLWindow;
using DynHelpControl;
using RaldezaControls;

namespace raldeza
{
	public partial class Form1 : System.Windows.Forms.Form
	{
        /// <summary>
        /// Signature for SettingsChangedEvent; every raise shown here passes this form as the
        /// sender.
        /// </summary>
        public delegate void SettingsChangedEventHandler(Object sender);
        /// <summary>
        /// Backing delegate for SettingsChangedEvent. The event's custom add and remove accessors
        /// combine delegates into it and remove them from it, and raise_SettingsChangedEvent
        /// invokes it.
        /// </summary>
        private SettingsChangedEventHandler _settingsChangedHandler;

        /// <summary>
        /// Coloured banner strips placed in the document area. The second one starts hidden in the
        /// designer, and OnLoad sets both heights to 42 pixels.
        /// </summary>
        private System.Windows.Forms.PictureBox pboxDimensionBanner;
        private System.Windows.Forms.PictureBox pboxDesignjet3DBanner;
		private static int WM_SETTINGCHANGE = 0x001A;
        // These RGB color equivalents are in both Form1 and Form1Sizes
        private static int COLOR_DIMENSION_R = 236;
        private static int COLOR_DIMENSION_G = 27;
        private static int COLOR_DIMENSION_B = 46;
        private static int COLOR_DESIGNJET_R = 79;     // 4FAF00
        private static int COLOR_DESIGNJET_G = 175;
        private static int COLOR_DESIGNJET_B = 0;
        // Used to delegate CreateOpenGL to appropriate thread for execution
        private delegate void CreateOpenGLDelegate();
        /// <summary>
        /// Must already point at CreateOpenGL when OnLoad starts the worker thread, because
        /// CreateOpenGL hands this delegate to Invoke to re-run itself on the UI thread.
        /// </summary>
        private CreateOpenGLDelegate _createOpenGLDelegate;

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem5;
        private System.Windows.Forms.MenuItem menuItem7;
        private SandDockManager sandDockManager1;
        private DockContainer leftSandDock;
        private DockContainer rightSandDock;
        private DockContainer bottomSandDock;
        private DockContainer topSandDock;
        private DockableWindow dctDynamicHelp;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private DocumentContainer doc;
        private TabbedDocument generalTab;
        private TabbedDocument packTab;
        private TabbedDocument statusTab;
        private TabbedDocument scheduleTab;
        private TabbedDocument preferencesTab;
        private TabbedDocument servicesTab;
        /// <summary>
        /// Tokens of the last command line, split on single spaces. ParseCommandLine rebuilds
        /// quoted values from consecutive tokens, so a path with spaces arrives here in pieces.
        /// </summary>
        private string[] _arguments;
        private System.Windows.Forms.MenuItem menuFile;
        private System.Windows.Forms.MenuItem menuNew;
        private System.Windows.Forms.MenuItem menuOpen;
        private System.Windows.Forms.MenuItem menuInsert;
        private System.Windows.Forms.MenuItem menuResetOptions;
        private System.Windows.Forms.MenuItem menuOptions;
        private System.Windows.Forms.MenuItem menuExit;
        private System.Windows.Forms.MenuItem menuSystems;
        private System.Windows.Forms.MenuItem menuHelp;
        private System.Windows.Forms.MenuItem menuAbout;
        private System.Windows.Forms.MenuItem menuPrintScreen;
        private System.Windows.Forms.MenuItem menuSave;
        private System.Windows.Forms.MenuItem menuSaveAs;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.PrintDialog printDialog1;
        private System.Windows.Forms.MenuItem menuSaveAsJob;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.MenuItem menuItem4;
        /// <summary>
        /// Model path taken from the command line. It stays null when no bare argument was given.
        /// ProcessCommandLine empties it after use but never sets it back to null.
        /// </summary>
        private StringBuilder _stl;
        private System.Windows.Forms.MenuItem menuMRU1;
        private System.Windows.Forms.MenuItem menuMRU2;
        private System.Windows.Forms.MenuItem menuMRU3;
        private System.Windows.Forms.MenuItem menuMRU4;
        /// <summary>
        /// Command-line option values, one field per option. An empty string means the option was
        /// absent, and ProcessCommandLine skips every option whose field is still empty.
        /// InitializeCommandLine resets all of them.
        /// </summary>
        private string _stlunits = "";
        private string _stlscale = "";
        private string _rotatex = "";
        private string _rotatey = "";
        private string _rotatez = "";
        private string _modeler = "";
        private string _copies = "";
        private string _print = "";
        private string _stllog = "";
        private string _sliceheight = "";
        private string _partinterior = "";
        private string _supportstyle = "";
        private string _exit = "";
        private string _generalTab = "";
        private string _cmbpath = "";
        private string _cmbname = "";
        private string _cmboverwrite = "";
        private string _cl_RetainTower = "";
        private string _cl_TowerHeight = "";
        /// <summary>
        /// Job file names read from a /cmblist text file, one per line. InitializeCommandLine
        /// creates the list, so it must run before ParseCommandLine appends to it.
        /// </summary>
        private ArrayList _cmbList;
        private string _minimizeWindow = "";
        /// <summary>
        /// Title last set by Update_Title. ProgressEventHandler falls back to it when a progress
        /// message is empty, and Form1_Resize puts it back once the window leaves the minimized
        /// state.
        /// </summary>
        private string _cachedTitle = "";
        private Hashtable _htCmdLookup;
        /// <summary>
        /// While true, update() stops pumping the message loop. suspendUpdates and resumeUpdates
        /// set and clear it, and Form1_DragDrop holds it set while dropped files are handled.
        /// </summary>
        private bool _suspendUpdates = false;
        private PrinterSelect.PrinterSelectControl gbcSelect3DPrinter;
        private PrinterQueueControl printerQueueControl1;
        private PrinterOptions.PrinterOptionsControl printerOptionsControl1;
        private PrinterPacking.PrinterPackingControl printerPackingControl1;
        private ButtonPanel.ButtonPanelControl buttonPanel1;
        private PrinterServices.PrinterServicesControl printerServicesControl1;
        private PrinterPreview.PrinterPreviewControl gbcPreview;
        private OrientPanel.OrientPanelControl orientPanelControl1;
        private ProcessHistoryControl processHistoryControl;
        private PartSummaryControl partSummaryControl;
        private System.Windows.Forms.Panel pnlOrientPreviewAnchor;
        private ArrayList _subjects;
        private DockableWindow dctLeftDockWindow;
        private commonnet.DisplayUnits _displayUnits;
        /// <summary>
        /// Model size subject picked from the shared list in ImportSubjects and handed to the STL
        /// report dialog.
        /// </summary>
        private StlSize _stlSize;
        private commonnet.ModelerInfo _modelerInfo;
        private RaldezaStatusBar raldezaStatusBar1;
        /// <summary>
        /// Options subject created in ExportSubjects. Its five flags are restored from settings and
        /// can be edited in the Ctrl+Shift+F8 dialog.
        /// </summary>
        private RandDOptions _rndOptions;
        /// <summary>
        /// Path of the open model exactly as it was opened, with backslashes. OpenStl sets it, and
        /// the part summary and the options dialog reuse it.
        /// </summary>
        private StringBuilder _stlFullPath;
        private DynHelp dynHelp1;
        private System.Windows.Forms.Timer timerRedraw;
        private System.Windows.Forms.MenuItem menuHelpContents;
        private string _helpFile;
        private System.Windows.Forms.Form helpForm;
        /// <summary>
        /// Set at the end of OnLoad. Form1_Activated ignores every activation until this is true.
        /// </summary>
        private bool _loadComplete;
        /// <summary>
        /// Form1_Activated clears this on its one-time startup pass. While it is set, the resize
        /// handlers, DynamicHelpSizeManager and SettingsChangedHandler skip their work, so startup
        /// layout is neither saved nor persisted.
        /// </summary>
        private bool _initialDraw;
        /// <summary>
        /// Set when RestoreSettings fails. Form1_Activated then shows a load-failure message
        /// instead of applying the saved sizes.
        /// </summary>
        private bool _settingsError;
        /// <summary>
        /// Settings record last read from the settings file. It is kept current as the window moves
        /// and resizes, and OnLoad, OpenStl and menuOptions_Click read fields from it.
        /// </summary>
        private Form1Settings _savedSettings;
        /// <summary>
        /// True only after this form's own record was read from the settings file. It gates
        /// restoring the window location and sizes.
        /// </summary>
        private bool _settingsLocKnown;
        /// <summary>
        /// Set by the reset-options menu item. exit() then deletes the settings file instead of
        /// saving it.
        /// </summary>
        private bool _resetOnExit;
        /// <summary>
        /// Name of the settings file inside the per-user folder returned by
        /// RaldezaUtil.GetUserAppDataPath.
        /// </summary>
        private string _settingsFilename;
        private System.Windows.Forms.MenuItem menuHelpDynamic;
        private System.Windows.Forms.MenuItem menuHelpUpdate;
        private System.Windows.Forms.MenuItem menuItem8;
        private System.Windows.Forms.MenuItem menuItem6;
        private Panel pnlPreviewAnchor;
        private MenuItem menuView;
        private MenuItem menuTop;
        private MenuItem menuFront;
        private MenuItem menuRight;
        private MenuItem menuIso;
        private MenuItem menuFitModel;
        private MenuItem menuItem2;
        private MenuItem menuFitEnvelope;
        private MenuItem menuItem11;
        private MenuItem menuItem12;
        private MenuItem menuItem13;
        private MenuItem menuPreviewDisplay;
        private MenuItem menuStlDisplay;
        private MenuItem menuAllLayerDisplay;
        private MenuItem menuSingleLayerDisplay;
        private MenuItem menuShadeToolpathDisplay;
        private MenuItem menuClose;
        private MenuItem menuTools;
        private MenuItem menuStlReport;
        private MenuItem menuPartSummary;
        private MenuItem menuProcessingHistory;
        private MenuItem menuStatusNotify;
        private MenuItem menuItem3;
        private MenuItem menuItem14;
        /// <summary>
        /// Chooses whether output job names get .cmb.gz or .cmb. ParseCommandLine reads it when it
        /// normalizes /cmbname, so it must be set before parsing.
        /// </summary>
        private bool _zipCMB;
        private ArrayList _assemblyStack;
        private ImageList appIcoList;
        private bool _startMinimized;
        private TableLayoutPanel tblGeneralBottom;
        private UserControl obdaviaView;
        /// <summary>
        /// Re-entry guard shared by all six tab Enter handlers.
        /// </summary>
        private bool _legacyGL;
        /// <summary>
        /// Set by exit() just before Application.Exit. It stops the tab Enter handlers and keeps
        /// Form1_Closing from calling exit() a second time.
        /// </summary>
        private bool _enteringTab;
        public static bool _exitingAppl;
        /// <summary>
        /// Two-entry help context, section first and page second. Each tab Enter handler fills it
        /// before passing it to dynHelp1.
        /// </summary>
        private string[] _sarrContext;
        private ButtonPanel.CommandContext _previewContext;
        /// <summary>
        /// Stored layout measurements shared by the resize code: the minimum sizes with and without
        /// help, the margin around the document, the help width and the largest dock container
        /// size.
        /// </summary>
        private Form1Sizes _formSizes;
        /// <summary>
        /// Re-entry guard for DynamicHelpSizeManager, whose own width changes raise the resize
        /// events that call it again.
        /// </summary>
        private bool _doingResize;
        /// <summary>
        /// Set only while dctDynamicHelp_Closing shrinks the window, so Form1_Resize and
        /// DynamicHelpSizeManager leave the dock widths alone meanwhile.
        /// </summary>
        private bool _helpClosing;
        private bool _shadeToolpaths;
        private PartSummaryInfo _partSummaryInfo;
        /// <summary>
        /// Enabled flags of every second-level menu item, in menu order. InitMenuState sizes it,
        /// CacheMenuState fills it and RestoreMenuState reads it back.
        /// </summary>
        private bool[] _subMenuState;
        /// <summary>
        /// Screenshot taken before the print dialog opens. PrintPageEventHandler draws it and
        /// PrintEndPageEventHandler clears it.
        /// </summary>
        private Image _capturedScreen;
        /// <summary>
        /// Engine view flags saved by PushStlOnlyView and sent back to the engine by
        /// PopStlOnlyView.
        /// </summary>
        private string _saveViewToolpath;
        private string _saveViewContour;
        private string _saveViewStl;
        /// <summary>
        /// File of serialized PartSummaryInfo records. menuProcessingHistory_Click reads it and
        /// DeleteProcessHistory removes it.
        /// </summary>
        private string _stlHistoryFileName;
        /// <summary>
        /// Shared resource managers. HandleUnhandledException tests rmApp for null to choose
        /// between localized text and built-in English text.
        /// </summary>
        public static System.Resources.ResourceManager rmApp = null;
        public static System.Resources.ResourceManager rmStr = null;
        public static System.Resources.ResourceManager rmPucApp = null;
        /// <summary>
        /// Set by ManageRaldezaProcess when another process with this assembly's name is already
        /// running.
        /// </summary>
        public static bool _raldezaRunning = false;
        /// <summary>
        /// Startup splash window; OnLoad closes it when one was set.
        /// </summary>
        public static RaldezaSplash _splash = null;
        private System.ComponentModel.IContainer components;

        // Subscribe to DisplayUnit changes - Called from Main()
        public void ExportSubjects(ArrayList subjects)
        {
            // Creates the two subjects this form owns, keeps them in fields and adds them to the
            // shared list so that later ImportSubjects passes can find them.
            commonnet.DisplayUnits du = new commonnet.DisplayUnits();
            _displayUnits = du;
            subjects.Add(du);

            RandDOptions rndOptions = new RandDOptions();
            _rndOptions = rndOptions;
            subjects.Add(rndOptions);
        }

        /// <summary>
        /// Picks the shared subjects out of the list by exact runtime type name; any other object,
        /// including a derived type, is skipped. When a type occurs twice, the later object
        /// replaces the field, but handlers stay attached to both. The DisplayUnits taken here may
        /// replace the instance that ExportSubjects created.
        /// </summary>
        public void ImportSubjects(ArrayList subjects)
        {
            String sType;
            Object obj;

            foreach (object o in subjects)
            {
                obj = o;
                sType = obj.GetType().ToString();
                if (sType.Equals("commonnet.DisplayUnits"))
                {
                    _displayUnits = (commonnet.DisplayUnits) obj;
                    // From here on, a unit change by any owner reaches DisplayUnitChangeHandler,
                    // which refreshes the open views and writes the choice to the registry.
                    _displayUnits.UnitChangeEvent += new commonnet.DisplayUnits.DisplayUnitEventHandler(DisplayUnitChangeHandler);
                }
                else if (sType.Equals("commonnet.StlSize"))
                {
                    _stlSize = (commonnet.StlSize)obj;
                }
                else if (sType.Equals("commonnet.ModelerInfo"))
                {
                    _modelerInfo = (commonnet.ModelerInfo) obj;
                    // Modeler name changes are forwarded to the system view by
                    // ModelerChangedHandler.
                    _modelerInfo.ModelerNameChangeEvent += new commonnet.ModelerInfo.ModelerNameEventHandler(ModelerChangedHandler);
                }
            }
        }

        /// <summary>
        /// Writes each persisted control in a fixed order as consecutive BinaryFormatter records in
        /// one file, with this form's own record last. RestoreSettings reads the records in exactly
        /// this order, so any change to the order, or to how many records a control writes, has to
        /// be made on both sides. Errors are only logged, and the stream is closed either way.
        /// </summary>
        public void SaveSettings()
        {
            FileStream fs = null;

            try
            {
                string userPath = RaldezaUtil.GetUserAppDataPath(false);
                fs = new FileStream(String.Format("{0}\\{1}", userPath, _settingsFilename), FileMode.OpenOrCreate);
                BinaryFormatter bf = new BinaryFormatter();

                gbcSelect3DPrinter.SaveSettings(bf, fs);
                printerOptionsControl1.SaveSettings(bf, fs);
                printerQueueControl1.SaveSettings(bf, fs);
                printerServicesControl1.SaveSettings(bf, fs);
                processHistoryControl.SaveSettings(bf, fs);
                printerPackingControl1.SaveSettings(bf, fs);
                SaveSettings(bf, fs);
            }
            catch (Exception e)
            {
                Debug.WriteLine(String.Format("CATEX: ** Excep in Form1.SaveSettings(), [{0}], [{1}]", e.Message, e.ToString()));
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
            }
        }

        /// <summary>
        /// Reads the settings file in the order SaveSettings wrote it. A missing file is not an
        /// error: default units are applied and the file is first written at exit. Any exception,
        /// such as from a truncated or differently ordered file, sets _settingsError; controls read
        /// before the failure keep their restored values and the rest stay untouched.
        /// </summary>
        public void RestoreSettings()
        {
            FileStream fs = null;
            BinaryFormatter bf;

            try
            {
                string userPath = RaldezaUtil.GetUserAppDataPath(false);
                string path = String.Format("{0}\\{1}", userPath, _settingsFilename);

                if (!File.Exists(path))
                {
                    SetDefaultDisplayUnits();
                    // Settings file will be created when the program closes.
                }
                else
                {
                    fs = new FileStream(path, FileMode.Open);
                    bf = new BinaryFormatter();

                    gbcSelect3DPrinter.RestoreSettings(bf, fs);
                    printerOptionsControl1.RestoreSettings(bf, fs);
                    printerQueueControl1.RestoreSettings(bf, fs);
                    printerServicesControl1.RestoreSettings(bf, fs);
                    processHistoryControl.RestoreSettings(bf, fs);
                    printerPackingControl1.RestoreSettings(bf, fs);
                    // Must stay last, because this form's Form1Settings record is the final one in
                    // the file.
                    RestoreSettings(bf, fs);
                }
            }
            catch (Exception e)
            {
                _settingsError = true;

                Debug.WriteLine(String.Format("CATEX: ** Excep in Form1.RestoreSettings(), [{0}], [{1}]", e.Message, e.ToString()));
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
            }
        }

        /// <summary>
        /// Applies this form's record: display units, the recent-file list and the five flags on
        /// _rndOptions. It also marks the saved window location as known, which OnLoad and
        /// Form1_Activated test.
        /// </summary>
        public void RestoreSettings(BinaryFormatter bf, FileStream fs)
        {
            // The as-cast gives null for an unexpected object, and the next line then throws
            // before _savedSettings takes it. The caller records that as a settings error.
            Form1Settings sf = bf.Deserialize(fs) as Form1Settings;

            _displayUnits.SetUnits(this, sf.DisplayUnits);
            _savedSettings = sf;
            _settingsLocKnown = true;

            // Walks from the oldest entry to the newest because each Update_MRU call puts its name
            // on top. Names [a, b, c, d] are added as d, c, b, a and end up as items 1 to 4 in the
            // saved order. A name whose file is missing is dropped once another name is pushed
            // above it.
            for (int i = 3; i >= 0; --i)
            {
                Update_MRU(sf.MruNames[i]);
            }

            _rndOptions.SetAllowTClassDownload(this, sf.AllowTClassDownload);
            _rndOptions.SetAllowTClassPMDAcroSharing(this, sf.AllowPMDAcroSharing);
            _rndOptions.SetAllowVT2Sharing(this, sf.AllowVT2Sharing);
            _rndOptions.SetAllowNoneRequiredTower(this, sf.AllowNoneRequiredTower);
            _rndOptions.SetAllowUnknownMaterialDownload(this, sf.AllowUnknownMaterialDownload);
        }

        /// <summary>
        /// Deletes the settings file and reapplies the default units, so the next start takes the
        /// no-file path in RestoreSettings. exit() calls this instead of SaveSettings when
        /// _resetOnExit is set. A missing file is not an error for File.Delete.
        /// </summary>
        public void ResetSettings()
        {
            try
            {
                String userPath = RaldezaUtil.GetUserAppDataPath(false);
                File.Delete(String.Format("{0}\\{1}", userPath, _settingsFilename));
                SetDefaultDisplayUnits();
            }
            catch (Exception e)
            {
                Debug.WriteLine(String.Format("CATEX: ** Excep in Form1.ResetSettings(), [{0}], [{1}]", e.Message, e.ToString()));
            }
        }

        /// <summary>
        /// Add and remove are synchronized on this instance, so handlers can be attached or
        /// detached safely from several threads.
        /// </summary>
        public event SettingsChangedEventHandler SettingsChangedEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                _settingsChangedHandler = (SettingsChangedEventHandler)Delegate.Combine(_settingsChangedHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                _settingsChangedHandler = (SettingsChangedEventHandler)Delegate.Remove(_settingsChangedHandler, value);
            }
        }
        [SpecialName]
        protected void raise_SettingsChangedEvent(Object sender)
        {
            // Copying the delegate to a local first means a handler removed on another thread
            // after the null check cannot leave a null to call.
            SettingsChangedEventHandler temp = _settingsChangedHandler;
            if (temp != null) temp(sender);
        }

        /// <summary>
        /// Asks the engine for its current display units with a 100-character reply buffer. The
        /// reply is applied through the shared DisplayUnits subject, which notifies its
        /// subscribers.
        /// </summary>
        public void initializeDisplayValues()
        {
            StringBuilder sb = new StringBuilder(100);
            StringBuilder du = new StringBuilder(100);

            sb.Append("set displayUnits");
            Module1.doInsightCmd(sb.ToString(), du, du.Capacity);
            _displayUnits.SetUnits(this, du.ToString());
        }

        // Needs to be called anytime the preview control is moved back to the General tab.
        public void restoreGLPreviewSize()
        {
            // The coordinates are relative to gbcPreview's current parent. After
            // addPreviewToGeneral that parent is the general tab's anchor panel, so the preview
            // fills that panel exactly.
            Point p = new Point(0, 0);

            gbcPreview.Location = p;
            gbcPreview.resize(pnlPreviewAnchor.Width, pnlPreviewAnchor.Height, PrinterPreview.ResizeGLMode.GEN);
        }
        
        // CreateOpenGL must be running in the context of the main (Form1) thread
        private void CreateOpenGL()
        {
            // Called from the CheckForUpdates worker thread. Invoke re-enters this method on the
            // UI thread and blocks the worker until it returns, so the else branch runs only on
            // the UI thread.
            if (this.InvokeRequired)
            {
                this.Invoke(_createOpenGLDelegate);
            }
            else
            {
                COpenGL openGLContext = null;

                Graphics g = this.CreateGraphics();
                float xDPI = g.DpiX;
                float yDPI = g.DpiY;
                // _modelerInfo must already have been imported. If it is null, the exception
                // crosses Invoke back to CheckForUpdates, which logs it and skips the update check
                // as well.
                bool statusNotify = _modelerInfo.StatusNotifySettings.Enabled;
                int numberEMails = _modelerInfo.StatusNotifySettings.EMailRecipients.Count;
                int numberModelers = _modelerInfo.StatusNotifySettings.Modelers.Count;

                // A throwaway 100 by 100 context is created only to learn the OpenGL version and
                // whether a 3.3 context is available. It is disposed before the trace log is
                // initialized with those results and the screen DPI.
                openGLContext = new COpenGL(this, 100, 100);
                bool useOpenGL33 = openGLContext.IsGL33Context();
                String openGLVersion = openGLContext.GetMajorMinorOpenGLVersion();
                if (openGLContext != null) { ((IDisposable)openGLContext).Dispose(); }
                MSTrace.DbgInit(Assembly.GetExecutingAssembly(), xDPI, yDPI, RaldezaUtil.StrataDatadir,
                    statusNotify, numberEMails, numberModelers, openGLVersion, useOpenGL33);
                Debug.WriteLine(String.Format("CATEX: OpenGL Version:  {0} | useOpenGL33:  {1}\n",
                                              openGLVersion,
                                              useOpenGL33.ToString()));
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // CheckForUpdates runs on a separate thread so the update launcher does not delay the
            // window; only its OpenGL probe is marshalled back to this thread.
            new Thread(new ThreadStart(CheckForUpdates)).Start();

            // Only exactly 120 DPI sets Is120DPI; 96, 144 and every other value leave it false.
            _formSizes.Is120DPI = (this.CreateGraphics().DpiX == 120f);
            _formSizes.ActualAutoScaleBase = this.AutoScaleBaseSize;

            // The form opens on the general tab, so the buttons are set the same way as in
            // generalTab_Enter: Print shown and Process hidden.
            buttonPanel1.hidePrint(false);
            buttonPanel1.hideProcess(true);

            // The saved location is applied only after a settings record was read; otherwise
            // Windows chooses where the window appears.
            if (_settingsLocKnown)
            {
                this.Location = _savedSettings.Location;
            }

            // _savedSettings must be non-null here even when no settings file existed. The
            // engine's shadeToolpath variable is set to match the saved preference.
            menuShadeToolpathDisplay.Checked = _savedSettings.ShadeToolpaths;
            if (menuShadeToolpathDisplay.Checked)
            {
                Module1.doInsightCmd("setVar shadeToolpath true", null, 0);
            }
            else
            {
                Module1.doInsightCmd("setVar shadeToolpath false", null, 0);
            }

            // Worked example: a form 1000 wide with doc 700 and help container 290 gives a
            // WindowMargin of 10. The help container is then set to the difference of the two
            // minimum widths, for example 1100 - 800 = 300, and the doc to the plain minimum width
            // less 8.
            DockContainer help = GetDynamicDockContainer(DockStyle.Right);
            _formSizes.WindowMargin = this.Width - this.doc.Width - help.Width;
            Size helpSize = _formSizes.MinimumSizeHelp;
            Size minSize = _formSizes.MinimumSize;
            help.Width = helpSize.Width - minSize.Width;
            this.doc.Width = _formSizes.MinimumSize.Width - 8;

            // With help off, the current help container size is kept in RightSize so that
            // menuHelpDynamic_Click can reopen help at that width.
            menuHelpDynamic.Checked = _savedSettings.DynamicHelp;
            if (!menuHelpDynamic.Checked)
            {
                _formSizes.RightSize = help.Size;
                this.dctDynamicHelp.Close();
                this.MinimumSize = _formSizes.MinimumSize;
            }
            else
            {
                this.dctDynamicHelp.Width = help.Width - 4;
                this.MinimumSize = _formSizes.MinimumSizeHelp;
            }

            // The window starts at the minimum size for the current help state; Form1_Activated
            // later applies the saved window and doc sizes.
            Size s = this.MinimumSize;
            this.Size = s;

            this.pboxDesignjet3DBanner.Height = 42;
            this.pboxDimensionBanner.Height = 42;

            if (_splash != null)
            {
                _splash.Close();
            }

            StringBuilder runtimeModel = new StringBuilder(16);
            // A RaldezaBuild reply of "0" shows the runtime warning. Any other reply, including an
            // empty one, shows nothing.
            Module1.doInsightCmd("set RaldezaBuild", runtimeModel, runtimeModel.Capacity);
            if (runtimeModel.ToString().Equals("0"))
            {
                if (RaldezaUtil.IsDesignjet3D())
                {
                    MessageBox.Show(Form1.rmApp.GetString("Form1.CatalystEXRuntimeWarningTextDesignjet"), Form1.rmApp.GetString("Form1.CatalystEXRuntimeWarningTitleDesignjet"),
                                                          MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    MessageBox.Show(Form1.rmApp.GetString("Form1.CatalystEXRuntimeWarningText"), Form1.rmApp.GetString("Form1.CatalystEXRuntimeWarningTitle"),
                                                          MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }

            // Any Activated event raised before this point was ignored because _loadComplete was
            // false. Raising it here runs the one-time startup pass in Form1_Activated, including
            // the command line.
            this.Update();
            _loadComplete = true;
            OnActivated(e);
        }

        /// <summary>
        /// Only the exact en-US UI culture gets inches; every other culture, en-GB and the
        /// invariant culture included, gets millimetres.
        /// </summary>
        protected void SetDefaultDisplayUnits()
        {
            if (string.Equals(Thread.CurrentThread.CurrentUICulture.ToString(), "en-US"))
            {
                _displayUnits.SetUnits(this, "inches");
            }
            else
            {
                _displayUnits.SetUnits(this, "mm");
            }
        }

        public static void ManageRaldezaProcess()
        {
            // GetProcessesByName includes this process, so a count above one means at least one
            // other process with the same name is running. The flag is only ever set here, never
            // cleared.
            if (Process.GetProcessesByName(Assembly.GetExecutingAssembly().GetName().Name).Length > 1)
            {
                _raldezaRunning = true;
            }
        }

        /// <summary>
        /// Worker-thread body started by OnLoad. It runs the OpenGL probe on the UI thread, reads
        /// the phone-home modeler list outside one build type, starts the silent updater and, when
        /// a modeler has a pending job log, asks the button panel to fetch it. An exception ends
        /// the sequence at that step and is only logged.
        /// </summary>
        public void CheckForUpdates()
        {
            try
            {
                CreateOpenGL();
                if (!RaldezaUtil.IsDesignjet3D())
                {
                    PHModelerFile.ReadPhoneHomeModelerList(RaldezaUtil.StrataDatadir);
                }
                DoCheckForUpdates(UpdateCheckType.SILENT);
                if (!RaldezaUtil.IsDesignjet3D() && PHModelerFile.NeedAPendingJobLog())
                {
                    PHModelerHWM modeler = PHModelerFile.GetModelerWithPendingJobLog();
                    // An empty name means no modeler qualified, so no fetch is started.
                    if (!modeler.ModelerName.Equals(""))
                    {
                        buttonPanel1.GetJobLogThread(modeler.ModelerName, modeler.ModelerIP);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine(String.Format("** Exception in Form1::CheckForUpdates: {0}", e.Message));
            }
        }

        /// <summary>
        /// Body of the thread started by the Help update menu item.
        /// </summary>
        public void CheckForUpdatesFromMenu()
        {
            DoCheckForUpdates(UpdateCheckType.MENU);
        }

        /// <summary>
        /// Launches an external updater, chosen by build type, from the machine-wide application
        /// data folder, and returns at once without waiting for it. SILENT is used at startup and
        /// MENU from the Help menu. A missing executable or a failed launch only produces a log
        /// line.
        /// </summary>
        public void DoCheckForUpdates(UpdateCheckType checkType)
        {
            try
            {
                string updaterPath = null;
                if (RaldezaUtil.IsCatalystEX())
                {
                    updaterPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Dimension");
                    updaterPath = Path.Combine(updaterPath, "Check For Updates");
                    updaterPath = Path.Combine(updaterPath, "CatExUpdater.exe");
                }
                else if (RaldezaUtil.IsDesignjet3D())
                {
                    updaterPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "MellaDor");
                    updaterPath = Path.Combine(updaterPath, "DesignJet3D");
                    updaterPath = Path.Combine(updaterPath, "DbgLogger");
                    updaterPath = Path.Combine(updaterPath, "DbgLogger.exe");
                }
                else
                {
                    updaterPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Brisavia");
                    updaterPath = Path.Combine(updaterPath, "Check For Updates");
                    updaterPath = Path.Combine(updaterPath, "InsightUpdater.exe");
                }

                string arguments = null;
                // Any checkType other than SILENT or MENU leaves the arguments null.
                if (checkType == UpdateCheckType.SILENT)
                {
                    arguments = "/silent /NOFOCUS";
                }
                else if (checkType == UpdateCheckType.MENU)
                {
                    arguments = "/app /NOFOCUS";
                }
                Process.Start(updaterPath, arguments);
            }
            catch (Exception e)
            {
                Debug.WriteLine(String.Format("CATEX: ** Excep in Form1.DoCheckForUpdates(), [{0}]", e.ToString()));
            }
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.timerRedraw = new System.Windows.Forms.Timer(this.components);
            this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
            this.menuFile = new System.Windows.Forms.MenuItem();
            this.menuNew = new System.Windows.Forms.MenuItem();
            this.menuOpen = new System.Windows.Forms.MenuItem();
            this.menuInsert = new System.Windows.Forms.MenuItem();
            this.menuClose = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuSave = new System.Windows.Forms.MenuItem();
            this.menuSaveAs = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.menuPrintScreen = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuMRU1 = new System.Windows.Forms.MenuItem();
            this.menuMRU2 = new System.Windows.Forms.MenuItem();
            this.menuMRU3 = new System.Windows.Forms.MenuItem();
            this.menuMRU4 = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.menuExit = new System.Windows.Forms.MenuItem();
            this.menuView = new System.Windows.Forms.MenuItem();
            this.menuPreviewDisplay = new System.Windows.Forms.MenuItem();
            this.menuStlDisplay = new System.Windows.Forms.MenuItem();
            this.menuItem12 = new System.Windows.Forms.MenuItem();
            this.menuAllLayerDisplay = new System.Windows.Forms.MenuItem();
            this.menuSingleLayerDisplay = new System.Windows.Forms.MenuItem();
            this.menuItem13 = new System.Windows.Forms.MenuItem();
            this.menuShadeToolpathDisplay = new System.Windows.Forms.MenuItem();
            this.menuItem11 = new System.Windows.Forms.MenuItem();
            this.menuFitModel = new System.Windows.Forms.MenuItem();
            this.menuFitEnvelope = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuTop = new System.Windows.Forms.MenuItem();
            this.menuFront = new System.Windows.Forms.MenuItem();
            this.menuRight = new System.Windows.Forms.MenuItem();
            this.menuIso = new System.Windows.Forms.MenuItem();
            this.menuTools = new System.Windows.Forms.MenuItem();
            this.menuPartSummary = new System.Windows.Forms.MenuItem();
            this.menuStlReport = new System.Windows.Forms.MenuItem();
            this.menuProcessingHistory = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuStatusNotify = new System.Windows.Forms.MenuItem();
            this.menuItem14 = new System.Windows.Forms.MenuItem();
            this.menuResetOptions = new System.Windows.Forms.MenuItem();
            this.menuOptions = new System.Windows.Forms.MenuItem();
            this.menuSystems = new System.Windows.Forms.MenuItem();
            this.menuHelp = new System.Windows.Forms.MenuItem();
            this.menuHelpContents = new System.Windows.Forms.MenuItem();
            this.menuHelpDynamic = new System.Windows.Forms.MenuItem();
            this.menuItem8 = new System.Windows.Forms.MenuItem();
            this.menuHelpUpdate = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.menuAbout = new System.Windows.Forms.MenuItem();
            this.menuSaveAsJob = new System.Windows.Forms.MenuItem();
            this.leftSandDock = new TD.SandDock.DockContainer();
            this.dctLeftDockWindow = new TD.SandDock.DockableWindow();
            this.sandDockManager1 = new TD.SandDock.SandDockManager();
            this.rightSandDock = new TD.SandDock.DockContainer();
            this.dctDynamicHelp = new TD.SandDock.DockableWindow();
            this.bottomSandDock = new TD.SandDock.DockContainer();
            this.topSandDock = new TD.SandDock.DockContainer();
            this.doc = new TD.SandDock.DocumentContainer();
            this.pboxDimensionBanner = new System.Windows.Forms.PictureBox();
            this.pboxDesignjet3DBanner = new System.Windows.Forms.PictureBox();
            this.generalTab = new TD.SandDock.TabbedDocument();
            this.tblGeneralBottom = new System.Windows.Forms.TableLayoutPanel();
            this.pnlPreviewAnchor = new System.Windows.Forms.Panel();
            this.buttonPanel1 = new ButtonPanel.ButtonPanelControl();
            this.gbcSelect3DPrinter = new PrinterSelect.PrinterSelectControl();
            this.statusTab = new TD.SandDock.TabbedDocument();
            this.printerQueueControl1 = new PrinterQueue.PrinterQueueControl();
            this.servicesTab = new TD.SandDock.TabbedDocument();
            this.printerServicesControl1 = new PrinterServices.PrinterServicesControl();
            this.packTab = new TD.SandDock.TabbedDocument();
            this.preferencesTab = new TD.SandDock.TabbedDocument();
            this.gbcPreview = new PrinterPreview.PrinterPreviewControl();
            this.orientPanelControl1 = new OrientPanel.OrientPanelControl();
            this.pnlOrientPreviewAnchor = new System.Windows.Forms.Panel();
            this.scheduleTab = new TD.SandDock.TabbedDocument();
            this.processHistoryControl = new RaldezaControls.ProcessHistoryControl();
            this.partSummaryControl = new RaldezaControls.PartSummaryControl();
            this.raldezaStatusBar1 = new commonnet.RaldezaStatusBar();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.printDialog1 = new System.Windows.Forms.PrintDialog();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.helpForm = new System.Windows.Forms.Form();
            this.appIcoList = new System.Windows.Forms.ImageList(this.components);
            this.printerOptionsControl1 = new PrinterOptions.PrinterOptionsControl();
            this.printerPackingControl1 = new PrinterPacking.PrinterPackingControl();
            this.leftSandDock.SuspendLayout();
            this.rightSandDock.SuspendLayout();
            this.doc.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pboxDimensionBanner)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pboxDesignjet3DBanner)).BeginInit();
            this.generalTab.SuspendLayout();
            this.tblGeneralBottom.SuspendLayout();
            this.statusTab.SuspendLayout();
            this.servicesTab.SuspendLayout();
            this.packTab.SuspendLayout();
            this.preferencesTab.SuspendLayout();
            this.SuspendLayout();
            // 
            // timerRedraw
            // 
            this.timerRedraw.Interval = 50;
            this.timerRedraw.Tick += new System.EventHandler(this.timerRedraw_Tick);
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuFile,
            this.menuView,
            this.menuTools,
            this.menuSystems,
            this.menuHelp});
            // 
            // menuFile
            // 
            this.menuFile.Index = 0;
            this.menuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuNew,
            this.menuOpen,
            this.menuInsert,
            this.menuClose,
            this.menuItem1,
            this.menuSave,
            this.menuSaveAs,
            this.menuItem5,
            this.menuPrintScreen,
            this.menuItem4,
            this.menuMRU1,
            this.menuMRU2,
            this.menuMRU3,
            this.menuMRU4,
            this.menuItem7,
            this.menuExit});
            resources.ApplyResources(this.menuFile, "menuFile");
            // 
            // menuNew
            // 
            this.menuNew.Index = 0;
            resources.ApplyResources(this.menuNew, "menuNew");
            this.menuNew.Click += new System.EventHandler(this.menuOpen_Click);
            // 
            // menuOpen
            // 
            this.menuOpen.Index = 1;
            resources.ApplyResources(this.menuOpen, "menuOpen");
            this.menuOpen.Click += new System.EventHandler(this.menuOpen_Click);
            // 
            // menuInsert
            // 
            this.menuInsert.Index = 2;
            resources.ApplyResources(this.menuInsert, "menuInsert");
            this.menuInsert.Click += new System.EventHandler(this.menuInsert_Click);
            // 
            // menuClose
            // 
            this.menuClose.Index = 3;
            resources.ApplyResources(this.menuClose, "menuClose");
            this.menuClose.Click += new System.EventHandler(this.menuClose_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 4;
            resources.ApplyResources(this.menuItem1, "menuItem1");
            // 
            // menuSave
            // 
            this.menuSave.Index = 5;
            resources.ApplyResources(this.menuSave, "menuSave");
            this.menuSave.Click += new System.EventHandler(this.menuSave_Click);
            // 
            // menuSaveAs
            // 
            this.menuSaveAs.Index = 6;
            resources.ApplyResources(this.menuSaveAs, "menuSaveAs");
            this.menuSaveAs.Click += new System.EventHandler(this.menuSaveAs_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 7;
            resources.ApplyResources(this.menuItem5, "menuItem5");
            // 
            // menuPrintScreen
            // 
            this.menuPrintScreen.Index = 8;
            resources.ApplyResources(this.menuPrintScreen, "menuPrintScreen");
            this.menuPrintScreen.Click += new System.EventHandler(this.menuPrintScreen_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 9;
            resources.ApplyResources(this.menuItem4, "menuItem4");
            // 
            // menuMRU1
            // 
            resources.ApplyResources(this.menuMRU1, "menuMRU1");
            this.menuMRU1.Index = 10;
            this.menuMRU1.Click += new System.EventHandler(this.menuMRU_Click);
            // 
            // menuMRU2
            // 
            resources.ApplyResources(this.menuMRU2, "menuMRU2");
            this.menuMRU2.Index = 11;
            this.menuMRU2.Click += new System.EventHandler(this.menuMRU_Click);
            // 
            // menuMRU3
            // 
            resources.ApplyResources(this.menuMRU3, "menuMRU3");
            this.menuMRU3.Index = 12;
            this.menuMRU3.Click += new System.EventHandler(this.menuMRU_Click);
            // 
            // menuMRU4
            // 
            resources.ApplyResources(this.menuMRU4, "menuMRU4");
            this.menuMRU4.Index = 13;
            this.menuMRU4.Click += new System.EventHandler(this.menuMRU_Click);
            // 
            // menuItem7
            // 
            this.menuItem7.Index = 14;
            resources.ApplyResources(this.menuItem7, "menuItem7");
            // 
            // menuExit
            // 
            this.menuExit.Index = 15;
            resources.ApplyResources(this.menuExit, "menuExit");
            this.menuExit.Click += new System.EventHandler(this.menuExit_Click);
            // 
            // menuView
            // 
            this.menuView.Index = 1;
            this.menuView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuPreviewDisplay,
            this.menuItem11,
            this.menuFitModel,
            this.menuFitEnvelope,
            this.menuItem2,
            this.menuTop,
            this.menuFront,
            this.menuRight,
            this.menuIso});
            resources.ApplyResources(this.menuView, "menuView");
            // 
            // menuPreviewDisplay
            // 
            this.menuPreviewDisplay.Index = 0;
            this.menuPreviewDisplay.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuStlDisplay,
            this.menuItem12,
            this.menuAllLayerDisplay,
            this.menuSingleLayerDisplay,
            this.menuItem13,
            this.menuShadeToolpathDisplay});
            resources.ApplyResources(this.menuPreviewDisplay, "menuPreviewDisplay");
            this.menuPreviewDisplay.Popup += new System.EventHandler(this.menuPreviewDisplay_Popup);
            // 
            // menuStlDisplay
            // 
            this.menuStlDisplay.Index = 0;
            resources.ApplyResources(this.menuStlDisplay, "menuStlDisplay");
            this.menuStlDisplay.Click += new System.EventHandler(this.menuDisplayChange_Click);
            // 
            // menuItem12
            // 
            this.menuItem12.Index = 1;
            resources.ApplyResources(this.menuItem12, "menuItem12");
            // 
            // menuAllLayerDisplay
            // 
            this.menuAllLayerDisplay.Index = 2;
            resources.ApplyResources(this.menuAllLayerDisplay, "menuAllLayerDisplay");
            this.menuAllLayerDisplay.Click += new System.EventHandler(this.menuDisplayChange_Click);
            // 
            // menuSingleLayerDisplay
            // 
            this.menuSingleLayerDisplay.Index = 3;
            resources.ApplyResources(this.menuSingleLayerDisplay, "menuSingleLayerDisplay");
            this.menuSingleLayerDisplay.Click += new System.EventHandler(this.menuDisplayChange_Click);
            // 
            // menuItem13
            // 
            this.menuItem13.Index = 4;
            resources.ApplyResources(this.menuItem13, "menuItem13");
            // 
            // menuShadeToolpathDisplay
            // 
            this.menuShadeToolpathDisplay.Index = 5;
            resources.ApplyResources(this.menuShadeToolpathDisplay, "menuShadeToolpathDisplay");
            this.menuShadeToolpathDisplay.Click += new System.EventHandler(this.menuDisplayChange_Click);
            // 
            // menuItem11
            // 
            this.menuItem11.Index = 1;
            resources.ApplyResources(this.menuItem11, "menuItem11");
            // 
            // menuFitModel
            // 
            this.menuFitModel.Index = 2;
            resources.ApplyResources(this.menuFitModel, "menuFitModel");
            this.menuFitModel.Click += new System.EventHandler(this.menuView_Click);
            // 
            // menuFitEnvelope
            // 
            this.menuFitEnvelope.Index = 3;
            resources.ApplyResources(this.menuFitEnvelope, "menuFitEnvelope");
            this.menuFitEnvelope.Click += new System.EventHandler(this.menuView_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 4;
            resources.ApplyResources(this.menuItem2, "menuItem2");
            // 
            // menuTop
            // 
            this.menuTop.Index = 5;
            resources.ApplyResources(this.menuTop, "menuTop");
            this.menuTop.Click += new System.EventHandler(this.menuView_Click);
            // 
            // menuFront
            // 
            this.menuFront.Index = 6;
            resources.ApplyResources(this.menuFront, "menuFront");
            this.menuFront.Click += new System.EventHandler(this.menuView_Click);
            // 
            // menuRight
            // 
            this.menuRight.Index = 7;
            resources.ApplyResources(this.menuRight, "menuRight");
            this.menuRight.Click += new System.EventHandler(this.menuView_Click);
            // 
            // menuIso
            // 
            this.menuIso.Index = 8;
            resources.ApplyResources(this.menuIso, "menuIso");
            this.menuIso.Click += new System.EventHandler(this.menuView_Click);
            // 
            // menuTools
            // 
            this.menuTools.Index = 2;
            this.menuTools.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuPartSummary,
            this.menuStlReport,
            this.menuProcessingHistory,
            this.menuItem3,
            this.menuStatusNotify,
            this.menuItem14,
            this.menuResetOptions,
            this.menuOptions});
            resources.ApplyResources(this.menuTools, "menuTools");
            // 
            // menuPartSummary
            // 
            this.menuPartSummary.Index = 0;
            resources.ApplyResources(this.menuPartSummary, "menuPartSummary");
            this.menuPartSummary.Click += new System.EventHandler(this.menuPartSummary_Click);
            // 
            // menuStlReport
            // 
            this.menuStlReport.Index = 1;
            resources.ApplyResources(this.menuStlReport, "menuStlReport");
            this.menuStlReport.Click += new System.EventHandler(this.menuStlReport_Click);
            // 
            // menuProcessingHistory
            // 
            this.menuProcessingHistory.Index = 2;
            resources.ApplyResources(this.menuProcessingHistory, "menuProcessingHistory");
            this.menuProcessingHistory.Click += new System.EventHandler(this.menuProcessingHistory_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 3;
            resources.ApplyResources(this.menuItem3, "menuItem3");
            // 
            // menuStatusNotify
            // 
            this.menuStatusNotify.Index = 4;
            resources.ApplyResources(this.menuStatusNotify, "menuStatusNotify");
            this.menuStatusNotify.Click += new System.EventHandler(this.menuStatusNotify_Click);
            // 
            // menuItem14
            // 
            this.menuItem14.Index = 5;
            resources.ApplyResources(this.menuItem14, "menuItem14");
            // 
            // menuResetOptions
            // 
            this.menuResetOptions.Index = 6;
            resources.ApplyResources(this.menuResetOptions, "menuResetOptions");
            this.menuResetOptions.Click += new System.EventHandler(this.menuResetOptions_Click);
            // 
            // menuOptions
            // 
            this.menuOptions.Index = 7;
            resources.ApplyResources(this.menuOptions, "menuOptions");
            this.menuOptions.Click += new System.EventHandler(this.menuOptions_Click);
            // 
            // menuSystems
            // 
            this.menuSystems.Index = 3;
            resources.ApplyResources(this.menuSystems, "menuSystems");
            // 
            // menuHelp
            // 
            this.menuHelp.Index = 4;
            this.menuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuHelpContents,
            this.menuHelpDynamic,
            this.menuItem8,
            this.menuHelpUpdate,
            this.menuItem6,
            this.menuAbout});
            resources.ApplyResources(this.menuHelp, "menuHelp");
            // 
            // menuHelpContents
            // 
            this.menuHelpContents.Index = 0;
            resources.ApplyResources(this.menuHelpContents, "menuHelpContents");
            this.menuHelpContents.Click += new System.EventHandler(this.menuHelpContents_Click);
            // 
            // menuHelpDynamic
            // 
            this.menuHelpDynamic.Checked = true;
            this.menuHelpDynamic.Index = 1;
            resources.ApplyResources(this.menuHelpDynamic, "menuHelpDynamic");
            this.menuHelpDynamic.Click += new System.EventHandler(this.menuHelpDynamic_Click);
            // 
            // menuItem8
            // 
            this.menuItem8.Index = 2;
            resources.ApplyResources(this.menuItem8, "menuItem8");
            // 
            // menuHelpUpdate
            // 
            this.menuHelpUpdate.Index = 3;
            resources.ApplyResources(this.menuHelpUpdate, "menuHelpUpdate");
            this.menuHelpUpdate.Click += new System.EventHandler(this.menuHelpUpdate_Click);
            // 
            // menuItem6
            // 
            this.menuItem6.Index = 4;
            resources.ApplyResources(this.menuItem6, "menuItem6");
            // 
            // menuAbout
            // 
            this.menuAbout.Index = 5;
            resources.ApplyResources(this.menuAbout, "menuAbout");
            this.menuAbout.Click += new System.EventHandler(this.menuAbout_Click);
            // 
            // menuSaveAsJob
            // 
            this.menuSaveAsJob.Index = -1;
            resources.ApplyResources(this.menuSaveAsJob, "menuSaveAsJob");
            this.menuSaveAsJob.Click += new System.EventHandler(this.menuSaveAsJob_Click);
            // 
            // leftSandDock
            // 
            this.leftSandDock.Controls.Add(this.dctLeftDockWindow);
            resources.ApplyResources(this.leftSandDock, "leftSandDock");
            this.leftSandDock.LayoutSystem = new TD.SandDock.SplitLayoutSystem(0, 400, System.Windows.Forms.Orientation.Horizontal, new TD.SandDock.LayoutSystemBase[] {
            new TD.SandDock.ControlLayoutSystem(-2, 628, new TD.SandDock.DockControl[] {
                        this.dctLeftDockWindow}, this.dctLeftDockWindow, false)});
            this.leftSandDock.Manager = this.sandDockManager1;
            this.leftSandDock.Name = "leftSandDock";
            this.leftSandDock.Resize += new System.EventHandler(this.LeftSandDock_Resize);
            // 
            // dctLeftDockWindow
            // 
            this.dctLeftDockWindow.AllowClose = false;
            this.dctLeftDockWindow.AllowCollapse = false;
            this.dctLeftDockWindow.AllowFloat = false;
            this.dctLeftDockWindow.FloatingSize = new System.Drawing.Size(599, 599);
            this.dctLeftDockWindow.Guid = new System.Guid("7858bec9-bcad-4f5e-9d33-906750dddeee");
            resources.ApplyResources(this.dctLeftDockWindow, "dctLeftDockWindow");
            this.dctLeftDockWindow.Name = "dctLeftDockWindow";
            this.dctLeftDockWindow.ShowOptions = false;
            this.dctLeftDockWindow.Closing += new TD.SandDock.DockControlClosingEventHandler(this.dctLeftDockWindow_Closing);
            this.dctLeftDockWindow.Resize += new System.EventHandler(this.LeftDockWindow_Resize);
            // 
            // sandDockManager1
            // 
            this.sandDockManager1.DockSystemContainer = this;
            this.sandDockManager1.MaximumDockContainerSize = 296;
            this.sandDockManager1.MinimumDockContainerSize = 0;
            this.sandDockManager1.OwnerForm = this;
            this.sandDockManager1.Renderer = new TD.SandDock.Rendering.Office2003Renderer();
            // 
            // rightSandDock
            // 
            this.rightSandDock.Controls.Add(this.dctDynamicHelp);
            resources.ApplyResources(this.rightSandDock, "rightSandDock");
            this.rightSandDock.LayoutSystem = new TD.SandDock.SplitLayoutSystem(250, 400, System.Windows.Forms.Orientation.Horizontal, new TD.SandDock.LayoutSystemBase[] {
            new TD.SandDock.ControlLayoutSystem(292, 628, new TD.SandDock.DockControl[] {
                        this.dctDynamicHelp}, this.dctDynamicHelp, false)});
            this.rightSandDock.Manager = this.sandDockManager1;
            this.rightSandDock.Name = "rightSandDock";
            this.rightSandDock.Resize += new System.EventHandler(this.RightSandDock_Resize);
            // 
            // dctDynamicHelp
            // 
            this.dctDynamicHelp.AllowClose = false;
            this.dctDynamicHelp.AllowCollapse = false;
            this.dctDynamicHelp.AllowFloat = false;
            resources.ApplyResources(this.dctDynamicHelp, "dctDynamicHelp");
            this.dctDynamicHelp.BorderStyle = TD.SandDock.Rendering.BorderStyle.Flat;
            this.dctDynamicHelp.FloatingSize = new System.Drawing.Size(200, 400);
            this.dctDynamicHelp.Guid = new System.Guid("10704056-5361-428a-af0a-e774ec004250");
            this.dctDynamicHelp.Name = "dctDynamicHelp";
            this.dctDynamicHelp.ShowOptions = false;
            this.dctDynamicHelp.Closing += new TD.SandDock.DockControlClosingEventHandler(this.dctDynamicHelp_Closing);
            // 
            // bottomSandDock
            // 
            resources.ApplyResources(this.bottomSandDock, "bottomSandDock");
            this.bottomSandDock.LayoutSystem = new TD.SandDock.SplitLayoutSystem(250, 400);
            this.bottomSandDock.Manager = this.sandDockManager1;
            this.bottomSandDock.Name = "bottomSandDock";
            // 
            // topSandDock
            // 
            resources.ApplyResources(this.topSandDock, "topSandDock");
            this.topSandDock.LayoutSystem = new TD.SandDock.SplitLayoutSystem(250, 400);
            this.topSandDock.Manager = this.sandDockManager1;
            this.topSandDock.Name = "topSandDock";
            // 
            // doc
            // 
            this.doc.Controls.Add(this.pboxDimensionBanner);
            this.doc.Controls.Add(this.pboxDesignjet3DBanner);
            this.doc.Controls.Add(this.generalTab);
            this.doc.Controls.Add(this.statusTab);
            this.doc.Controls.Add(this.servicesTab);
            this.doc.Controls.Add(this.packTab);
            this.doc.Controls.Add(this.preferencesTab);
            this.doc.Controls.Add(this.scheduleTab);
            this.doc.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.doc, "doc");
            this.doc.Manager = this.sandDockManager1;
            this.doc.Name = "doc";
            // 
            // pboxDimensionBanner
            // 
            resources.ApplyResources(this.pboxDimensionBanner, "pboxDimensionBanner");
            this.pboxDimensionBanner.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(27)))), ((int)(((byte)(46)))));
            this.pboxDimensionBanner.Name = "pboxDimensionBanner";
            this.pboxDimensionBanner.TabStop = false;
            // 
            // pboxDesignjet3DBanner
            // 
            resources.ApplyResources(this.pboxDesignjet3DBanner, "pboxDesignjet3DBanner");
            this.pboxDesignjet3DBanner.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(79)))), ((int)(((byte)(175)))), ((int)(((byte)(0)))));
            this.pboxDesignjet3DBanner.Name = "pboxDesignjet3DBanner";
            this.pboxDesignjet3DBanner.TabStop = false;
            this.pboxDesignjet3DBanner.Visible = false;
            // 
            // generalTab
            // 
            this.generalTab.AllowClose = false;
            resources.ApplyResources(this.generalTab, "generalTab");
            this.generalTab.Controls.Add(this.tblGeneralBottom);
            this.generalTab.Controls.Add(this.buttonPanel1);
            this.generalTab.Controls.Add(this.gbcSelect3DPrinter);
            this.generalTab.FloatingSize = new System.Drawing.Size(1, 1);
            this.generalTab.Guid = new System.Guid("5c892ee5-e815-4277-af75-8353ff4a2db6");
            this.generalTab.Name = "generalTab";
            this.generalTab.Resize += new System.EventHandler(this.generalTab_Resize);
            this.generalTab.Enter += new System.EventHandler(this.generalTab_Enter);
            // 
            // tblGeneralBottom
            // 
            resources.ApplyResources(this.tblGeneralBottom, "tblGeneralBottom");
            this.tblGeneralBottom.Controls.Add(this.pnlPreviewAnchor, 0, 0);
            this.tblGeneralBottom.Controls.Add(this.printerOptionsControl1, 1, 0);
            this.tblGeneralBottom.Name = "tblGeneralBottom";
            // 
            // pnlPreviewAnchor
            // 
            resources.ApplyResources(this.pnlPreviewAnchor, "pnlPreviewAnchor");
            this.pnlPreviewAnchor.Name = "pnlPreviewAnchor";
            // 
            // buttonPanel1
            // 
            this.buttonPanel1.CmbPath = ((System.Text.StringBuilder)(resources.GetObject("buttonPanel1.CmbPath")));
            this.buttonPanel1.Context = ButtonPanel.CommandContext.GENERAL;
            resources.ApplyResources(this.buttonPanel1, "buttonPanel1");
            this.buttonPanel1.Name = "buttonPanel1";
            // 
            // gbcSelect3DPrinter
            // 
            resources.ApplyResources(this.gbcSelect3DPrinter, "gbcSelect3DPrinter");
            this.gbcSelect3DPrinter.Name = "gbcSelect3DPrinter";
            // 
            // statusTab
            // 
            this.statusTab.AllowClose = false;
            resources.ApplyResources(this.statusTab, "statusTab");
            this.statusTab.Controls.Add(this.printerQueueControl1);
            this.statusTab.FloatingSize = new System.Drawing.Size(1, 1);
            this.statusTab.Guid = new System.Guid("4c214ce5-b16b-4736-a84f-d6c94604fb3c");
            this.statusTab.Name = "statusTab";
            this.statusTab.Resize += new System.EventHandler(this.statusTab_Resize);
            this.statusTab.Enter += new System.EventHandler(this.statusTab_Enter);
            // 
            // printerQueueControl1
            // 
            resources.ApplyResources(this.printerQueueControl1, "printerQueueControl1");
            this.printerQueueControl1.Name = "printerQueueControl1";
            // 
            // servicesTab
            // 
            this.servicesTab.AllowClose = false;
            this.servicesTab.Controls.Add(this.printerServicesControl1);
            this.servicesTab.FloatingSize = new System.Drawing.Size(1, 1);
            resources.ApplyResources(this.servicesTab, "servicesTab");
            this.servicesTab.Guid = new System.Guid("7f1b9c84-e065-4a44-9bb4-f751000b2229");
            this.servicesTab.Name = "servicesTab";
            this.servicesTab.Resize += new System.EventHandler(this.servicesTab_Resize);
            this.servicesTab.Enter += new System.EventHandler(this.servicesTab_Enter);
            // 
            // printerServicesControl1
            // 
            resources.ApplyResources(this.printerServicesControl1, "printerServicesControl1");
            this.printerServicesControl1.Name = "printerServicesControl1";
            // 
            // packTab
            // 
            this.packTab.AllowClose = false;
            this.packTab.Controls.Add(this.printerPackingControl1);
            this.packTab.FloatingSize = new System.Drawing.Size(1, 1);
            resources.ApplyResources(this.packTab, "packTab");
            this.packTab.Guid = new System.Guid("00afb558-ea11-4f37-8609-a18c34469db0");
            this.packTab.Name = "packTab";
            this.packTab.Resize += new System.EventHandler(this.packTab_Resize);
            this.packTab.Enter += new System.EventHandler(this.packTab_Enter);
            // 
            // preferencesTab
            // 
            this.preferencesTab.AllowClose = false;
            this.preferencesTab.Controls.Add(this.gbcPreview);
            this.preferencesTab.Controls.Add(this.orientPanelControl1);
            this.preferencesTab.Controls.Add(this.pnlOrientPreviewAnchor);
            this.preferencesTab.FloatingSize = new System.Drawing.Size(1, 1);
            resources.ApplyResources(this.preferencesTab, "preferencesTab");
            this.preferencesTab.Guid = new System.Guid("dac28d4f-2b32-4a3f-82fe-947f593113f4");
            this.preferencesTab.Name = "preferencesTab";
            this.preferencesTab.Resize += new System.EventHandler(this.preferencesTab_Resize);
            this.preferencesTab.Enter += new System.EventHandler(this.preferencesTab_Enter);
            // 
            // gbcPreview
            // 
            resources.ApplyResources(this.gbcPreview, "gbcPreview");
            this.gbcPreview.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.gbcPreview.Name = "gbcPreview";
            // 
            // orientPanelControl1
            // 
            resources.ApplyResources(this.orientPanelControl1, "orientPanelControl1");
            this.orientPanelControl1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.orientPanelControl1.Name = "orientPanelControl1";
            // 
            // pnlOrientPreviewAnchor
            // 
            resources.ApplyResources(this.pnlOrientPreviewAnchor, "pnlOrientPreviewAnchor");
            this.pnlOrientPreviewAnchor.Name = "pnlOrientPreviewAnchor";
            // 
            // scheduleTab
            // 
            this.scheduleTab.AllowClose = false;
            resources.ApplyResources(this.scheduleTab, "scheduleTab");
            this.scheduleTab.FloatingSize = new System.Drawing.Size(1, 1);
            this.scheduleTab.Guid = new System.Guid("4c214ce5-b16b-4736-a84f-d6c94604fb3c");
            this.scheduleTab.Name = "scheduleTab";
            this.scheduleTab.Resize += new System.EventHandler(this.scheduleTab_Resize);
            this.scheduleTab.Enter += new System.EventHandler(this.scheduleTab_Enter);
            // 
            // processHistoryControl
            // 
            resources.ApplyResources(this.processHistoryControl, "processHistoryControl");
            this.processHistoryControl.Name = "processHistoryControl";
            // 
            // partSummaryControl
            // 
            resources.ApplyResources(this.partSummaryControl, "partSummaryControl");
            this.partSummaryControl.Name = "partSummaryControl";
            // 
            // raldezaStatusBar1
            // 
            resources.ApplyResources(this.raldezaStatusBar1, "raldezaStatusBar1");
            this.raldezaStatusBar1.Name = "raldezaStatusBar1";
            // 
            // helpForm
            // 
            resources.ApplyResources(this.helpForm, "helpForm");
            this.helpForm.Name = "helpForm";
            // 
            // appIcoList
            // 
            this.appIcoList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("appIcoList.ImageStream")));
            this.appIcoList.TransparentColor = System.Drawing.Color.Transparent;
            this.appIcoList.Images.SetKeyName(0, "fdmcc.ico");
            // 
            // printerOptionsControl1
            // 
            resources.ApplyResources(this.printerOptionsControl1, "printerOptionsControl1");
            this.printerOptionsControl1.Name = "printerOptionsControl1";
            this.printerOptionsControl1.PartInterior = "";
            this.printerOptionsControl1.SupportFill = "";
            // 
            // printerPackingControl1
            // 
            this.printerPackingControl1.AutoPrint = false;
            this.printerPackingControl1.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.printerPackingControl1, "printerPackingControl1");
            this.printerPackingControl1.Name = "printerPackingControl1";
            this.printerPackingControl1.SizingFactor = 31.35922F;
            // 
            // printDialog1
            // 
            this.printDialog1.UseEXDialog = true;
            // 
            // Form1
            // 
            this.AllowDrop = true;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.doc);
            this.Controls.Add(this.leftSandDock);
            this.Controls.Add(this.rightSandDock);
            this.Controls.Add(this.raldezaStatusBar1);
            this.Controls.Add(this.bottomSandDock);
            this.Controls.Add(this.topSandDock);
            this.Menu = this.mainMenu1;
            this.Name = "Form1";
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.Form1_DragDrop);
            this.Resize += new System.EventHandler(this.Form1_Resize);
            this.Activated += new System.EventHandler(this.Form1_Activated);
            this.Shown += new System.EventHandler(this.Form1_Shown);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.Form1_Closing);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.Form1_DragEnter);
            this.leftSandDock.ResumeLayout(false);
            this.rightSandDock.ResumeLayout(false);
            this.doc.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pboxDimensionBanner)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pboxDesignjet3DBanner)).EndInit();
            this.generalTab.ResumeLayout(false);
            this.tblGeneralBottom.ResumeLayout(false);
            this.tblGeneralBottom.PerformLayout();
            this.statusTab.ResumeLayout(false);
            this.servicesTab.ResumeLayout(false);
            this.packTab.ResumeLayout(false);
            this.preferencesTab.ResumeLayout(false);
            this.ResumeLayout(false);
        }
		#endregion

        private void printerPackingControl1_AddToSchedule(string cmbFile)
        {
            // Hands the selected printer name, the job file and the current pack name to the
            // system view's job dialog.
            String modelerName = gbcSelect3DPrinter.selectedName();

            try
            {
                // Reflection call into the system view. If obdaviaView is null or lacks
                // ShowJobDialog(string, string, string), the exception is only logged.
                Type formType = obdaviaView.GetType();
                Type[] param = new Type[] { typeof(String), typeof(String), typeof(String) };
                MethodInfo methodInfo = formType.GetMethod("ShowJobDialog", param);
                object[] parameters = new object[] { modelerName,
                                                     cmbFile,
                                                     printerPackingControl1.getPackName() };
                methodInfo.Invoke(obdaviaView, parameters);
            }
            catch (Exception e)
            {
                Debug.WriteLine(String.Format("CATEX: ** Excep in Form1.printerPackingControl1_AddToSchedule(), [{0}]", e.ToString()));
            }
        }

        /// <summary>
        /// Copies the argument into menuInsert.Enabled.
        /// </summary>
        private void FileInsertMenu(bool enabled)
        {
            if (enabled)
            {	// insert enabled
                menuInsert.Enabled = true;
            }
            else 
            {	// insert disabled
                menuInsert.Enabled = false;
            }
        }

        /// <summary>
        /// Splits on single spaces and walks the tokens once, storing each recognized option in its
        /// string field for ProcessCommandLine. A value option takes the next token only if it does
        /// not start with "/", so a value beginning with a slash is read as the next option. Empty
        /// tokens from repeated spaces are skipped. Any unrecognized token is taken as the model
        /// path, and a later one overwrites an earlier one.
        /// </summary>
        private void ParseCommandLine(string cmdLine)
        {
            _arguments = cmdLine.Split(' ');

            // Branches that consume a value advance index themselves, so the loop's own increment
            // then moves past that value.
            for (int index = 0; index < _arguments.Length; index++)
            {
                if (_arguments[index].Length == 0)
                {
                    continue;
                }
                else if (_arguments[index].Equals("/exit"))
                {
                    // /exit also starts the window minimized and records the exit flag in
                    // RaldezaUtil; InitializeCommandLine clears that flag again.
                    _exit = "true";
                    _startMinimized = true;
                    RaldezaUtil.SetCL_exit(true);
                }
                else if (_arguments[index].Equals("/print"))
                {
                    // Examples: "/print" alone, or "/print foo", gives "pack", and "foo" is still
                    // consumed; "/print download" gives "download".
                    _print = "pack";	// default
                    if ((index < _arguments.Length - 1) &&
                        (!_arguments[index + 1].StartsWith("/")))
                    {
                        index++;
                        if (string.Equals(_arguments[index], "pack") ||
                            string.Equals(_arguments[index], "download"))
                        {
                            _print = _arguments[index];
                        }
                    }
                }
                else if (_arguments[index].Equals("/stlunits"))
                {
                    // Same pattern: "/stlunits mm" gives "mm", while a missing or unknown value
                    // gives "inches".
                    _stlunits = "inches";	// default
                    if ((index < _arguments.Length - 1) &&
                        (!_arguments[index + 1].StartsWith("/")))
                    {
                        index++;
                        if (string.Equals(_arguments[index], "inches") ||
                            string.Equals(_arguments[index], "mm"))
                        {
                            _stlunits = _arguments[index];
                        }
                    }
                }
                else if (_arguments[index].Equals("/stlscale"))
                {
                    // Scale, rotations and copies are stored unchecked here; ProcessCommand parses
                    // and validates them later.
                    if ((index < _arguments.Length - 1) &&
                        (!_arguments[index + 1].StartsWith("/")))
                    {
                        index++;
                        _stlscale = _arguments[index];
                    }
                }
                else if (_arguments[index].Equals("/rotatex"))
                {
                    if ((index < _arguments.Length - 1) &&
                        (!_arguments[index + 1].StartsWith("/")))
                    {
                        index++;
                        _rotatex = _arguments[index];
                    }
                }
                else if (_arguments[index].Equals("/rotatey"))
                {
                    if ((index < _arguments.Length - 1) &&
                        (!_arguments[index + 1].StartsWith("/")))
                    {
                        index++;
                        _rotatey = _arguments[index];
                    }
                }
                else if (_arguments[index].Equals("/rotatez"))
                {
                    if ((index < _arguments.Length - 1) &&
                        (!_arguments[index + 1].StartsWith("/")))
                    {
                        index++;
                        _rotatez = _arguments[index];
                    }
                }
                else if (_arguments[index].Equals("/copies"))
                {
                    if ((index < _arguments.Length - 1) &&
                        (!_arguments[index + 1].StartsWith("/")))
                    {
                        index++;
                        _copies = _arguments[index];
                    }
                }
                else if (_arguments[index].Equals("/modeler") &&
                         (index + 1 < _arguments.Length) && !_arguments[index + 1].StartsWith("/"))
                {
                    // This branch's own condition requires a following value. If /modeler is the
                    // last token or is followed by another option, the condition fails and the
                    // token falls through to the final branch, where "/modeler" itself becomes the
                    // model path.
                    ++index;
                    StringBuilder modelerName = new StringBuilder(_arguments[index]);
                    // Example: the tokens "\"Lab" and "Printer\"" join to "\"Lab Printer\"", and
                    // removing the quotes gives Lab Printer. An opening quote with no closing one
                    // takes every remaining token.
                    if (_arguments[index].StartsWith("\""))
                    {
                        if (_arguments.Length > index+1 && !_arguments[index].EndsWith("\""))
                        {
                            while (!_arguments[index].EndsWith("\""))
                            {
                                modelerName.Append(" ");
                                index++;
                                modelerName.Append(_arguments[index]);
                                if (_arguments.Length <= (index + 1)) break;
                            }
                        }
                    }
                    modelerName.Replace("\"", "");
                    _modeler = modelerName.ToString();
                }
                else if (_arguments[index].Equals("/modelerType"))
                {
                    // /modelerType skips the following token without storing it, whatever that
                    // token is.
                    index = index + 1;
                }
                else if (_arguments[index].Equals("/stllog"))
                {
                    // /stllog takes no value. It only acts when /print is also given and a model
                    // was opened from the command line.
                    _stllog = "true";
                }
                else if (_arguments[index].Equals("/sliceheight"))
                {
                    if ((index < _arguments.Length - 1) &&
                        (!_arguments[index + 1].StartsWith("/")))
                    {
                        index++;
                        _sliceheight = _arguments[index];
                    }
                }
                else if (_arguments[index].Equals("/partinterior"))
                {
                    // Any of the five listed interiors is kept; a missing or other value falls
                    // back to "solid".
                    _partinterior = "solid";	// default
                    if ((index < _arguments.Length - 1) &&
                        (!_arguments[index + 1].StartsWith("/")))
                    {
                        index++;
                        if (string.Equals(_arguments[index], "solid") ||
                            string.Equals(_arguments[index], "wide")  ||
                            string.Equals(_arguments[index], "sparse") ||
                            string.Equals(_arguments[index], "doublesparse") ||
                            string.Equals(_arguments[index], "semisparse"))
                        {
                            _partinterior = _arguments[index];
                        }
                    }
                }
                else if (_arguments[index].Equals("/supportstyle"))
                {
                    // Six styles are accepted; a missing or other value leaves "basic".
                    _supportstyle = "basic"; // default
                    if ((index < _arguments.Length - 1) &&
                        (!_arguments[index + 1].StartsWith("/")))
                    {
                        index++;
                        if (string.Equals(_arguments[index], "sparse") ||
                            string.Equals(_arguments[index], "convex") ||
                            string.Equals(_arguments[index], "basic") ||
                            string.Equals(_arguments[index], "surround") ||
                            string.Equals(_arguments[index], "breakaway") ||
                            string.Equals(_arguments[index], "minimal"))
                        {
                            _supportstyle = _arguments[index];
                        }
                    }
                }
                else if (_arguments[index].Equals("/generaltab"))
                {
                    if ((index < _arguments.Length - 1) &&
                        (!_arguments[index + 1].StartsWith("/")))
                    {
                        index++;
                        _generalTab = _arguments[index];
                    }
                }
                else if (_arguments[index].Equals("/cmbpath") ||
                         _arguments[index].Equals("/cmbname") ||
                         _arguments[index].Equals("/outputname"))
                {
                    // /cmbpath sets only the output folder. /cmbname and /outputname behave the
                    // same: the name is resolved to a full path, its folder replaces _cmbpath, and
                    // its extension is normalized below.
                    bool isPath = _arguments[index].Equals("/cmbpath");
                    if ((index < _arguments.Length - 1) &&
                        (!_arguments[index + 1].StartsWith("/")))
                    {
                        index++;
                        StringBuilder pathName = new StringBuilder(_arguments[index]);
                        if (_arguments[index].StartsWith("\""))
                        {
                            if (_arguments.Length > index + 1 && !_arguments[index].EndsWith("\"") && _arguments.Length > (index+1))
                            {
                                while (!_arguments[index].EndsWith("\""))
                                {
                                    pathName.Append(" ");
                                    index++;
                                    pathName.Append(_arguments[index]);
                                    if (_arguments.Length <= (index + 1)) break;
                                }
                            }
                        }
                        pathName.Replace("\"", "");

                        if (isPath)
                        {
                            _cmbpath = pathName.ToString();
                        }
                        else
                        {
                            // FileInfo resolves a relative name against the current directory, so
                            // "job" given while running in C:\work becomes C:\work\job.
                            FileInfo fileInfo = new FileInfo(pathName.ToString());
                            _cmbname = fileInfo.FullName;
                            _cmbpath = fileInfo.DirectoryName;

                            // Worked examples with _zipCMB set: "part" becomes "part.cmb.gz" and
                            // "part.cmb" becomes "part.cmb.gz". Without it: "part.gz" loses ".gz"
                            // and becomes "part.cmb", "part.cmb.gz" becomes "part.cmb", and "part"
                            // becomes "part.cmb".
                            if (_zipCMB && !_cmbname.ToLower().EndsWith(".cmb.gz"))
                            {
                                if (_cmbname.ToLower().EndsWith(".cmb"))
                                {
                                    _cmbname = String.Format("{0}.gz", _cmbname);
                                }
                                else
                                {
                                    _cmbname = String.Format("{0}.cmb.gz", _cmbname);
                                }
                            }
                            else if (!_zipCMB && !_cmbname.ToLower().EndsWith(".cmb"))
                            {	// make sure there isn't an extra ".gz" on the end of an uncompressed CMB
                                if (_cmbname.ToLower().EndsWith(".gz"))
                                {
                                    _cmbname = _cmbname.Substring(0, _cmbname.Length - 3);
                                }
                                if (!_cmbname.ToLower().EndsWith(".cmb"))
                                {
                                    _cmbname = String.Format("{0}.cmb", _cmbname);
                                }
                            }
                        }
                    }
                }
                else if (_arguments[index].Equals("/cmblist"))
                {
                    if ((index < _arguments.Length - 1) &&
                        (!_arguments[index + 1].StartsWith("/")))
                    {
                        index++;
                        // Only a name containing ".txt" is read as a list file; a quoted name is
                        // joined first. Otherwise the name is consumed and the option does nothing.
                        if (_arguments[index].Contains(".txt") || _arguments[index].StartsWith("\""))
                        {
                            string listFilename = _arguments[index];
                            string cmblist = listFilename;

                            if (listFilename.StartsWith("\""))
                            {
                                if (_arguments.Length > index + 1 && !_arguments[index].EndsWith("\"") && _arguments.Length > (index + 1))
                                {
                                    while (!_arguments[index].EndsWith("\""))
                                    {
                                        cmblist += " ";
                                        index++;
                                        cmblist += _arguments[index];
                                        if (_arguments.Length <= (index + 1)) break;
                                    }
                                }
                            }

                            cmblist = cmblist.Replace("\"", "");

                            // process the punch list
                            try
                            {
                                // A missing list file, or a name without ".txt", moves on to the
                                // next command-line argument; this continue applies to the outer for
                                // loop.
                                if (File.Exists(cmblist) == false || !cmblist.Contains(".txt"))
                                    continue;

                                // Each line, with its quotes removed, is appended to _cmbList as
                                // it is. Blank lines and non-job names are kept here and filtered
                                // out later in ProcessCommandLine.
                                StreamReader streamReader = File.OpenText(cmblist);
                                string line = null;
                                while (true)
                                {
                                    line = streamReader.ReadLine();

                                    if (line == null)
                                        break;

                                    if (_arguments[index].StartsWith("\""))
                                    {
                                        if (_arguments.Length > index + 1 && !_arguments[index].EndsWith("\""))
                                        {
                                            while (true)
                                            {
                                                if (_arguments.Length <= (index + 1) || _arguments[index].EndsWith("\"")) break;
                                                cmblist += " ";
                                                index++;
                                                cmblist += _arguments[index];
                                            }
                                        }
                                    }

                                    line = line.Replace("\"", "");

                                    _cmbList.Add(line);
                                }
                                streamReader.Close();
                            }
                            catch (Exception e)
                            {
                                // Read errors go to the console, and names gathered before the
                                // failure stay in _cmbList.
                                Console.WriteLine("Error with file: {0}", e.ToString());
                            }
                        }
                    }
                }
                else if (_arguments[index].Equals("/cmboverwrite"))
                {
                    // /cmboverwrite, /cmbretaintower and /minimize are flags without a value; each
                    // stores "true".
                    _cmboverwrite = "true";
                }
                else if (_arguments[index].Equals("/cmbretaintower"))
                {
                    _cl_RetainTower = "true";
                }
                else if (_arguments[index].Equals("/cmbtowerheight"))
                {
                    // Only "none", "full" and "support" are kept; otherwise the field stays empty
                    // and ProcessCommandLine sends nothing for it.
                    _cl_TowerHeight = ""; // default
                    if ((index < _arguments.Length - 1) &&
                        (!_arguments[index + 1].StartsWith("/")))
                    {
                        index++;
                        if (string.Equals(_arguments[index], "none") ||
                            string.Equals(_arguments[index], "full") ||
                            string.Equals(_arguments[index], "support"))
                        {
                            _cl_TowerHeight = _arguments[index];
                        }
                    }
                }
                else if (_arguments[index].Equals("/minimize"))
                {
                    _minimizeWindow = "true";
                    _startMinimized = true;
                }
                else
                {   // must be the STL file with quotes around it
                    _stl = new StringBuilder(_arguments[index]);   
                    if (_arguments[index].StartsWith("\""))
                    {
                        if (_arguments.Length > index + 1 && !_arguments[index].EndsWith("\"") && _arguments.Length > (index+1))
                        {
                            while (!_arguments[index].EndsWith("\""))
                            {
                                _stl.Append(" ");
                                index++;
                                _stl.Append(_arguments[index]);
                                if (_arguments.Length <= (index + 1)) break;
                            }
                        }
                    }
                    // Quotes are removed after joining, so the tokens "\"C:\My" and
                    // "Parts\a.stl\"" give C:\My Parts\a.stl. Existence and extension are checked
                    // only in ProcessCommandLine.
                    _stl.Replace("\"", "");
                }
            }
        }

        /// <summary>
        /// Turns the parsed fields into ProcessCommand calls in a fixed order. Minimizing, the
        /// printer, STL units and tower options come before any file is loaded, so the file is read
        /// with them. Scale, rotation, copies, slicing and output options follow the load, and
        /// printing, the log copy and exit come last. eResult is overwritten by each call, so only
        /// the text of the last command run reaches the status bar.
        /// </summary>
        private void ProcessCommandLine()
        {
            string eResult = "";
            bool opened3DModel = false;
            bool loadedCMB = false;

            if (_minimizeWindow.Length > 0)
            {
                eResult = ProcessCommand(CommandOpcode.MINIMIZE, _minimizeWindow);
            }

            if (_modeler.Length > 0)
            {
                eResult = ProcessCommand(CommandOpcode.SET_3D_PRINTER, _modeler);
            }
            if (_stlunits.Length > 0)
            {
                eResult = ProcessCommand(CommandOpcode.SET_STL_UNITS, _stlunits);
            }
            if (_cl_RetainTower.Length > 0)
            {
                eResult = ProcessCommand(CommandOpcode.CMB_CL_RETAINTOWER, _cl_RetainTower);
            }
            if (_cl_TowerHeight.Length > 0)
            {
                eResult = ProcessCommand(CommandOpcode.CMB_CL_TOWERHEIGHT, _cl_TowerHeight);
            }

            StringBuilder sb;
            // _stl is null only when no bare argument was parsed. A path that does not exist is
            // ignored but is still emptied below.
            if((sb = _stl) != null)
            {
                if (File.Exists(sb.ToString()))
                {
                    // The extension decides the route: .stl or .stl.gz opens as a model, .cmb or
                    // .cmb.gz goes to the pack tab, and any other existing file is ignored.
                    if (!_stl.ToString().ToLower().EndsWith(".stl") && !_stl.ToString().ToLower().EndsWith(".stl.gz"))
                    {
                        if (_stl.ToString().ToLower().EndsWith(".cmb") || _stl.ToString().ToLower().EndsWith(".cmb.gz"))
                        {
                            printerPackingControl1.DontShowPriorVersion = true;
                            packTab.Activate();
                            printerPackingControl1.AddToPack(_stl.ToString(), (int)PrintMode.PACK, 0);
                            loadedCMB = true;
                        }
                    }
                    else
                    {
                        OpenStl(_stl.ToString(), StlMode.OPEN);
                        opened3DModel = true;
                    }

                    // The output folder from /cmbpath is attached only to a file that was found.
                    if (_cmbpath.Length > 0)
                    {
                        ButtonPanel.ButtonPanelControl._buttons.set_JobPath(_stl, new StringBuilder(_cmbpath));
                    }
                }
                // _stl is emptied rather than set to null, so the later test for _stl == null
                // stays false once any model argument was given.
                _stl.Remove(0, _stl.Length);
            }
            // Only existing .cmb or .cmb.gz names from the list are packed, but loadedCMB is set
            // even when none qualified, which still lets /print run against the pack.
            if (_cmbList.Count > 0)
            {
                printerPackingControl1.DontShowPriorVersion = true;
                packTab.Activate();
                foreach (object cmb in _cmbList)
                {
                    if (cmb.ToString().ToLower().EndsWith(".cmb") || cmb.ToString().ToLower().EndsWith(".cmb.gz"))
                    {
                        if (File.Exists((string)cmb))
                        {
                            printerPackingControl1.AddToPack((string)cmb, (int)PrintMode.PACK, 0);
                        }
                    }
                }
                loadedCMB = true;

                if (_cmbpath.Length > 0 && (_stl == null))
                {
                    ButtonPanel.ButtonPanelControl._buttons.set_JobPath(new StringBuilder((string)_cmbList[0]), new StringBuilder(_cmbpath));
                }
            }

            // Scale and the three rotations go to the engine after the file load above, so they
            // act on the model just opened.
            if (_stlscale.Length > 0)
            {
                eResult = ProcessCommand(CommandOpcode.SCALE, _stlscale);
            }
            if (_rotatex.Length > 0)
            {
                eResult = ProcessCommand(CommandOpcode.ROTATE_X, _rotatex);
            }
            if (_rotatey.Length > 0)
            {
                eResult = ProcessCommand(CommandOpcode.ROTATE_Y, _rotatey);
            }
            if (_rotatez.Length > 0)
            {
                eResult = ProcessCommand(CommandOpcode.ROTATE_Z, _rotatez);
            }
            if (_copies.Length > 0)
            {
                eResult = ProcessCommand(CommandOpcode.COPIES, _copies);
            }
            if (_sliceheight.Length > 0)
            {
                eResult = ProcessCommand(CommandOpcode.SLICE_HEIGHT, _sliceheight);
            }
            if (_partinterior.Length > 0)
            {
                eResult = ProcessCommand(CommandOpcode.PART_INTERIOR, _partinterior);
            }
            if (_supportstyle.Length > 0)
            {
                eResult = ProcessCommand(CommandOpcode.SUPPORT_FILL, _supportstyle);
            }
            if (_cmbname.Length > 0)
            {
                eResult = ProcessCommand(CommandOpcode.CMB_FILENAME, _cmbname);
            }
            if (_cmboverwrite.Length > 0)
            {
                eResult = ProcessCommand(CommandOpcode.CMB_OVERWRITE, _cmboverwrite);
            }
            if (_print.Length > 0)
            {
                // Printing needs either a model opened from the command line or a loaded job list.
                // Since ParseCommandLine produces only "pack" or "download", any /print qualifies
                // once jobs are loaded.
                if (opened3DModel || (loadedCMB && (string.Equals(_print, "download") ||
                                                    string.Equals(_print, "pack"))))
                {
                    // The printer's state comes with its first status reply, handled on this
                    // thread: it is waited for, as the window has it before Print is pressed.
                    for (int i = 0; i < 100 && _modelerInfo.ModelerStatus.Length == 0; i++)
                    {
                        this.update();
                        Thread.Sleep(100);
                    }
                    // The wait loop above runs at most 100 passes of about 100 ms each, roughly
                    // ten seconds, after which PRINT is sent whether a status arrived or not.
                    eResult = ProcessCommand(CommandOpcode.PRINT, _print);
                }
            }
            // The log copy comes after printing and only follows a model opened here, never a job
            // list alone.
            if ((_stllog.Length > 0) && (_print.Length > 0) && opened3DModel)
            {
                eResult = ProcessCommand(CommandOpcode.STL_LOG, _stllog);
            }
            // EXIT is queued with BeginInvoke, so the shutdown runs only after this method and the
            // rest of Form1_Activated have finished.
            if (_exit.Length > 0)
            {
                eResult = ProcessCommand(CommandOpcode.EXIT, _exit);
            }

            // The last reply is used as a resource key, so the status bar shows its localized
            // text.
            if (!string.Equals(eResult, ""))
            {
                RaldezaStatusBar.SetStatusText(Form1.rmPucApp.GetString(eResult), StatusMsgType.NORMAL);
            }
        }

        /// <summary>
        /// Resets every option field to empty and gives _cmbList a fresh list. REBOOT calls this
        /// before reparsing so options from an earlier command line do not carry over. _stl is not
        /// touched here.
        /// </summary>
        private void InitializeCommandLine()
        {
            _stlunits = "";
            _stlscale = "";
            _rotatex = "";
            _rotatey = "";
            _rotatez = "";
            _modeler = "";
            _copies = "";
            _print = "";
            _stllog = "";
            _sliceheight = "";
            _partinterior = "";
            _supportstyle = "";
            _exit = "";
            _generalTab = "";
            _cmbpath = "";
            _cmbname = "";
            _cmboverwrite = "";
            _cl_RetainTower = "";
            _cl_TowerHeight = "";
            _minimizeWindow = "";
            _cmbList = new ArrayList();

            // Also clears the exit flag that /exit stored in RaldezaUtil.
            RaldezaUtil.SetCL_exit(false);
        }

        /// <summary>
        /// Controls[0] of the table is the first control the designer added to it, the preview
        /// anchor panel. Adding gbcPreview there takes it out of whichever tab held it. If the
        /// table is empty, nothing happens.
        /// </summary>
        private void addPreviewToGeneral()
        {
            if (this.tblGeneralBottom.Controls.Count > 0)
            {
                this.tblGeneralBottom.Controls[0].Controls.Add(this.gbcPreview);
            }
        }

        /// <summary>
        /// buttonPanel1, gbcSelect3DPrinter and gbcPreview are single instances, and adding them to
        /// this tab's controls takes them out of the tab that held them. The handler then sets
        /// which buttons show, the help context and the button panel's command context, which the
        /// tab resize handlers test.
        /// </summary>
        private void generalTab_Enter(object sender, EventArgs e)
        {
            Exception ex = null;

            // While one Enter handler runs, _enteringTab turns any nested Enter into a no-op, and
            // the finally clears it even after an exception. During shutdown no tab work is done
            // at all.
            if (!_enteringTab &&
                !_exitingAppl)
            {
                _enteringTab = true;

                try
                {
                    this.generalTab.Controls.Add(this.buttonPanel1);
                    this.gbcSelect3DPrinter.MoveToNewContainer(this.generalTab.Controls);
                    this.gbcSelect3DPrinter.Expand(true);
                    this.addPreviewToGeneral();

                    this.buttonPanel1.hidePrint(false);
                    this.buttonPanel1.hideProcess(true);
                    EnableSysViewMenu(false);
                    this.menuView.Enabled = true;
                    // The preview is sized after the move so it matches the anchor panel again,
                    // even if another tab had resized it.
                    this.restoreGLPreviewSize();

                    _sarrContext[0] = "GettingStarted";
                    _sarrContext[1] = "General";

                    // Help receives a context only while dynamic help is switched on;
                    // menuHelpDynamic_Click sends the stored context when help is turned back on.
                    if (this.menuHelpDynamic.Checked == true)
                    {
                        this.dynHelp1.SetContext(_sarrContext);
                    }

                    // set the command context
                    ButtonPanel.ButtonPanelControl._buttons.Context = ButtonPanel.CommandContext.GENERAL;
                }
                catch (Exception e2)
                {
                    ex = e2;
                    Debug.WriteLine(String.Format("CATEX: ** Excep in Form1.generalTab_Enter(), [{0}]", ex.ToString()));
                }
                finally
                {
                    _enteringTab = false;
                }
            }
        }

        /// <summary>
        /// Orientation tab: the preview goes directly onto the tab, over pnlOrientPreviewAnchor,
        /// and is sized to that panel in ORIENT mode. Print and Process are both shown here, and
        /// the printer selector is not moved.
        /// </summary>
        private void preferencesTab_Enter(object sender, EventArgs e)
        {
            Exception ex = null;

            if (!_enteringTab &&
                !_exitingAppl)
            {
                _enteringTab = true;

                try
                {
                    this.preferencesTab.Controls.Add(this.gbcPreview);
                    this.preferencesTab.Controls.Add(this.buttonPanel1);

                    this.buttonPanel1.hidePrint(false);
                    this.buttonPanel1.hideProcess(false);
                    Point p = this.pnlOrientPreviewAnchor.Location;
                    this.gbcPreview.Location = p;
                    this.gbcPreview.resize(this.pnlOrientPreviewAnchor.Width, this.pnlOrientPreviewAnchor.Height, PrinterPreview.ResizeGLMode.ORIENT);
                    EnableSysViewMenu(false);
                    this.menuView.Enabled = true;

                    _sarrContext[0] = "GettingStarted";
                    _sarrContext[1] = "Orientation";

                    if (this.menuHelpDynamic.Checked == true)
                    {
                        this.dynHelp1.SetContext(_sarrContext);
                    }

                    // set the command context
                    ButtonPanel.ButtonPanelControl._buttons.Context = ButtonPanel.CommandContext.ORIENT;
                }
                catch (Exception e2)
                {
                    ex = e2;
                    Debug.WriteLine(String.Format("CATEX: ** Excep in Form1.preferencesTab_Enter(), [{0}]", ex.ToString()));
                }
                finally
                {
                    _enteringTab = false;
                }
            }
        }

        /// <summary>
        /// Pack tab: the printer selector moves here collapsed, Print is shown, Process is hidden
        /// and the View menu is disabled.
        /// </summary>
        private void packTab_Enter(object sender, EventArgs e)
        {
            Exception ex = null;

            if (!_enteringTab &&
                !_exitingAppl)
            {
                try
                {
                    _enteringTab = true;
                    this.packTab.Controls.Add(this.buttonPanel1);
                    this.gbcSelect3DPrinter.MoveToNewContainer(this.packTab.Controls);
                    this.gbcSelect3DPrinter.Expand(false);

                    this.buttonPanel1.hidePrint(false);
                    this.buttonPanel1.hideProcess(true);
                    EnableSysViewMenu(false);
                    this.menuView.Enabled = false;

                    _sarrContext[0] = "GettingStarted";
                    _sarrContext[1] = "Pack";

                    if (this.menuHelpDynamic.Checked == true)
                    {
                        this.dynHelp1.SetContext(_sarrContext);
                    }

                    // set the command context
                    ButtonPanel.ButtonPanelControl._buttons.Context = ButtonPanel.CommandContext.PACKING;
                }
                catch (Exception e2)
                {
                    ex = e2;
                    Debug.WriteLine(String.Format("CATEX: ** Excep in Form1.packTab_Enter(), [{0}]", ex.ToString()));
                }
                finally
                {
                    _enteringTab = false;
                }
            }
        }

        /// <summary>
        /// Status tab: the printer selector moves here expanded, and both Print and Process are
        /// hidden.
        /// </summary>
        private void statusTab_Enter(object sender, EventArgs e)
        {
            Exception ex = null;

            if (!_enteringTab &&
                !_exitingAppl)
            {
                try
                {                    
                    _enteringTab = true;
                    this.statusTab.Controls.Add(this.buttonPanel1);
                    this.gbcSelect3DPrinter.MoveToNewContainer(this.statusTab.Controls);
                    this.gbcSelect3DPrinter.Expand(true);

                    this.buttonPanel1.hidePrint(true);
                    this.buttonPanel1.hideProcess(true);
                    EnableSysViewMenu(false);
                    this.menuView.Enabled = false;

                    _sarrContext[0] = "GettingStarted";
                    _sarrContext[1] = "Status";

                    if (this.menuHelpDynamic.Checked == true)
                    {
                        this.dynHelp1.SetContext(_sarrContext);
                    }

                    // set the command context
                    ButtonPanel.ButtonPanelControl._buttons.Context = ButtonPanel.CommandContext.STATUS;
                }
                catch (Exception e2)
                {
                    ex = e2;
                    Debug.WriteLine(String.Format("CATEX: ** Excep in Form1.statusTab_Enter(), [{0}]", ex.ToString()));
                }
                finally
                {
                    _enteringTab = false;
                }
            }
        }

        /// <summary>
        /// Schedule tab: the printer selector is not moved. In the INSIGHT and OBDAVIA application
        /// IDs, the current modeler is first pushed to the system view and then its menu is
        /// enabled.
        /// </summary>
        private void scheduleTab_Enter(object sender, EventArgs e)
        {
            Exception ex = null;

            if (!_enteringTab &&
                !_exitingAppl)
            {
                try
                {                    
                    _enteringTab = true;
                    // Both Print and Process are hidden here, as on the status and services tabs.
                    this.scheduleTab.Controls.Add(this.buttonPanel1);

                    this.buttonPanel1.hidePrint(true);
                    this.buttonPanel1.hideProcess(true);
                    // Only INSIGHT and OBDAVIA builds push the selected modeler to the system view and
                    // enable the Systems menu.
                    if(RaldezaUtil.GetApplicationID() == ApplicationID.INSIGHT ||
                       RaldezaUtil.GetApplicationID() == ApplicationID.OBDAVIA)
                    {
                        ModelerChangedHandler(_modelerInfo, this);
                        EnableSysViewMenu(true);
                    }
                    this.menuView.Enabled = false;

                    _sarrContext[0] = "GettingStarted";
                    _sarrContext[1] = "Systems";

                    if (this.menuHelpDynamic.Checked == true)
                    {
                        this.dynHelp1.SetContext(_sarrContext);
                    }

                    // set the command context
                    ButtonPanel.ButtonPanelControl._buttons.Context = ButtonPanel.CommandContext.SCHEDULE;
                }
                catch (Exception e2)
                {
                    ex = e2;
                    Debug.WriteLine(String.Format("CATEX: ** Excep in Form1.scheduleTab_Enter(), [{0}]", ex.ToString()));
                }
                finally
                {
                    _enteringTab = false;
                }
            }
        }

        /// <summary>
        /// Services tab: the printer selector moves here expanded, both buttons are hidden, and the
        /// Systems and View menus are disabled.
        /// </summary>
        private void servicesTab_Enter(object sender, EventArgs e)
        {
            Exception ex = null;

            if (!_enteringTab &&
                !_exitingAppl)
            {
                try
                {                    
                    _enteringTab = true;
                    this.servicesTab.Controls.Add(this.buttonPanel1);
                    this.gbcSelect3DPrinter.MoveToNewContainer(this.servicesTab.Controls);
                    this.gbcSelect3DPrinter.Expand(true);

                    this.buttonPanel1.hidePrint(true);
                    this.buttonPanel1.hideProcess(true);
                    EnableSysViewMenu(false);
                    this.menuView.Enabled = false;

                    _sarrContext[0] = "GettingStarted";
                    _sarrContext[1] = "Services";

                    if (this.menuHelpDynamic.Checked == true)
                    {
                        this.dynHelp1.SetContext(_sarrContext);
                    }

                    // set the command context
                    ButtonPanel.ButtonPanelControl._buttons.Context = ButtonPanel.CommandContext.SERVICES;
                }
                catch (Exception e2)
                {
                    ex = e2;
                    Debug.WriteLine(String.Format("CATEX: ** Excep in Form1.servicesTab_Enter(), [{0}]", ex.ToString()));
                }
                finally
                {
                    _enteringTab = false;
                }
            }
        }

        private void menuExit_Click(object sender, EventArgs e)
        {
            // Repaints pending areas before the shutdown work in exit() starts.
            this.Update();
            exit();
        }

        /// <summary>
        /// Shuts down in order: native callbacks are detached before their GC handles are freed, so
        /// the engines keep no pointer into released delegates. The shade preference is read while
        /// the engine still answers, temporary files and the job are cleaned up, and the engines
        /// and status polling are stopped. Settings are then saved or deleted, and only after that
        /// is _exitingAppl set and Application.Exit called.
        /// </summary>
        private void exit()
        {
            Module1.SetInsightProgressCallback(null);
            Module1.SetAdminProgressCallback(null);
            Module1.SetSpdqProgressCallback(null);
            // One handle backs the three progress setters above and is freed only after all three
            // are cleared; the same holds for the two interrupted setters below.
            Module1.progressCallbackHandle.Free();
            Module1.SetAdminInterruptedCallback(null);
            Module1.SetSpdqInterruptedCallback(null);
            Module1.interruptedCallbackHandle.Free();
            Module1.SetStlSizeCallback(null);
            Module1.stlSizeCallbackHandle.Free();
            Module1.SetInsightMessageCallback(null);
            Module1.messageCallbackHandle.Free();
            
            // Read into _shadeToolpaths while the engine still answers; insightExit below ends the
            // engine.
            StringBuilder sb = new StringBuilder(16);
            Module1.doInsightCmd("set shadeToolpath", sb, sb.Capacity);
            if (sb.ToString().Equals("true"))
            {
                _shadeToolpaths = true;
            }
            else
            {
                _shadeToolpaths = false;
            }

            // The temporary folders of the other two engines and this engine's scratch files are
            // cleaned up before the engines exit, since they do the cleaning themselves.
            Module1.doSpdqCmd("cleanupTempDir", null, 0);
            Module1.doAdminCmd("cleanupTempDir", null, 0);
            Module1.doSpdqCmd("cleanupTempFiles", null, 0);
            Module1.doInsightCmd("fileCloseJob true", null, 0);
            Module1.doInsightCmd("cleanupScratchFiles", null, 0);

            this.printerPackingControl1.ClearSacrifice();
            this.buttonPanel1.TerminateJobLogThread();
            Module1.adminExit();
            Module1.spdqExit();
            Module1.insightExit();
            this.gbcSelect3DPrinter.StopStatus();
            if (_resetOnExit)
            {
                ResetSettings();
            }
            else
            {
                SaveSettings();
            }

            // Set before Application.Exit so the tab Enter handlers and Form1_Closing do nothing
            // while the form closes.
            _exitingAppl = true;
            Application.Exit();
        }

        /// <summary>
        /// Shared by File &gt; Open and File &gt; New. Only menuOpen gets OPEN; any other sender,
        /// menuNew included, gets INSERT, which confirms before discarding a non-empty pack and
        /// makes OpenStl clear the packed models.
        /// </summary>
        private void menuOpen_Click(object sender, EventArgs e)
        {
			openFileDialog1.Title = Form1.rmStr.GetString("Form1.OpenStlFile");
			openFileDialog1.Filter = String.Format("{0}|*.stl;*.stl.gz", rmStr.GetString("SaveStlFilter"));
			openFileDialog1.DefaultExt = ".stl";
			openFileDialog1.RestoreDirectory = true;
			openFileDialog1.CheckFileExists = true;
			openFileDialog1.CheckPathExists = true;

            StlMode openMode;
            if (sender == this.menuOpen)
            {
                openMode = StlMode.OPEN;
            }
            else
            {   // File->New has to clear out the pack - after a prompt
                openMode = StlMode.INSERT;
                // No prompt appears when the pack is empty; answering No cancels before the file
                // dialog opens.
                if ((this.printerPackingControl1.getPackCount() != 0) &&
                    (MessageBox.Show(this, Form1.rmStr.GetString("Form1.ConfirmNewFileText"),
	                    Form1.rmStr.GetString("Form1.ConfirmNewFileTitle"),
	                    MessageBoxButtons.YesNo,
	                    MessageBoxIcon.Question) == DialogResult.No))
                {
                    return;
                }
            }

		    if (openFileDialog1.ShowDialog() == DialogResult.OK)
			{
			    this.OpenStl(openFileDialog1.FileName.ToString(), openMode);
			}
        }

        /// <summary>
        /// Loads a model file into the engine and resets the UI around it. Nothing happens for a
        /// missing file or while the button panel reports the GUI blocked; a name with bad
        /// characters only shows an error. The STL units in effect before the old job is closed are
        /// set again afterwards, so the new file is read with those units.
        /// </summary>
        private void OpenStl(String fileName, StlMode openMode)
        {
            StringBuilder sbOrigUnits = new StringBuilder(200);

            Module1.doInsightCmd("set stlUnits", sbOrigUnits, sbOrigUnits.Capacity);

            if (File.Exists(fileName))
            {
                if (ValidateFileName.IsStlNameValid(fileName) == CmbFileNameValid.HAS_BAD_CHARS)
                {
                    RaldezaStatusBar.SetStatusText(rmStr.GetString("Form1.BadCharInName"), StatusMsgType.BAD);
                }
                else if (!ButtonPanel.ButtonPanelControl._buttons.guiBlocked())
                {
                    if (openMode == StlMode.INSERT)
                    {
                        ButtonPanel.ButtonPanelControl._buttons.ClearPackedModels();
                    }

                    RaldezaStatusBar.ClearAll();
                    this.menuSaveAs.Enabled = true;
                    this.menuClose.Enabled = true;
                    this.menuStlReport.Enabled = true;
                    this.menuPartSummary.Enabled = false;
                    update();

                    Module1.doInsightCmd("fileCloseJob false", null, 0);
                    
                    StringBuilder sbIntegerInches = new StringBuilder(200);
                    Module1.doInsightCmd(String.Format("set stlUnits {0}", sbOrigUnits), sbIntegerInches, sbIntegerInches.Capacity);

                    StringBuilder fn = new StringBuilder(fileName);
                    StringBuilder path = new StringBuilder();
                    // With the "STL" save location an empty job folder is passed; otherwise the
                    // folder chosen in the options dialog is used.
                    if (_savedSettings.CmbSaveLocation.Equals("STL"))
                    {
                        path.Append("");
                    }
                    else
                    {
                        path.Append(_savedSettings.CmbSaveDirectory);
                    }
                    ButtonPanel.ButtonPanelControl._buttons.set_JobPath(fn, path);

                    // Stored before the slashes are swapped, so _stlFullPath keeps backslashes for
                    // the part summary and the options dialog.
                    _stlFullPath.Remove(0, _stlFullPath.Length);
                    _stlFullPath.Append(fn);

                    // The engine command gets forward slashes and the path in braces, so
                    // C:\Parts\my gear.stl is sent as fileOpenJob {C:/Parts/my gear.stl}, with the
                    // space kept inside one argument.
                    fn.Replace('\\', '/');

                    StringBuilder cmdLine = new StringBuilder();
                    cmdLine.AppendFormat("fileOpenJob {{{0}}}", fn);

                    // For this load, engine size checking and automatic silent unit selection are
                    // switched on, and the view is reset to iso.
                    Module1.doInsightCmd("setGlobal checkStlSize true", null, 0);
                    Module1.doInsightCmd("setGlobal autoSilentStlUnits true", null, 0);
                    Module1.doInsightCmd("view iso", null, 0);

                    // Size-change notifications during the blocking open are deferred, and
                    // StlSizeChange handles them once after the open returns.
                    printerOptionsControl1.DeferStlSizeChange = true;
                    ButtonPanel.ButtonPanelControl._buttons.blockingCommand(TclCommand.Destination.INSIGHT, cmdLine.ToString(), sbIntegerInches);
                    printerOptionsControl1.DeferStlSizeChange = false;

                    ButtonPanel.ButtonPanelControl._buttons.PackEnable(true);
                    ButtonPanel.ButtonPanelControl._buttons.PackEnable(true);
                    ButtonPanel.ButtonPanelControl._buttons.PrintEnable(true);
                    printerOptionsControl1.StlSizeChange();

                    // Resets the print options for the new model, marks it as the print source and
                    // records that it has no slices yet.
                    printerOptionsControl1.ResetSettings();
                    ButtonPanel.ButtonPanelControl._buttons.Source = ButtonPanel.PrintSource.STL;
                    ButtonPanel.ButtonPanelControl._buttons.SlicesDeleted();
                    orientPanelControl1.StlOpenEventHandler();
                    StringBuilder msg = new StringBuilder(512);
                    // The engine's ::lastMessage, up to 512 characters, becomes the status bar's
                    // last message.
                    Module1.getInsightString("::lastMessage", msg, msg.Capacity);
                    RaldezaStatusBar.UpdateLastMessage(msg.ToString());
                    this.Update_Title(fn.ToString());
                    this.Update_MRU(fn.ToString());
                    // Save only model part data for PUD
                    SaveStlDataForPUD();
                    // May ask the user to switch STL units when the engine reports the model as
                    // small or large.
                    this.CheckRelativeStlSize();

                    // shadeToolpaths is a preference as well as an insight variable so we have to set it for each new STL
                    if (this.menuShadeToolpathDisplay.Checked)
                    {
                        Module1.doInsightCmd("setVar shadeToolpath true", null, 0);
                    }
                    else
                    {
                        Module1.doInsightCmd("setVar shadeToolpath false", null, 0);
                    }
                }
            }
        }

        private void menuInsert_Click(object sender, EventArgs e)
        {
            printerPackingControl1.AddToPack("", (int)PrintMode.PACK, 0);
        }

        private void menuSave_Click(object sender, EventArgs e)
        {
        }

        private void menuSaveAsJob_Click(object sender, EventArgs e)
        {
			saveFileDialog1.Title = Form1.rmStr.GetString("Form1.SaveJob");
			saveFileDialog1.Filter =  String.Format("{0}|*.sjb", Form1.rmStr.GetString("Form1.JobFiles"));
			saveFileDialog1.DefaultExt = ".sjb";
			saveFileDialog1.RestoreDirectory = true;
			saveFileDialog1.CheckPathExists = true;

		    if (saveFileDialog1.ShowDialog() == DialogResult.OK)
			{
    	        StringBuilder sbIntegerInches;
		        
		        String fileName = saveFileDialog1.FileName.ToString();

		        sbIntegerInches = new StringBuilder(200);
				sbIntegerInches.AppendFormat("fileSaveAsJob {{{0}}}", fileName);
			    sbIntegerInches.Replace('\\', '/');
			    this.Update_Title(fileName);
			}
        }

        /// <summary>
        /// Writes the open model through the engine's writeStlFile command, with the path in braces
        /// and forward slashes. Redraw is suspended during the blocking write and resumed after the
        /// view is reset to iso. The title and the recent-file list then point at the new file.
        /// </summary>
        private void menuSaveAs_Click(object sender, EventArgs e)
        {
			saveFileDialog1.Title = Form1.rmStr.GetString("Form1.SaveStlFileTitle");
			saveFileDialog1.Filter = String.Format("{0}|*.stl;*.stl.gz", rmStr.GetString("SaveStlFilter"));
			saveFileDialog1.DefaultExt = ".stl";
			saveFileDialog1.RestoreDirectory = true;
			saveFileDialog1.CheckPathExists = true;

		    if (saveFileDialog1.ShowDialog() == DialogResult.OK)
			{
		        StringBuilder cmdBuf;
 		        StringBuilder sbOutput = new StringBuilder(200);
				String fileName;
		        
		        fileName = saveFileDialog1.FileName.ToString();

		        cmdBuf = new StringBuilder(200);
                cmdBuf.Append("writeStlFile  -description {Brisavia stl} -path ");
                cmdBuf.AppendFormat("{{{0}}}", fileName);
				cmdBuf.Replace('\\', '/');
				Module1.doInsightCmd("view redraw suspend", null, 0);
				ButtonPanel.ButtonPanelControl._buttons.blockingCommand(TclCommand.Destination.INSIGHT, cmdBuf.ToString(), sbOutput);
				Module1.doInsightCmd("view iso", null, 0);
				Module1.doInsightCmd("view redraw resume", null, 0);
				this.Update_Title(fileName.ToString());
			    this.Update_MRU(fileName.ToString());
			}
        }

        /// <summary>
        /// The screen is captured before the print dialog opens, so the dialog is not in the image.
        /// The page is set to landscape, and StandardPrintController prints without a progress
        /// window. Any failure, capture included, shows a localized error box.
        /// </summary>
        private void PrintScreenEventHandler()
        {
            PrintDocument pd = null;
            
            try
            {
                _capturedScreen = CaptureScreen();
                
                string documentName = null;

                if (RaldezaUtil.IsDesignjet3D())
                {
                    documentName = Form1.rmApp.GetString("ProductNameDesignjet");
                }
                else
                {
                    documentName = Form1.rmApp.GetString("ProductName");
                }

                pd = new PrintDocument();
                PageSettings ps = new PageSettings();
                ps.Landscape = true;
                pd.DefaultPageSettings = ps;
                
                pd.DocumentName = documentName;
                pd.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.PrintPageEventHandler);
                pd.EndPrint += new PrintEventHandler(this.PrintEndPageEventHandler);
                pd.PrintController = new StandardPrintController();
                
      			this.printDialog1.Document = pd;

    			if (this.printDialog1.ShowDialog() == DialogResult.OK)
                {
                    pd.Print();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(Form1.rmStr.GetString("PrintScreen.ErrorText"), Form1.rmStr.GetString("PrintScreen.ErrorCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);

                Debug.WriteLine(String.Format("CATEX: ** Excep in Form1::PrintScreenEventHandler(), [{0}]", e.ToString()));
            }
        }

        private void menuPrintScreen_Click(object sender, EventArgs e)
		{
            PrintScreenEventHandler();     
		}

        /// <summary>
        /// Rebuilds the four recent-file items with filestr on top. Entries 2 to 5 come from the
        /// current item texts with their "&amp;N " prefix removed. Duplicates of the new name, and
        /// files that no longer exist, are blanked, then the non-empty names are written back in
        /// order as "&amp;1 ..." to "&amp;4 ...", so a fifth name falls off. Example: items a and
        /// b, then opening b, give b and a, with items 3 and 4 hidden. The new name itself is not
        /// checked for existence, and an empty one is simply skipped.
        /// </summary>
        private void Update_MRU(String filestr)
        {
            if (filestr != null)
            {
                String [] elems = new String[5];

                // Forward slashes become backslashes, so a path that was sent to the engine still
                // matches its earlier menu text.
                elems[0] = filestr.Replace('/','\\');

                MenuItem [] items = new MenuItem[4];
                items[0] = this.menuMRU1;
                items[1] = this.menuMRU2;
                items[2] = this.menuMRU3;
                items[3] = this.menuMRU4;

                for (int i = 1; i < 5; ++i)
                {
                    elems[i] = items[i-1].Text.ToString();
                    // Three characters is the "&N " prefix; a text of that length or less counts
                    // as empty.
                    if (elems[i].Length > 3)
                    {
                        // Actually read the name from the MenuItem.
                        elems[i] = elems[i].Substring(3);
                        // Check if this file is a duplicate of the current one or doesn't exist.
                        if (elems[i].Equals(elems[0]) || !File.Exists(elems[i]))
                        {
                            // Delete this entry.
                            elems[i] = "";
                        }
                    }
                    else
                    {
                        elems[i] = "";
                    }
                }
                // Check what menu items to delete.
                int emptyItems = 0;
                for (int i = 0; i <= 4; ++i)
                {
                    if (emptyItems < 4)
                    {
                        if (!elems[i].Equals(""))
                        {
                            items[emptyItems].Text = String.Format("&{0} {1}", emptyItems+1, elems[i]);
                            items[emptyItems].Enabled = true;
                            items[emptyItems].Visible = true;
                            emptyItems++;
                        }
                    }
                }
                for (int i = emptyItems; i < 4; ++i)
                {
                    items[i].Enabled = false;
                    items[i].Visible = false;
                }
                // menuItem7, which sits between the recent-file entries and Exit, is shown only
                // when at least one entry is listed.
                if (emptyItems > 0)
                {
                    this.menuItem7.Visible = true;
                }
                else
                {
                    this.menuItem7.Visible = false;
                }

                // Subscribers to SettingsChangedEvent can then persist the new list.
                raise_SettingsChangedEvent(this);
            }
        }

        private void menuMRU_Click(object sender, EventArgs e)
        {
            String fileName;

            String fromText = ((MenuItem)sender).Text.ToString();
            if (fromText != "" && fromText.Length >= 4)
            {
                // The menu keeps Windows separators: the file is opened with the path in the form
                // the open dialog gives.
                fileName = fromText.Substring(3).Replace('\\', Path.DirectorySeparatorChar);

                // A missing file blanks the clicked item, and Update_MRU("") compacts the list
                // without adding anything. Entries that are not .stl or .stl.gz are ignored when
                // clicked.
                if (!File.Exists(fileName))
                {
                    ((MenuItem)sender).Text = "";
                    Update_MRU("");
                    RaldezaStatusBar.SetStatusText(String.Format(Form1.rmStr.GetString("Form1.FileDoesNotExist"), fileName), StatusMsgType.BAD);
                }
                else if(fileName.ToLower().EndsWith(".stl") || fileName.ToLower().EndsWith(".stl.gz"))
                {
                    this.OpenStl(fileName, StlMode.OPEN);
                }
            }
        }

        /// <summary>
        /// Builds the window title from the assembly name and the file name without extensions.
        /// Example: C:/parts/gear.stl.gz gives "gear.stl" and then, because the extension is .gz in
        /// any letter case, "gear", so the title is "&lt;assembly&gt; - gear". An empty filestr
        /// leaves only the assembly name. The result is cached for ProgressEventHandler and
        /// Form1_Resize.
        /// </summary>
        private void Update_Title(String filestr)
        {
            StringBuilder fnBuffer;
            String productName;
            String fileName;
            String extension;
            String separator;

            productName = Assembly.GetExecutingAssembly().GetName().Name;
            separator = " - ";

            fnBuffer = new StringBuilder();
            fnBuffer = fnBuffer.Append(productName);

            if (filestr.Length != 0)
            {
                fnBuffer = fnBuffer.Append(separator);
                fileName = Path.GetFileNameWithoutExtension(filestr);
                extension = Path.GetExtension(filestr);
                if (string.Compare(".GZ", extension, true, CultureInfo.InvariantCulture) == 0)
                {
                    // Strip off the inner extension of a compressed file name
                    fileName = Path.GetFileNameWithoutExtension(fileName);
                }
                fnBuffer = fnBuffer.Append(fileName);
            }
            
            this.Text = fnBuffer.ToString();
            _cachedTitle = this.Text;
        }

        /// <summary>
        /// Shows progress in the title only while the window is minimized. Example: 45 and
        /// "Slicing" give "45% : Slicing"; a percentage outside 0 to 100 with a message shows the
        /// message alone; an empty message restores the cached title. The title is assigned only
        /// when it changes.
        /// </summary>
        private void ProgressEventHandler(Int32 percentage, String msg)
        {
            if (this.WindowState == FormWindowState.Minimized)
            {
                String txt;

                if ((percentage >= 0) && (percentage <= 100) && msg.Length > 0)
                {
                    txt = String.Format("{0}% : {1}", percentage, msg);
                }
                else if (msg.Length > 0)
                {
                    txt = msg;
                }
                else
                {
                    txt = _cachedTitle;
                }

                if (!String.Equals(this.Text, txt))
                {
                    this.Text = txt;
                }
            }
        }

        /// <summary>
        /// Engine message callback; it only pumps the message loop and does not use the type or the
        /// text.
        /// </summary>
        public void message(Int32 type, ValueType wcMsg)
        {
            this.update();
        }

        /// <summary>
        /// Engine polling callback: it pumps pending UI events so a stop click can be handled, then
        /// reports the button panel's interrupt flag.
        /// </summary>
        public Boolean interrupted()
        {
            this.update();

            return ButtonPanel.ButtonPanelControl._buttons.Interrupted();
        }
     
        /// <summary>
        /// Forwards the engine's model extents to the preview control's static size.
        /// </summary>
        public void updateRaldezaStlSize(float x, float y, float z)
        {
            PrinterPreview.PrinterPreviewControl.StaticSetStlSize(x, y, z);
        }

        /// <summary>
        /// Engine progress callback. The message is either a resource key or a key with an embedded
        /// value in the form key@&lt;unit&gt;&lt;value&gt;@. Length and volume values are converted
        /// to the current display units before formatting, and the result goes to the status bar's
        /// progress display.
        /// </summary>
        public unsafe void updateProgress(Int32 percentage, char* wcMsg)
        {
            Regex reg;
            Match match;
            Double num;
            String unit;
            String fmtVal;
            String msg = new String(wcMsg);
            String description;

            if (wcMsg != null)
            {
                reg = new Regex("^([^@]+)@([lsv])(.*)@$", RegexOptions.IgnoreCase);
                match = reg.Match(msg);
                if (match.Success)
                {	// An @ message
                    String preamble;

                    preamble = match.Groups[1].Value;
                    unit = match.Groups[2].Value;
                    fmtVal = match.Groups[3].Value;
                    // Only l and v values are converted, parsed in the invariant culture and
                    // formatted with four decimals. s, and an upper-case letter that IgnoreCase
                    // still matches, pass through as written.
                    if (unit.Equals("l"))
                    {
                        num = Convert.ToDouble(fmtVal.ToString(), CultureInfo.InvariantCulture);
                        num = _displayUnits.LengthToDisplayUnits(num);
                        fmtVal = num.ToString("F4");
                    }
                    else if (unit.Equals("v"))
                    {
                        num = Convert.ToDouble(fmtVal.ToString(), CultureInfo.InvariantCulture);
                        num = _displayUnits.VolumeToDisplayUnits(num);
                        fmtVal = num.ToString("F4");
                    }

                    // The preamble is a resource key whose text has a {0} slot for the formatted
                    // value.
                    description = String.Format(Form1.rmPucApp.GetString(preamble.ToString()), fmtVal.ToString());
                    RaldezaStatusBar.SetProgress(percentage, description);
                }
                else
                {	// Normal string
                    // A plain message is also looked up as a resource key.
                    description = Form1.rmPucApp.GetString(msg);
                    RaldezaStatusBar.SetProgress(percentage, description);
                }
            }
            else
            {
                RaldezaStatusBar.SetProgress(percentage, msg);
            }

            this.update();
        }

        /// <summary>
        /// Paired with resumeUpdates. While suspended, update() does not call DoEvents, so engine
        /// callbacks stop processing UI input.
        /// </summary>
        public void suspendUpdates()
        {
            _suspendUpdates = true;
        }

        public void resumeUpdates()
        {
            _suspendUpdates = false;
        }

        /// <summary>
        /// Pumps the message queue so the window stays responsive during long engine calls; the
        /// engine callbacks above call it.
        /// </summary>
        private void update()
        {
            if (!_suspendUpdates)
            {
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Runs one scripted command and returns whatever text ends up in sbErr: engine reply text
        /// or a localized validation message. While the button panel reports the GUI blocked,
        /// nothing runs and an empty string is returned.
        /// </summary>
        private string ProcessCommand(CommandOpcode cmd, string param)
        {
            StringBuilder m_sb = new StringBuilder();
            StringBuilder sbErr = new StringBuilder(1024);

            if (!ButtonPanel.ButtonPanelControl._buttons.guiBlocked())
            {
                switch (cmd)
                {
                    // ADD_TO_PACK both adds the file to the pack and opens it as the current
                    // model.
                    case CommandOpcode.ADD_TO_PACK:
                    {
                        this.printerPackingControl1.AddToPack(param, (int)PrintMode.PACK, 0);
                        OpenStl(param, StlMode.OPEN);
                        break;
                    }
                    case CommandOpcode.STL:
                    {
                        OpenStl(param, StlMode.OPEN);
                        break;
                    }
                    // Sets both the current and the default STL units, then refreshes the size
                    // shown by the options control.
                    case CommandOpcode.SET_STL_UNITS:
                    {
                        m_sb.Append("set stlUnits ");
                        m_sb.Append(param);
                        Module1.doInsightCmd(m_sb.ToString(), sbErr, sbErr.Capacity);
                        m_sb.Remove(0, m_sb.Length);
                        m_sb.Append("set defaultStlUnits ");
                        m_sb.Append(param);
                        Module1.doInsightCmd(m_sb.ToString(), sbErr, sbErr.Capacity);
                        printerOptionsControl1.StlSizeChange();
                        break;
                    }
                    case CommandOpcode.SCALE:
                    {
                        // param must parse in the invariant culture ("1.5", not "1,5"); one that
                        // doesn't reads as 0. The accepted range is above 0 and below 100000000.
                        Single scale = Single.TryParse(param, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out Single parsed) ? parsed : 0;
                        if ((scale > 0) && (scale < 100000000))
                        {
                            m_sb.Append("set stlScale ");
                            m_sb.Append(param);
                            Module1.doInsightCmd(m_sb.ToString(), sbErr, sbErr.Capacity);
                            printerOptionsControl1.SetScaleText(Convert.ToSingle(param, CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            sbErr.Append(Form1.rmStr.GetString("Form1.InvalidScaleFactor"));
                        }
                        break;
                    }
                    case CommandOpcode.ROTATE_X:
                    {
                        StringBuilder rate = new StringBuilder();
                        Single angle = Single.TryParse(param, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out Single parsed) ? parsed : Single.NaN;
                        // Angles between -360 and 0 wrap to positive, e.g. -90 becomes 270. Only
                        // [0, 360) is then sent, so both 360 and -360 are rejected, as is a value
                        // that doesn't parse (NaN). Y and Z follow the same rule.
                        if (angle < 0 && angle > -360)
                        {
                            angle = angle + 360;
                        }
                        if (angle >= 0 && angle < 360)
                        {
                            // Invariant formatting keeps a dot as the decimal separator, so 22.5
                            // is sent as "22.5" under any UI culture.
                            rate.Append(angle.ToString(CultureInfo.InvariantCulture));
                    
                            m_sb.Append("rotateSTL +X ");
                            m_sb.Append(rate.ToString());
                            Module1.doInsightCmd(m_sb.ToString(), sbErr, sbErr.Capacity);
                        }
                        else
                        {
                            sbErr.Append(Form1.rmStr.GetString("Form1.InvalidRotationAngle"));
                        }
                        break;
                    }
                    case CommandOpcode.ROTATE_Y:
                    {
                        StringBuilder rate = new StringBuilder();
                        Single angle = Single.TryParse(param, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out Single parsed) ? parsed : Single.NaN;
                        if (angle < 0 && angle > -360)
                        {
                            angle = angle + 360;
                        }
                        if (angle >= 0 && angle < 360)
                        {
                            rate.Append(angle.ToString(CultureInfo.InvariantCulture));
    
                            m_sb.Append("rotateSTL +Y ");
                            m_sb.Append(rate.ToString());
                            Module1.doInsightCmd(m_sb.ToString(), sbErr, sbErr.Capacity);
                        }
                        else
                        {
                            sbErr.Append(Form1.rmStr.GetString("Form1.InvalidRotationAngle"));
                        }
                        break;
                    }
                    case CommandOpcode.ROTATE_Z:
                    {
                        StringBuilder rate = new StringBuilder();
                        Single angle = Single.TryParse(param, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out Single parsed) ? parsed : Single.NaN;
                        if (angle < 0 && angle > -360)
                        {
                            angle = angle + 360;
                        }
                        if (angle >= 0 && angle < 360)
                        {
                            rate.Append(angle.ToString(CultureInfo.InvariantCulture));
    
                            m_sb.Append("rotateSTL +Z ");
                            m_sb.Append(rate.ToString());
                            Module1.doInsightCmd(m_sb.ToString(), sbErr, sbErr.Capacity);
                        }
                        else
                        {
                            sbErr.Append(Form1.rmStr.GetString("Form1.InvalidRotationAngle"));
                        }
                        break;
                    }
                    case CommandOpcode.COPIES:
                    {
            		    // The sign is dropped, so "-3" gives 3 copies. Zero passes through
            		    // unchanged. A non-numeric value leaves the copies as they are.
            		    this.printerOptionsControl1.Copies = Math.Abs(Int32.TryParse(param, NumberStyles.Integer, CultureInfo.InvariantCulture, out Int32 copies) ? copies : this.printerOptionsControl1.Copies);
                        break;
                    }
                    case CommandOpcode.SET_3D_PRINTER:
                    {
                        this.gbcSelect3DPrinter.set3DPrinterName(param);
                        break;
                    }
                    case CommandOpcode.PRINT:
                    {
                        // Any value other than "pack" downloads.
                        if (param.Equals("pack"))
                        {
                            ButtonPanel.ButtonPanelControl._buttons.Source = ButtonPanel.PrintSource.PACK;
                            ButtonPanel.ButtonPanelControl._buttons.Destination = ButtonPanel.PrintDestination.PACKFILE;
                            ButtonPanel.ButtonPanelControl._buttons.Print(ButtonPanel.PackOperation.ADDTOPACK);
                        }
                        else
                        {
                            ButtonPanel.ButtonPanelControl._buttons.Print(ButtonPanel.PackOperation.DOWNLOAD);
                        }
                        break;
                    }
                    case CommandOpcode.EXIT:
                    {
                        // The startup command line runs inside OnLoad, while the window is still
                        // being created: exit() waits for the message loop, since Mono's
                        // Application.Exit disposes the window at once.
                        BeginInvoke(new MethodInvoker(exit));
                        break;
                    }
                    case CommandOpcode.MINIMIZE:
                    {
                        this.WindowState = FormWindowState.Minimized;
                        break;
                    }
                    // REBOOT treats param as a whole new command line: the fields are reset,
                    // reparsed and run, so it can open models and print just as a fresh start
                    // does.
                    case CommandOpcode.REBOOT:
                    {
                        InitializeCommandLine();
                        ParseCommandLine(param);
                        ProcessCommandLine();
                        break;
                    }
                    case CommandOpcode.STL_LOG:
                    {
                        // Copies the engine's job log into the button panel's job folder.
                        string targetDir = buttonPanel1.CmbDir;
                        Module1.doInsightCmd(String.Format("fileCopyJobLog {{{0}}}", targetDir), sbErr, sbErr.Capacity);
                        break;
                    }
                    case CommandOpcode.SLICE_HEIGHT:
                    {
                        // The height text goes to the engine unchecked; the modeler setup is then
                        // confirmed without checks and the options display is refreshed.
                        Module1.doInsightCmd(String.Format("setVar sliceHeight {0}", param), null, 0);
                        Module1.doInsightCmd("confirmModelerSetup dontCheck", sbErr, sbErr.Capacity);
                        printerOptionsControl1.initializeDisplayValues();
                        break;
                    }
                    case CommandOpcode.PART_INTERIOR:
                    {
                        printerOptionsControl1.PartInterior = param;
                        break;
                    }
                    case CommandOpcode.SUPPORT_FILL:
                    {
                        printerOptionsControl1.SupportFill = param;
                        break;
                    }
                    case CommandOpcode.CMB_GENERAL:
                    {
                        break;
                    }
                    case CommandOpcode.CMB_FILENAME:
                    {
                        ButtonPanel.ButtonPanelControl._buttons.CmbPath = new StringBuilder(param);
                        break;
                    }
                    case CommandOpcode.CMB_LIST:
                    {
                        break;
                    }
                    case CommandOpcode.CMB_OVERWRITE:
                    {
                        ButtonPanel.ButtonPanelControl._buttons.CmbOverwrite = true;
                        break;
                    }
                    case CommandOpcode.CMB_CL_RETAINTOWER:
                    {
                        ButtonPanel.ButtonPanelControl._buttons.CL_RetainTower = true;
                        break;
                    }
                    case CommandOpcode.CMB_CL_TOWERHEIGHT:
                    {
                        ButtonPanel.ButtonPanelControl._buttons.CL_TowerHeight = new StringBuilder(param);
                        break;
                    }
                }
            }

            return sbErr.ToString();
        }

        /// <summary>
        /// The confirmation defaults to No. Nothing is reset right away: the flag makes exit()
        /// delete the settings file instead of saving it, so defaults appear at the next start.
        /// </summary>
        private void menuResetOptions_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(Form1.rmStr.GetString("Form1.ConfirmResetOptions"), Form1.rmStr.GetString("Form1.ConfirmResetOptionsTitle"),
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                                MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                if (RaldezaUtil.IsDesignjet3D())
                {
                    MessageBox.Show(Form1.rmApp.GetString("Form1.OptionsWereResetDesignjet"),
                                    Form1.rmStr.GetString("Form1.OptionsResetTitle"));
                }
                else
                {
                    MessageBox.Show(Form1.rmApp.GetString("Form1.OptionsWereReset"),
                                    Form1.rmStr.GetString("Form1.OptionsResetTitle"));
                }
                _resetOnExit = true;
            }
        }

        /// <summary>
        /// Display units apply at once. The job folder is reapplied only when the save location
        /// changed, or when the folder changed while the location is not "STL". Only then, and only
        /// if the engine reports an open model, is the open model's job path reset and
        /// SettingsChangedEvent raised. Example: with location "STL" kept, editing the folder
        /// changes nothing.
        /// </summary>
        private void menuOptions_Click(object sender, EventArgs e)
        {
            userOptions uo = new userOptions();
            uo.setDialogUnits(_displayUnits.Units);
            uo.setCmbSaveDir(_savedSettings.CmbSaveDirectory);
            uo.setCmbSaveLocation(_savedSettings.CmbSaveLocation);
            if (uo.ShowDialog() == DialogResult.OK)
            {
                _displayUnits.SetUnits(this, uo.getDialogUnits());
                if (!_savedSettings.CmbSaveLocation.Equals(uo.getCmbSaveLocation()) ||
                    (!_savedSettings.CmbSaveLocation.Equals("STL") &&
                    !_savedSettings.CmbSaveDirectory.Equals(uo.getCmbSaveDir())))
                {
                    _savedSettings.CmbSaveDirectory = uo.getCmbSaveDir();
                    _savedSettings.CmbSaveLocation = uo.getCmbSaveLocation();
                    StringBuilder fn = new StringBuilder();
                    StringBuilder path = new StringBuilder();
                    StringBuilder sb = new StringBuilder(16);

                    Module1.doInsightCmd("set stlIsOpen", sb, sb.Capacity);
                    if (sb.ToString().Equals("true"))
                    {
                        fn.Append(_stlFullPath);
                        if (_savedSettings.CmbSaveLocation.Equals("STL"))
                        {
                            path.Append("");
                        }
                        else
                        {
                            path.Append(_savedSettings.CmbSaveDirectory);
                        }
                        ButtonPanel.ButtonPanelControl._buttons.set_JobPath(_stlFullPath, path);
                        raise_SettingsChangedEvent(this);
                    }
                }
            }
        }

        private void menuStlReport_Click(object sender, EventArgs e)
        {
            StlReportForm dlg = new StlReportForm();
            dlg.DisplayUnits = _displayUnits;
            dlg.StlSize = _stlSize;
            dlg.populateStlReport();
            dlg.ShowDialog();
        }

        /// <summary>
        /// Deletes the history file if it exists; a failure is logged and also shown on the status
        /// bar.
        /// </summary>
        private void DeleteProcessHistory()
        {
            try
            {
                if (File.Exists(_stlHistoryFileName))
                {
                    File.Delete(_stlHistoryFileName);
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine(String.Format("CATEX: ** Excep in Form1.DeleteProcessHistory(), [{0}], [{1}]", e.Message, e.ToString()));
                RaldezaStatusBar.SetStatusText(e.Message, StatusMsgType.BAD);
            }
        }

        /// <summary>
        /// Fills the part summary control with the current paths and data, shows it in the
        /// full-width docked window, switches the engine to an STL-only view and moves the preview
        /// into the control's preview area.
        /// </summary>
        private void menuPartSummary_Click(object sender, EventArgs e)
        {
            RaldezaStatusBar.ClearAll();
            partSummaryControl.STLPath = _stlFullPath.ToString();
            partSummaryControl.CMBPath = ButtonPanel.ButtonPanelControl._buttons.CmbPath.ToString();
            partSummaryControl.PreviewControl = gbcPreview;
            partSummaryControl.UpdateDisplay(_partSummaryInfo, _displayUnits);
            dctLeftDockWindow_Expand(true, Form1.rmStr.GetString("Form1.PartSummaryTitle"), partSummaryControl);
            PushStlOnlyView();
            gbcPreview.Location = partSummaryControl.PreviewLocation;
            gbcPreview.resize(partSummaryControl.PreviewWidth, partSummaryControl.PreviewHeight, PrinterPreview.ResizeGLMode.GEN);
        }

        /// <summary>
        /// Reads records until Deserialize fails at the end of the file, so the loop always ends
        /// through the catch with a log line. Records read before that point are shown, and a
        /// missing file only shows an empty-history status.
        /// </summary>
        private void menuProcessingHistory_Click(object sender, EventArgs e)
        {
            Stream rStream = null;
            ArrayList preHistory = null;
            Exception exLast = null;
            PartSummaryInfo psiItem = null;
            BinaryFormatter bf = null;

            if (!File.Exists(_stlHistoryFileName))
            {
                RaldezaStatusBar.SetStatusText(Form1.rmStr.GetString("Form1.ProcessingHistoryEmpty"), StatusMsgType.NORMAL);
            }
            else
            {
                preHistory = new ArrayList();
                rStream = null;
                ChangeCursorHandler(this, Cursors.WaitCursor, true);
                try
                {
                    rStream = new FileStream(_stlHistoryFileName, FileMode.Open);
                    bf = new BinaryFormatter();
                    while (true)
                    {
                        psiItem = bf.Deserialize(rStream) as PartSummaryInfo;
                        preHistory.Add(psiItem);
                    }
                }
                catch (Exception e2)
                {
                    exLast = e2;
                    Debug.WriteLine(String.Format("CATEX: ** Excep in Form1.menuProcessingHistory_Click(), [{0}]", exLast.ToString()));
                }
                finally
                {
                    if (rStream != null)
                    {
                        rStream.Close();
                    }
                }

                RaldezaStatusBar.ClearAll();
                processHistoryControl.DisplayHistoryData(preHistory);
                String leftDocTitle = String.Format(Form1.rmStr.GetString("Form1.ProcessingHistoryMachineUser"), Environment.MachineName, Environment.UserName);
                dctLeftDockWindow_Expand(true, leftDocTitle, processHistoryControl);
                ChangeCursorHandler(this, Cursors.Default, false);
            }
        }

        private void menuStatusNotify_Click(object sender, EventArgs e)
        {
            gbcSelect3DPrinter.ShowStatusNotifyForm();
        }

        private void menuAbout_Click(object sender, EventArgs e)
        {
            RaldezaAbout aboutDlg = new RaldezaAbout();
            aboutDlg.ShowDialog();
        }

        /// <summary>
        /// Routes keys before normal handling. Delete on the pack tab goes to the packing grid
        /// first and then to the preview, F1 opens help, and Ctrl+Shift+F8 opens the debug options
        /// dialog only when both RaldezaUtil build checks are false. Every other key goes to the
        /// preview's accelerator handling. The returned value tells WinForms whether the key was
        /// consumed.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.UnmanagedCode)]
        protected override Boolean ProcessCmdKey(ref Message msg, System.Windows.Forms.Keys key)
        {
            bool retval;

            if (packTab.ActiveControl != null && key == Keys.Delete)
            {   // For DataGrid only
                retval = this.printerPackingControl1.ProcessAccelKey(ref msg, Keys.Delete);
                if (!retval)
                {
                    retval = this.gbcPreview.ProcessAccelKey(msg, key);
                }
            }
            else if (key == Keys.F1)
            {
				retval = true;
                this.menuHelpContents_Click(this, new EventArgs());
            }
            else if (key == (Keys.Control | Keys.Shift | Keys.F8) &&
                     !RaldezaUtil.IsCatalystEX() && !RaldezaUtil.IsDesignjet3D())
            {
                // The dialog starts from the current options, and they are written back only on
                // OK.
                retval = true;
                DebugDialog dlg = new DebugDialog();
                dlg.AllowTClassDownload = _rndOptions.AllowTClassDownload;
                dlg.AllowPMDAcroSharing = _rndOptions.AllowTClassPMDAcroSharing;
                dlg.AllowVT2Sharing = _rndOptions.AllowVT2Sharing;
                dlg.AllowNoneRequiredTower = _rndOptions.AllowNoneRequiredTower;
                dlg.AllowUnknownMaterialDownload = _rndOptions.AllowUnknownMaterialDownload;
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    _rndOptions.SetAllowTClassDownload(this, dlg.AllowTClassDownload);
                    _rndOptions.SetAllowUnknownMaterialDownload(this, dlg.AllowUnknownMaterialDownload);
                    _rndOptions.SetAllowTClassPMDAcroSharing(this, dlg.AllowPMDAcroSharing);
                    _rndOptions.SetAllowVT2Sharing(this, dlg.AllowVT2Sharing);
                    _rndOptions.SetAllowNoneRequiredTower(this, dlg.AllowNoneRequiredTower);
                }
			}
            else
            {
                retval = this.gbcPreview.ProcessAccelKey(msg, key);
            }

            return retval;
        }

        private void DisplayUnitChangeHandler(Object subject, Object owner)
        {
            // Update the displayed units in the Part Summary, if displayed.
            if (this.dctLeftDockWindow.IsOpen)
            {
                if (this.partSummaryControl.Visible)
                {
                    partSummaryControl.UpdateDisplay(_partSummaryInfo, this._displayUnits);
                }
                else if (this.processHistoryControl.Visible)
                {
                    ChangeCursorHandler(this, Cursors.WaitCursor, true);
                    processHistoryControl.UpdateDisplay();
                    ChangeCursorHandler(this, Cursors.Default, false);
                }
            }

            // Let the systems know
            SetSystemsViewUnits();

            // Save it for next time.
            RegistryKey rkSW = null;
            RegistryKey rkSH = null;
            Exception exLast = null;

            try
            {
                // The units are stored under a subkey of HKEY_CURRENT_USER\Software, which is
                // created if missing. Failures are only logged, and both keys are closed in the
                // finally, inner one first.
                rkSW = Registry.CurrentUser.OpenSubKey("Software", true);
                if (rkSW != null)
                {
                    rkSH = rkSW.CreateSubKey("Brisavia, Inc.");
                    if (rkSH != null)
                    {
                        rkSH.SetValue("DisplayUnits", _displayUnits.Units);
                    }
                }
            }
            catch (Exception e)
            {
                exLast = e;
                Debug.WriteLine(String.Format("CATEX: ** Excep in Form1.DisplayUnitChangeHandler(), [{0}], [{1}]", exLast.Message, exLast.ToString()));
            }
            finally
            {
                if (rkSH != null) { rkSH.Close(); }
                if (rkSW != null) { rkSW.Close(); }
            }
        }

        // The docking window is to be a full screen collapsible window shown above all others.
        // When expanding, caller must specify title and control to show.
        // When collapsing, caller need only specify bExpand = false.
        private void dctLeftDockWindow_Expand(Boolean expand, String title, Control control)
        {
            if (expand)
            {
                // Disable all commands on the main menu except for View, Options and Help.
                CacheMenuState();
                // CacheMenuState above relies on _subMenuState having been sized by InitMenuState;
                // the cached flags are what RestoreMenuState writes back.
                SetViewOnlyMenu();

                // Show given control
                if (this.dctLeftDockWindow.Controls.Count > 0)
                {
                    // Only one control is hosted at a time; the previous one is removed before the
                    // new one is added.
                    this.dctLeftDockWindow.Controls.RemoveAt(0);
                }
                control.Visible = true;
                this.dctLeftDockWindow.Controls.Add(control);

                // Set the title
                this.dctLeftDockWindow.Text = title;
                this.dctLeftDockWindow.TabText = title;

                sandDockManager1.MaximumDockContainerSize = this.Size.Width;

                // Worked example: doc 800 wide, form 1100, help open and 290 wide gives min(800,
                // 1100 - 294) = 800, less 4 is 796 for the window, and the left container becomes
                // 800.
                Int32 maxWidth = this.doc.Width;
                // Make sure the dynamic help doesn't get covered up
                if (this.dctDynamicHelp.IsOpen == true)
                {
                    Int32 offset = -1 * (4 + this.dctDynamicHelp.Width);
                    maxWidth = Math.Min(maxWidth, this.Width + offset);
                }
                maxWidth = maxWidth - 4;

                // Hide entire frame
                this.MinimizeBox = false;
                this.MaximizeBox = false;
                this.doc.Hide();
                Size size = new Size(maxWidth, maxWidth);
                dctLeftDockWindow.Size = size;

                // Show docking window
                dctLeftDockWindow.Open();

                // Resize the left dock container to match
                DockContainer left = GetDynamicDockContainer(DockStyle.Left);
                left.SuspendLayout();
                left.Width = maxWidth + 4;
                left.ResumeLayout();
            }
            else
            {
                // Collapse docking window
                dctLeftDockWindow.Close();
            }
        }

        private void LeftDockWindow_Resize(object sender, System.EventArgs e)
        {
            if (!_initialDraw)
            {
                // Need to keep the GL area inside while the Part Summary Preview is active
                if (this.dctLeftDockWindow.IsOpen
                 && this.partSummaryControl.Visible)
                {
                    gbcPreview.resize(partSummaryControl.PreviewWidth, partSummaryControl.PreviewHeight, PrinterPreview.ResizeGLMode.GEN);
                }
            }
        }

        private void Form1_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Don't close if it's full-screen docked
            if(dctLeftDockWindow.IsOpen)
            {
                dctLeftDockWindow.Close();
                e.Cancel = true;
            }

            // exit() ends with Application.Exit, which raises Closing again.
            else if (!_exitingAppl)
            {
                exit();
            }
        }

        private void ActivatePackTabHandler(Object sender, System.EventArgs e)
        {
            packTab.Activate();
        }

	    private void ChangeCursorHandler(Object sender, Cursor curs, bool busy)
		{
		    this.Cursor = curs;
		    this.doc.Cursor = curs;
		}

        /// <summary>
        /// Does its work only once, on the first activation after OnLoad finished, then clears
        /// _initialDraw.
        /// </summary>
        private void Form1_Activated(object sender, System.EventArgs e)
        {
            if (_loadComplete && _initialDraw)
            {
                _initialDraw = false;

                // When both build checks are false, the tabs depend on the application ID;
                // otherwise the scale is validated and the general tab opens with the printer
                // selector focused.
                if (!RaldezaUtil.IsCatalystEX() && !RaldezaUtil.IsDesignjet3D())
                {
                    if (RaldezaUtil.GetApplicationID() == ApplicationID.OBDAVIA)
                    {
                        // Make the normal tabs visible for OBDAVIA initially
                        this.scheduleTab.Activate();
                        this.packTab.Activate();
                    }
                }
                else
                {
                    printerOptionsControl1.ValidateScale();
                    this.generalTab.Activate();
                    gbcSelect3DPrinter.SetDefaultFocus();
                }

                // The command line runs after the first tab is chosen, since its commands may
                // switch to the pack tab or print.
                ProcessCommandLine();

                if (_settingsError)
                {
                    RaldezaStatusBar.SetStatusText(Form1.rmStr.GetString("Form1.LoadUserSettingsFailed"), StatusMsgType.BAD);
                }
                else
                {
                    if (_settingsLocKnown)
                    {
                        // Worked example: saved window 1200 wide, doc 850 and WindowMargin 10 give
                        // a help container 1200 - 850 - 10 = 340 wide.
                        Size winSz, maxSz;

                        winSz = _savedSettings.DocSize;
                        maxSz = _savedSettings.WindowSize;
                        this.Size = maxSz;

                        // Set the Dynamic Help panel back to where it was in the previous session.
                        if (this.dctDynamicHelp.IsOpen)
                        {
                            Size helpSize = _savedSettings.WindowSize;
                            GetDynamicDockContainer(DockStyle.Right).Width = helpSize.Width - winSz.Width - _formSizes.WindowMargin;
                            this.doc.Size = winSz;
                            DynamicHelpSizeManager();
                        }
                        if (_savedSettings.WindowState == FormWindowState.Maximized)
                        {
                            this.WindowState = FormWindowState.Maximized;
                        }
                    }
                    else
                    {
                        // Opening for the first time ever - help on is default.
                        Size helpSize = _formSizes.MinimumSizeHelp;
                        Size minSize = _formSizes.MinimumSize;
                        GetDynamicDockContainer(DockStyle.Right).Width = helpSize.Width - minSize.Width;
                        DynamicHelpSizeManager();
                    }
                }
            }
        }

        private void Form1_Shown(object sender, EventArgs e)
        {
            // The first time the application is run, there are no Modeler Setup files.
            // First try to auto-detect a UPnP modeler, then fall back to the other modeler types.
            ModelerSetupCollection msc =
                new ModelerSetupCollection(gbcSelect3DPrinter.ModelerSetupPath);
            if (msc.ModelerList.Count < 1)
            {
                // Print and pack stay disabled, and re-enabling them is suppressed, until a
                // modeler is found; the suppression is lifted only on the UPnP path.
                buttonPanel1.PrintEnable(false);
                buttonPanel1.PackEnable(false);
                buttonPanel1.SuppressPrintPackEnable = true;

                if (gbcSelect3DPrinter.AutoAddInitialUPnPModeler())
                {
                    // Start the status access - there is a UPnP modeler
                    gbcSelect3DPrinter.StartStatus();
                    buttonPanel1.SuppressPrintPackEnable = false;
                }
                else
                {
                    // No UPnP, check the other kinds of modelers
                    ListDictionary ld = new ListDictionary();
                    InsightUtil.GetInsightModes("modelerType", ld, false);
                    IDictionaryEnumerator ide = ld.GetEnumerator();
                    if (ide.MoveNext() &&
                        ide.Key != null &&
                        !ide.Key.ToString().Equals(""))
                    {
                        // Just pick the first one.
                        _modelerInfo.SetModelerType(this, ide.Key.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Starts with the designer's container for the side, then prefers the first container
        /// registered with sandDockManager1 whose Dock matches. Any side other than the four edges
        /// gives null unless the manager has a match.
        /// </summary>
        private DockContainer GetDynamicDockContainer(DockStyle dockSide)
        {
            DockContainer dcReturn;

            switch (dockSide)
            {
                case DockStyle.Top:
                    dcReturn = this.topSandDock;
                    break;

                case DockStyle.Bottom:
                    dcReturn = this.bottomSandDock;
                    break;

                case DockStyle.Left:
                    dcReturn = this.leftSandDock;
                    break;

                case DockStyle.Right:
                    dcReturn = this.rightSandDock;
                    break;

                default:
                    dcReturn = null;
                    break;
            }

            foreach (DockContainer dc in this.sandDockManager1.GetDockContainers())
            {
                if (dc.Dock == dockSide)
                {
                    dcReturn = dc;
                    break;
                }
            }

            return dcReturn;
        }

        private void Form1_Resize(object sender, System.EventArgs e)
        {
            // Save the size, but not if we're getting maximized or minimized.
            if (this.WindowState == FormWindowState.Normal)
            {
                // Sizes are saved only in the Normal state and only after the startup pass, so
                // startup and maximized sizes are not recorded.
                if (!_initialDraw)
                {
                    _savedSettings.Location = this.Location;
                    _savedSettings.WindowSize = this.Size;
                    _savedSettings.DocSize = this.doc.Size;
                }
            }

            // Restore the title when brought out of minimized state.
            if (this.WindowState != FormWindowState.Minimized &&
                !String.Equals(_cachedTitle, ""))
            {
                this.Text = _cachedTitle;
            }

            // The dctLeftDockWindow cannot grow to press upon the right side of help.
            // Skipped while Help is closing, otherwise the Doc shrinks on close.
            if (this.dctLeftDockWindow.IsOpen == true && !_helpClosing)
            {
                Size maxSize = this.Size;
                sandDockManager1.MaximumDockContainerSize = maxSize.Width;

                DockContainer cntr = GetDynamicDockContainer(DockStyle.Left);

                // check if window width is less than min
                Int32 maxWidth = this.Width - 8;
                if (this.dctDynamicHelp.IsOpen == true)
                {
                    maxWidth = maxWidth - GetDynamicDockContainer(DockStyle.Right).Width;
                }

                if (cntr.Width > maxWidth)
                {
                    cntr.Width = maxWidth;
                }
            }
        }

        /// <summary>
        /// Resize events reach every tab, but only the tab whose context is current adjusts help
        /// and the preview, so a hidden tab cannot move the shared preview.
        /// </summary>
        private void generalTab_Resize(object sender, System.EventArgs e)
        {
            if (ButtonPanel.ButtonPanelControl._buttons.Context == ButtonPanel.CommandContext.GENERAL)
            {
                this.DynamicHelpSizeManager();
                this.gbcPreview.resize(this.pnlPreviewAnchor.Width, this.pnlPreviewAnchor.Height, PrinterPreview.ResizeGLMode.GEN);
            }
        }

        private void preferencesTab_Resize(object sender, System.EventArgs e)
        {
            if (ButtonPanel.ButtonPanelControl._buttons.Context == ButtonPanel.CommandContext.ORIENT)
            {
                this.DynamicHelpSizeManager();
                this.gbcPreview.resize(this.pnlOrientPreviewAnchor.Width, this.pnlOrientPreviewAnchor.Height, PrinterPreview.ResizeGLMode.ORIENT);
            }
        }

        private void statusTab_Resize(object sender, System.EventArgs e)
        {
            if (ButtonPanel.ButtonPanelControl._buttons.Context == ButtonPanel.CommandContext.STATUS)
            {
                this.DynamicHelpSizeManager();
            }
        }

        private void scheduleTab_Resize(object sender, System.EventArgs e)
        {
            if (ButtonPanel.ButtonPanelControl._buttons.Context == ButtonPanel.CommandContext.SCHEDULE)
            {
                this.DynamicHelpSizeManager();
            }
        }

        private void packTab_Resize(object sender, System.EventArgs e)
        {
            if (ButtonPanel.ButtonPanelControl._buttons.Context == ButtonPanel.CommandContext.PACKING)
            {
                this.DynamicHelpSizeManager();
            }
        }

        private void servicesTab_Resize(object sender, System.EventArgs e)
        {
            if (ButtonPanel.ButtonPanelControl._buttons.Context == ButtonPanel.CommandContext.SERVICES)
            {
                this.DynamicHelpSizeManager();
            }
        }

        /// <summary>
        /// Keeps the doc at least its minimum width and fits the help container into the space left
        /// beside it. It records the doc size for later restores and caps how wide the dock manager
        /// may make a container. It is skipped at startup, while minimized, while already running
        /// and while the doc has zero width.
        /// </summary>
        private void DynamicHelpSizeManager()
        {
            if (!_initialDraw && !_doingResize && this.WindowState != FormWindowState.Minimized && this.doc.Width != 0)
            {
                _doingResize = true;
                DockContainer nextToDoc = GetDynamicDockContainer(DockStyle.Right);
                DockContainer refLeft = GetDynamicDockContainer(DockStyle.Left);

                // Layout is suspended on all four while widths change, then resumed.
                this.dctDynamicHelp.SuspendLayout();
                nextToDoc.SuspendLayout();
                this.doc.SuspendLayout();
                this.SuspendLayout();

                int maxNeededWidth = _formSizes.MaxContainerSize;

                // The doc window cannot shrink beyond the minimum width
                Size docMin = _formSizes.MinimumSize;
                // Example: a minimum size 800 wide gives fullDocMin 792, and a doc narrower than
                // that is widened to 792.
                int fullDocMin = docMin.Width - 8;
                Size docSize = doc.Size;
                if (docSize.Width < fullDocMin)
                {
                    // Tabbing between views in Help mode doesn't get the width right, so fix it here.
                    docSize.Width = fullDocMin;
                    doc.Size = docSize;
                    docSize = doc.Size;
                }

                // When reducing help, doc can slowly grow unless we store it.
                if (this.dctDynamicHelp.IsOpen)
                {
                    _formSizes.DocSize = this.doc.Size;
                }
                if (doc.Width >= fullDocMin && this.WindowState == FormWindowState.Normal)
                {
                    _savedSettings.DocSize = this.doc.Size;
                }

                Size minWidth = _formSizes.MinimumSize;
                int minSize = minWidth.Width;

                // Let the window grow on its own, otherwise the dynamic help window won't drag
                if (!this.dctLeftDockWindow.IsOpen)
                {
                    // Example: a window 1200 wide with a minimum of 800 gives max(1200 - 4 - 800,
                    // 0) = 396.
                    maxNeededWidth = Math.Max(this.Size.Width + (-4 - minSize), 0);
                }

                if (this.dctDynamicHelp.IsOpen
                    && !_helpClosing)
                {
                    // Calculate max width of nextToDoc container
                    Size dynHelpSize = dctDynamicHelp.Size;
                    Size newRefSize = nextToDoc.Size;

                    // Value will be negative
                    int offset = (-1 * (8 + doc.Width));
                    // Example: help 290, doc 850, window 1200, limit 396: min(294, min(396, 1200 -
                    // 858)) = 294, so the help window gets 290.
                    newRefSize.Width = Math.Min(dynHelpSize.Width + 4, Math.Min(maxNeededWidth, this.Width + offset));

                    dynHelpSize.Width = newRefSize.Width - 4;

                    nextToDoc.Width = newRefSize.Width;
                    dctDynamicHelp.Width = dynHelpSize.Width;

                    // Doc needs to grow leftwards as the left boundary moves
                    Point loc = nextToDoc.Location;
                    // The container is placed right after the doc, at x equal to the doc width.
                    loc.X = doc.Width;
                    nextToDoc.Location = loc;
                    Size actualHelpSize = nextToDoc.Size;
                    _formSizes.RightSize = actualHelpSize;
                }

                sandDockManager1.MaximumDockContainerSize = maxNeededWidth;

                this.dctDynamicHelp.ResumeLayout();
                nextToDoc.ResumeLayout();
                this.doc.ResumeLayout();
                this.ResumeLayout();

                if (this.WindowState != FormWindowState.Minimized)
                {
                    _formSizes.MaxContainerSize = maxNeededWidth;
                }

                _doingResize = false;
            }
        }

        private void LeftSandDock_Resize(object sender, System.EventArgs e)
        {
        }

        private void RightSandDock_Resize(object sender, System.EventArgs e)
        {

        }

        private void Form1_DragDrop(object sender, DragEventArgs e)
        {
            string [] fileNames = e.Data.GetData(DataFormats.FileDrop, false) as string[]; 
            // A dropped STL, outside OBDAVIA, opens only the first file. Otherwise every .cmb or
            // .cmb.gz is added to the pack and other names are skipped. Message pumping is off
            // meanwhile.
            if (fileNames.Length > 0)
            {
                _suspendUpdates = true;
                if ((fileNames[0].ToLower().EndsWith(".stl") || fileNames[0].ToLower().EndsWith(".stl.gz")) &&
                    RaldezaUtil.GetApplicationID() != ApplicationID.OBDAVIA)
                {
                    this.OpenStl(fileNames[0].ToString(), StlMode.OPEN);
                }
                else
                {
				    for (int i = 0; i < fileNames.Length; ++i)
                    {
                        if (fileNames[i].ToLower().EndsWith(".cmb")
                         || fileNames[i].ToLower().EndsWith(".cmb.gz"))
                        {
	                        ButtonPanel.ButtonPanelControl._buttons.AddModelToPack(fileNames[i], (int)PrintMode.PACK, 0);
	                    }
                    }
                }
                // Restores the packing control's own drop handling, which Form1_DragEnter turned
                // off.
                printerPackingControl1.allowDrop = true;
                _suspendUpdates = false;
            }
        }

        private void Form1_DragEnter(object sender, DragEventArgs e)
        {   // Files may be dragged in from Windows Explorer, but cannot be dragged out.
            // The packing control's drop handling is off while an outside drag is over the form,
            // and comes back on when the data is refused. Only the first file's extension decides
            // acceptance.
            printerPackingControl1.allowDrop = false;
	        if(e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                String [] fileNames = e.Data.GetData(DataFormats.FileDrop, false) as string[]; 
                if (fileNames.Length > 0 &&
                    (fileNames[0].ToLower().EndsWith(".stl") ||
                     fileNames[0].ToLower().EndsWith(".stl.gz") ||
                     fileNames[0].ToLower().EndsWith(".cmb") ||
                     fileNames[0].ToLower().EndsWith(".cmb.gz")))
                {
                    e.Effect = DragDropEffects.All;
                }
                else
                {
                    e.Effect = DragDropEffects.None;
                    printerPackingControl1.allowDrop = true;
                }
            }
            else
            {
                e.Effect = DragDropEffects.None;
                printerPackingControl1.allowDrop = true;
            }
        }

        private void StatusStartedHandler(object sender)
        {
            this.StartOBDAVIAStatus();
        }

        private void StartOBDAVIAStatus()
        {
            try
            {
                // The system view is loaded by reflection and only in OBDAVIA builds. Any load or
                // invoke failure is only logged, and the schedule tab stays without it.
                Assembly assy = Assembly.Load("OBDAVIAControls");
                if (assy != null
                    && RaldezaUtil.GetApplicationID() == ApplicationID.OBDAVIA)
                {
                    Type systemView = assy.GetType("OBDAVIA.Controls.SystemView");
                    object instance = assy.CreateInstance("OBDAVIA.Controls.SystemView");   // Create and assign
                    obdaviaView = (UserControl)instance;
                    ((UserControl)instance).Name = "obdaviaSystemView";
                    obdaviaView.Dock = DockStyle.Fill;
                    // The view fills the schedule tab with 12 pixels kept free at the bottom.
                    obdaviaView.DockPadding.Bottom = 12;
                    scheduleTab.Controls.Add(obdaviaView);

                    // InitModelStatus receives the printer selector's status source;
                    // AddSystemViewMenuItems then adds the view's items under menuSystems.
                    Type[] paramTypes = new Type[]{typeof(IStatus)};
                    MethodInfo methodInfo = systemView.GetMethod("InitModelStatus", paramTypes);
                    object[] parameters1 = new object[]{gbcSelect3DPrinter.ModelServerStatus};
                    methodInfo.Invoke(obdaviaView, parameters1);

                    paramTypes = new Type[] { typeof(MenuItem) };
                    methodInfo = systemView.GetMethod("AddSystemViewMenuItems", paramTypes);
                    object[] parameters2 = new object[] { menuSystems };
                    methodInfo.Invoke(obdaviaView, parameters2);

                    // The new items start disabled, and InitMenuState then resizes the menu cache
                    // to include them.
                    EnableSysViewMenu(false);
                    InitMenuState();
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine(String.Format("CATEX: **Excep in StartOBDAVIAStatus: [{0}]", e.ToString()));
            }
        }

        /// <summary>
        /// Every change after startup rewrites the whole settings file.
        /// </summary>
        private void SettingsChangedHandler(object sender)
        {
            if (!_initialDraw)
            {
                this.SaveSettings();
            }
        }

        // Something in the printer list changed
        private void PrinterListChangedHandler(object sender)
        {
            // This handler and the two below do nothing in other application IDs, or before
            // StartOBDAVIAStatus has created the view.
            if (RaldezaUtil.GetApplicationID() == ApplicationID.INSIGHT ||
                RaldezaUtil.GetApplicationID() == ApplicationID.OBDAVIA)
            {
                try
                {
                    // Does nothing until StartOBDAVIAStatus has created the view. Calls go through
                    // reflection, so a missing method only logs.
                    UserControl uc = obdaviaView;
                    if (uc != null)
                    {
                        Type formType = uc.GetType();
                        Type[] paramTypes = new Type[0];
                        formType.GetMethod("ResetModelerList", paramTypes).Invoke(obdaviaView, null);
                    }
                }
                catch (Exception e)
                {
                    Debug.WriteLine(String.Format("CATEX: ** Excep in Form1.PrinterListChangedHandler, [{0}]", e.ToString()));
                }
	        }
        }

        /// <summary>
        /// Sends the current name from _modelerInfo; neither argument is used.
        /// </summary>
        private void ModelerChangedHandler(object subj, object sender)
        {
            if (RaldezaUtil.GetApplicationID() == ApplicationID.INSIGHT ||
                RaldezaUtil.GetApplicationID() == ApplicationID.OBDAVIA)
            {
                try
                {
                    UserControl uc = obdaviaView;
                    if (uc != null)
                    {
                        Type formType = uc.GetType();
                        Type[] paramTypes = new Type[] { typeof(String) };
                        MethodInfo methodInfo = formType.GetMethod("SetSelectedModeler", paramTypes);
                        object[] parameters = new object[] { _modelerInfo.ModelerName };
                        methodInfo.Invoke(obdaviaView, parameters);
                    }
                }
                catch (Exception e)
                {
                    Debug.WriteLine(String.Format("CATEX: ** Excep in Form1.ModelerChangedHandler, [{0}]", e.ToString()));
                }
	        }
        }

        /// <summary>
        /// Passes the current units name to the system view.
        /// </summary>
        private void SetSystemsViewUnits()
        {
            if (RaldezaUtil.GetApplicationID() == ApplicationID.INSIGHT ||
                RaldezaUtil.GetApplicationID() == ApplicationID.OBDAVIA)
            {
                try
                {
                    UserControl uc = obdaviaView;
                    if (uc != null)
                    {
                        Type formType = uc.GetType();
                        Type[] paramTypes = new Type[]{typeof(String)};
                        MethodInfo methodInfo = formType.GetMethod("SetDisplayUnits", paramTypes);
                        object[] parameters = new object[]{_displayUnits.Units};
                        methodInfo.Invoke(obdaviaView, parameters);
                    }
                }
                catch (Exception e)
                {
                    Debug.WriteLine(String.Format("CATEX: ** Excep in Form1.SetSystemsViewUnits, [{0}]", e.ToString()));
                }
            }
        }

        private void EnableSysViewMenu(Boolean bEnable)
        {
            // The Systems menu is hidden outside INSIGHT and OBDAVIA builds. Otherwise its items
            // follow bEnable only once the system view exists.
            if (RaldezaUtil.GetApplicationID() != ApplicationID.INSIGHT &&
                RaldezaUtil.GetApplicationID() != ApplicationID.OBDAVIA)
            {
                this.menuSystems.Visible = false;
            }
            else if (obdaviaView != null)
            {
                EnableSubMenus(this.menuSystems, bEnable);
            }
        }

        /// <summary>
        /// Recursion enters only items whose flag actually changed, so the children of an item that
        /// already had the requested state are left alone. Example: disabling a submenu that was
        /// already disabled skips its children, even if some of them are enabled.
        /// </summary>
        private void EnableSubMenus(MenuItem menuItem, Boolean bEnable)
        {
            int i;

            for (i = 0; i < menuItem.MenuItems.Count; i++)
            {
                if (menuItem.MenuItems[i].Enabled != bEnable)
                {
                    menuItem.MenuItems[i].Enabled = bEnable;
                    EnableSubMenus(menuItem.MenuItems[i], bEnable);
                }
            }
        }

        /// <summary>
        /// Opens the help file named in _helpFile with helpForm as the parent.
        /// </summary>
        private void menuHelpContents_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.Help.ShowHelp(helpForm, _helpFile);
        }

        /// <summary>
        /// Toggles the dynamic help panel. A maximized window is briefly set to Normal with engine
        /// redraw suspended, so the width change applies to the normal bounds. It is then maximized
        /// again with the doc size and location saved.
        /// </summary>
        private void menuHelpDynamic_Click(object sender, EventArgs e)
        {
            Point startLoc;
            bool maximized = this.WindowState == FormWindowState.Maximized ? true : false;
            Rectangle bounds = Screen.GetBounds(this);

            startLoc = this.Location;

            if(maximized)
            {
                Module1.doInsightCmd("view redraw suspend", null, 0);
                this.WindowState = FormWindowState.Normal;
                startLoc = this.Location;
            }

            if (this.menuHelpDynamic.Checked == true)
            {
                this.dctDynamicHelp.Close();
                this.menuHelpDynamic.Checked = false;
            }
            else
            {
                Size helpSize = _formSizes.RightSize;
                // Example: window 900 wide, RightSize 300 wide, screen 1920 gives a width of
                // min(1920, 1200) = 1200.
                Size size = new Size(Math.Min(bounds.Width, this.Width + helpSize.Width), this.Height);
                Size minSize = _formSizes.MinimumSizeHelp;
                this.MinimumSize = minSize;
                this.Size = size;
                this.dctDynamicHelp.Open();
                this.menuHelpDynamic.Checked = true;
                this.dynHelp1.SetContext(_sarrContext);
            }

            if(maximized)
            {
                Size docSz = doc.Size;
                _savedSettings.DocSize = docSz;
                _savedSettings.Location = startLoc;
                this.WindowState = FormWindowState.Maximized;
                Module1.doInsightCmd("view redraw resume", null, 0);
            }
            // This state could be persisted
            raise_SettingsChangedEvent(this);
        }

        /// <summary>
        /// Runs on its own thread so the updater launch does not block the menu.
        /// </summary>
        private void menuHelpUpdate_Click(object sender, EventArgs e)
        {
            new Thread(new ThreadStart(CheckForUpdatesFromMenu)).Start();
        }

        /// <summary>
        /// Maps the clicked item to one engine view command; any other sender sends nothing.
        /// </summary>
        private void menuView_Click(object sender, EventArgs e)
        {
            String viewStr = null;

            if(sender.Equals(this.menuFitModel))
            {
                viewStr = "view fit";
            }
            else if(sender.Equals(this.menuFitEnvelope))
            {
                viewStr = "viewEnvelopeFit";
            }

            if(sender.Equals(this.menuTop))
            {
                viewStr = "viewCustomFit top";
            }
            else if(sender.Equals(this.menuFront))
            {
                viewStr = "viewCustomFit front";
            }
            else if(sender.Equals(this.menuRight))
            {
                viewStr = "viewCustomFit right";
            }
            else if(sender.Equals(this.menuIso))
            {
                viewStr = "viewCustomFit iso";
            }

            if(viewStr != null)
            {
                Module1.doInsightCmd(viewStr, null, 0);
            }
        }

        /// <summary>
        /// Rebuilds the check marks from the engine each time the submenu opens. STL display is
        /// enabled only while a model is open, and the layer items only while slices exist.
        /// </summary>
        private void menuPreviewDisplay_Popup(object sender, EventArgs e)
        {
            StringBuilder sb = new StringBuilder(16);

            this.menuStlDisplay.Checked = false;
            this.menuAllLayerDisplay.Checked = false;
            this.menuSingleLayerDisplay.Checked = false;

            Module1.doInsightCmd("set stlIsOpen", sb, sb.Capacity);
            if(sb.ToString().Equals("true"))
            {
                this.menuStlDisplay.Enabled = true;
                
                sb.Remove(0, sb.Length);
                Module1.doInsightCmd("set viewSTL", sb, sb.Capacity);
                if(sb.ToString().Equals("true"))
                {
                    this.menuStlDisplay.Checked = true;
                }
            }
            else
            {
                this.menuStlDisplay.Enabled = false;
            }

            sb.Remove(0, sb.Length);
            Module1.doInsightCmd("slicesExist", sb, sb.Capacity);
            if(sb.ToString().Equals("true"))
            {
                this.menuAllLayerDisplay.Enabled = true;
                this.menuSingleLayerDisplay.Enabled = true;

                sb.Remove(0, sb.Length);
                Module1.doInsightCmd("set viewTheseLayers", sb, sb.Capacity);
                if(sb.ToString().Equals("all"))
                {
                    this.menuAllLayerDisplay.Checked = true;
                }
                else if(sb.ToString().Equals("current"))
                {
                    this.menuSingleLayerDisplay.Checked = true;
                }
            }
            else
            {
                this.menuAllLayerDisplay.Enabled = false;
                this.menuSingleLayerDisplay.Enabled = false;
            }

            
            Module1.doInsightCmd("set shadeToolpath", sb, sb.Capacity);
            if (sb.ToString().Equals("true"))
            {
                _shadeToolpaths = true;
                this.menuShadeToolpathDisplay.Checked = true;
            }
            else
            {
                _shadeToolpaths = false;
                this.menuShadeToolpathDisplay.Checked = false;
            }
        }

        /// <summary>
        /// Each click toggles the engine variable and then the check mark, both read before the
        /// change.
        /// </summary>
        private void menuDisplayChange_Click(object sender, EventArgs e)
        {
            if (sender.Equals(this.menuStlDisplay))
            {
                if(this.menuStlDisplay.Checked == true)
                {
                    Module1.doInsightCmd("set viewSTL false", null, 0);
                }
                else
                {
                    Module1.doInsightCmd("set viewSTL true", null, 0);
                }
                this.menuStlDisplay.Checked = !this.menuStlDisplay.Checked;   // toggle
            }
            else if(sender.Equals(this.menuAllLayerDisplay) ||
                    sender.Equals(this.menuSingleLayerDisplay))
            {
                // The two layer items work as a pair. Clicking All while unchecked, or Single
                // while checked, selects All with toolpaths hidden; the other two cases select
                // Single with toolpaths shown.
                if((sender.Equals(this.menuAllLayerDisplay) && this.menuAllLayerDisplay.Checked == false) || 
                   (sender.Equals(this.menuSingleLayerDisplay) && this.menuSingleLayerDisplay.Checked == true))
                {
                    this.menuAllLayerDisplay.Checked = true;
                    this.menuSingleLayerDisplay.Checked = false;
                    Module1.doInsightCmd("set showToolpath false", null, 0);
                    Module1.doInsightCmd("set viewTheseLayers all", null, 0);
                }
                else
                {
                    this.menuAllLayerDisplay.Checked = false;
                    this.menuSingleLayerDisplay.Checked = true;
                    Module1.doInsightCmd("set viewTheseLayers current", null, 0);
                    Module1.doInsightCmd("set showToolpath true", null, 0);
                }
            }
            else if (sender.Equals(this.menuShadeToolpathDisplay))
            {
                if (this.menuShadeToolpathDisplay.Checked == true)
                {
                    Module1.doInsightCmd("setVar shadeToolpath false", null, 0);
                }
                else
                {
                    Module1.doInsightCmd("setVar shadeToolpath true", null, 0);
                }
            
                this.menuShadeToolpathDisplay.Checked = !this.menuShadeToolpathDisplay.Checked;
            }
        }

        /// <summary>
        /// Closes the current model while keeping the STL units, much as OpenStl does, and returns
        /// the UI to pack mode. Nothing happens while the GUI is blocked.
        /// </summary>
        private void menuClose_Click(object sender, EventArgs e)
        {
            if (!ButtonPanel.ButtonPanelControl._buttons.guiBlocked())
            {
                StringBuilder sbOrigUnits = new StringBuilder(200);
                // Save the STL units
                Module1.doInsightCmd("set stlUnits", sbOrigUnits, sbOrigUnits.Capacity);
                Module1.doInsightCmd("view redraw suspend", null, 0);
                Module1.doInsightCmd("fileCloseJob false", null, 0);
                orientPanelControl1.StlCloseEventHandler();
                Module1.doInsightCmd("view iso", null, 0);
                Module1.doInsightCmd("view redraw resume", null, 0);
                StringBuilder sbIntegerInches = new StringBuilder(200);
                Module1.doInsightCmd(String.Format("set stlUnits {0}", sbOrigUnits), sbIntegerInches, sbIntegerInches.Capacity);
                printerOptionsControl1.initializeDisplayValues();
                ButtonPanel.ButtonPanelControl._buttons.Source = ButtonPanel.PrintSource.PACK;
                ButtonPanel.ButtonPanelControl._buttons.SlicesDeleted();
                // Pack is disabled either way; Print stays enabled only while the pack still holds
                // models.
                if (printerPackingControl1.getPackCount() != 0)
                {
                    ButtonPanel.ButtonPanelControl._buttons.PackEnable(false);
                }
                else
                {
                    ButtonPanel.ButtonPanelControl._buttons.PackEnable(false);
                    ButtonPanel.ButtonPanelControl._buttons.PrintEnable(false);
                }
                this.menuSaveAs.Enabled = false;
                this.menuClose.Enabled = false;
                this.menuStlReport.Enabled = false;
                this.menuPartSummary.Enabled = false;
                RaldezaStatusBar.ClearAll();
                this.Update_Title("");
            }
        }

        /// <summary>
        /// One-shot: the tick disables the timer before forcing a redraw, so each time it is
        /// enabled gives one redraw after 50 ms.
        /// </summary>
        private void timerRedraw_Tick(object sender, System.EventArgs e)
        {
            timerRedraw.Enabled = false;
            Module1.doInsightCmd("view redraw force", null, 0);
        }

        /// <summary>
        /// Shrinks the window to the margin plus the stored doc width. Example: WindowMargin 10 and
        /// doc 850 give a width of 860, with the height kept.
        /// </summary>
        private void dctDynamicHelp_Closing(object sender, TD.SandDock.DockControlClosingEventArgs e)
        {
            _helpClosing = true;

            // We push the minimum size back to this value
            Size minHelpSize = _formSizes.MinimumSize;
            this.MinimumSize = minHelpSize;

            Size winSize = this.Size;
            Size docSave = _formSizes.DocSize;
            Size small = new Size(_formSizes.WindowMargin + docSave.Width, winSize.Height);
            this.Size = small;
            this.menuHelpDynamic.Checked = false;
            _helpClosing = false;
        }

        /// <summary>
        /// The engine rates the loaded model as "small" or "large". With the user's consent, small
        /// switches the STL units to inches and large to millimetres, both as current and default
        /// units; any other answer does nothing.
        /// </summary>
        private void CheckRelativeStlSize()
        {
            StringBuilder relSize = new StringBuilder(16);
            Module1.doInsightCmd("set modelSize", relSize, relSize.Capacity);

            if(relSize.ToString().Equals("small"))
            {
                if (MessageBox.Show(Form1.rmStr.GetString("Form1.SmallStlText"), Form1.rmStr.GetString("Form1.SmallStlTitle"),
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    Module1.doInsightCmd("set stlUnits inches", relSize, relSize.Capacity);
                    Module1.doInsightCmd("set defaultStlUnits inches", relSize, relSize.Capacity);
                    RaldezaStatusBar.ClearAll();
                }
            }
            else if(relSize.ToString().Equals("large"))
            {
                if (MessageBox.Show(Form1.rmStr.GetString("Form1.LargeStlText"), Form1.rmStr.GetString("Form1.LargeStlTitle"),
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    Module1.doInsightCmd("set stlUnits mm", relSize, relSize.Capacity);
                    Module1.doInsightCmd("set defaultStlUnits mm", relSize, relSize.Capacity);
                    RaldezaStatusBar.ClearAll();
                }
            }
        }

        private void InitMenuState()
        {
            int i, numSubMenus = 0;

            // With the designer's menus this counts 16 File, 9 View, 8 Tools, 0 Systems and 6 Help
            // items, 39 in all, before the system view adds its items.
            for (i = 0; i < mainMenu1.MenuItems.Count; i++)
            {
                MenuItem item = mainMenu1.MenuItems[i];
                numSubMenus += item.MenuItems.Count;
            }

            // Sized to the total number of second-level items. It must be rebuilt whenever items
            // are added, because CacheMenuState and RestoreMenuState index it with one running
            // counter; StartOBDAVIAStatus calls this after adding the Systems items.
            _subMenuState = new bool[numSubMenus];
            CacheMenuState();
        }

        /// <summary>
        /// Third-level items such as the Preview Display entries are not part of the cache.
        /// </summary>
        private void CacheMenuState()
        {
            int i, j, k = 0;
            MenuItem item;

            for (i = 0; i < mainMenu1.MenuItems.Count; i++)
            {
                item = mainMenu1.MenuItems[i];
                for (j = 0; j < item.MenuItems.Count; j++)
                {
                    _subMenuState[k++] = item.MenuItems[j].Enabled;
                }
            }
        }

        /// <summary>
        /// Walks the same order as CacheMenuState, so the two must see the same item counts.
        /// </summary>
        private void RestoreMenuState()
        {
            int i, j, k = 0;
            MenuItem item;

            for (i = 0; i < mainMenu1.MenuItems.Count; i++)
            {
                item = mainMenu1.MenuItems[i];
                for (j = 0; j < item.MenuItems.Count; j++)
                {
                    item.MenuItems[j].Enabled = _subMenuState[k++];
                }
            }
        }

        /// <summary>
        /// Leaves only the View items, Help, both option items and Print Screen usable. The Preview
        /// Display submenu is disabled again even though it sits in View.
        /// </summary>
        private void SetViewOnlyMenu()
        {
            int i, j;

            // Disable all sub menus
            for (i = 0; i < mainMenu1.MenuItems.Count; ++i)
            {
                MenuItem item = mainMenu1.MenuItems[i];
                for (j = 0; j < item.MenuItems.Count; ++j)
                {
                    item.MenuItems[j].Enabled = false;
                }
            }

            // Enable view settings and Help
            for (i = 0; i < menuView.MenuItems.Count; ++i)
            {
                menuView.MenuItems[i].Enabled = true;
            }
            for (j = 0; j < this.menuHelp.MenuItems.Count; ++j)
            {
                this.menuHelp.MenuItems[j].Enabled = true;
            }
            this.menuResetOptions.Enabled = true;
            this.menuOptions.Enabled = true;
            this.menuPrintScreen.Enabled = true;
            this.menuPreviewDisplay.Enabled = false;
        }

        /// <summary>
        /// Saves three engine display flags and the current view under the name "partsummary", then
        /// shows only the model in iso view; PopStlOnlyView puts all of it back.
        /// </summary>
        private void PushStlOnlyView()
        {
            StringBuilder sb = new StringBuilder(80);

            Module1.getInsightString("showToolpath", sb, sb.Capacity);
            _saveViewToolpath = sb.ToString();
            sb.Remove(0, sb.Length);

            Module1.getInsightString("showContours", sb, sb.Capacity);
            _saveViewContour = sb.ToString();
            sb.Remove(0, sb.Length);

            Module1.getInsightString("viewSTL", sb, sb.Capacity);
            _saveViewStl = sb.ToString();

            Module1.doInsightCmd("view redraw suspend", null, 0);
            Module1.doInsightCmd("view save partsummary", null, 0);
            Module1.doInsightCmd("set showToolpath false", null, 0);
            Module1.doInsightCmd("set showContours false", null, 0);
            Module1.doInsightCmd("set viewSTL true", null, 0);
            Module1.doInsightCmd("view iso", null, 0);
            Module1.doInsightCmd("view redraw resume", null, 0);
        }

        /// <summary>
        /// Restores the flags saved by PushStlOnlyView and the saved view, with redraw suspended
        /// meanwhile.
        /// </summary>
        private void PopStlOnlyView()
        {
            Module1.doInsightCmd("view redraw suspend", null, 0);
            Module1.doInsightCmd(String.Format("set showToolpath {0}", _saveViewToolpath), null, 0);
            Module1.doInsightCmd(String.Format("set showContours {0}", _saveViewContour), null, 0);
            Module1.doInsightCmd(String.Format("set viewSTL {0}", _saveViewStl), null, 0);
            Module1.doInsightCmd("view restore partsummary", null, 0);
            Module1.doInsightCmd("view redraw resume", null, 0);
        }

        /// <summary>
        /// An empty filename does nothing; otherwise the capture is saved as JPEG.
        /// </summary>
        private void SaveScreenImage(string filename)
        {
            Image image;

            if (!filename.Equals(""))
            {
                image = CaptureScreen();
                image.Save(filename, ImageFormat.Jpeg);
            }
        }

        private Image CaptureScreen()
        {
            Image image;

            // Make the Insight background color white
            Module1.doInsightCmd("view background true", null, 0);

            // Make sure everything is drawn.
            Module1.doInsightCmd("view redraw", null, 0);
            this.Update();

            Point sp = new Point(this.ClientRectangle.X, this.ClientRectangle.Y);
            // Captures from the form's window handle, starting at the client area's origin and
            // using the whole form's size.
            image = ScreenImage.GetScreenshot(this.Handle, sp, this.Size);

            // Restore the background color of Insight.
            Module1.doInsightCmd("view background false", null, 0);
            Module1.doInsightCmd("view redraw", null, 0);

            // Return the image to be printed.
            return image;
        }

        /// <summary>
        /// Draws the captured image as large as fits within margins based on the printer's hard
        /// margins. An image smaller than 10 pixels in either direction cancels the job.
        /// </summary>
        private void PrintPageEventHandler(System.Object sender, PrintPageEventArgs e)
        {
            Int32 hardMin;
            Rectangle bounds;
            float printScale;
            Int32 expand;
            Image capturedScreen;
            Exception exLast = null;

            capturedScreen = _capturedScreen;
            if (capturedScreen != null
             && capturedScreen.Width  >= 10
             && capturedScreen.Height >= 10)
            {
                try
                {
                    // Worked example in hundredths of an inch: landscape bounds 1100 by 850 and
                    // hard margins of 25 give 41 and 33, so hardMin is 50 and the print area is
                    // 1000 by 750. A 1280 by 1024 image gets scale min(0.78, 0.732) = 0.732 and is
                    // drawn 937 by 750 at (37, 30).
                    hardMin = Math.Max(50, (Int32)(e.PageSettings.HardMarginX * 1.666));
                    hardMin = Math.Max(hardMin, (Int32)(e.PageSettings.HardMarginY * 1.333));

                    expand = 2 * hardMin;

                    Int32 printWidth = e.PageSettings.Bounds.Width - expand;
                    Int32 printHeight = e.PageSettings.Bounds.Height - expand;

                    float scaleX, scaleY;
                    scaleX = (float)printWidth / (float)capturedScreen.Width;
                    scaleY = (float)printHeight / (float)capturedScreen.Height;
                    printScale = Math.Min(scaleX, scaleY);

                    float origin = hardMin;

                    bounds = new Rectangle((Int32)(origin * 0.75), (Int32)(origin * 0.6f), (Int32)(capturedScreen.Width * printScale), (Int32)(capturedScreen.Height * printScale));

                    e.Graphics.DrawImage(capturedScreen, bounds);
                    e.HasMorePages = false;
                }
                catch (Exception exRun)
                {
                    exLast = exRun;

                    MessageBox.Show(Form1.rmStr.GetString("PrintScreen.ErrorText"), Form1.rmStr.GetString("PrintScreen.ErrorCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error);

                    Debug.WriteLine(String.Format("CATEX: ** Excep in Form1::PrintPageEventHandler(), [{0}]", exLast.ToString()));
                }
            }
            else
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Runs when printing ends: waits half a second, repaints and drops the image so the next
        /// print takes a fresh capture.
        /// </summary>
        private void PrintEndPageEventHandler(System.Object sender, PrintEventArgs e)
        {
            Module1.Sleep(500);
            this.Update();
            _capturedScreen = null;
        }

        /// <summary>
        /// Handler for exceptions that no thread caught, reported through the AppDomain event.
        /// </summary>
        public static void OnUnhandledException(Object sender, UnhandledExceptionEventArgs e)
        {
            HandleUnhandledException(e.ExceptionObject);
        }

        /// <summary>
        /// Handler for exceptions raised on the UI thread, reported through
        /// Application.ThreadException.
        /// </summary>
        public static void OnGuiUnhandledException(Object sender, ThreadExceptionEventArgs e)
        {
            HandleUnhandledException(e.Exception);
        }

        /// <summary>
        /// Builds a report from any thrown object; non-Exception objects get their own format. The
        /// text is localized when resources are loaded and built-in English otherwise. The report
        /// is written to the trace log and shown in a dialog, and then the process ends with exit
        /// code 1.
        /// </summary>
        public static void HandleUnhandledException(Object o)
        {
            Exception e;
            String preamble;
            String title;
            StringBuilder sbFullText = new StringBuilder();

            e = o as Exception;

            if (rmApp != null)
            {
                preamble = rmApp.GetString("Form1.UnhExcPreamble");

                if (e != null)
                {
                    sbFullText.AppendFormat(Form1.rmStr.GetString("Form1.UnhExcPart3A"), e.GetType(), e.Message, e.ToString());
                }
                else
                {
                    sbFullText.AppendFormat(Form1.rmStr.GetString("Form1.UnhExcPart3B"), o.GetType(), o.ToString());
                }

                title = Form1.rmStr.GetString("Form1.UnhExcCaption");
            }
            else
            {
                preamble = "The application has experienced a fatal error and must exit.  Details of the error are listed below.  You can use the Copy Text button below to copy the information to the clipboard.";

                if (e != null)
                {
                    sbFullText.AppendFormat("System.Exception, type={0}.\nMessage = [{1}].\nFullText = [{2}].\n\n", e.GetType(), e.Message, e.ToString());
                }
                else
                {
                    sbFullText.AppendFormat("Generic exception, type={0}.\nFullText = [{1}].", o.GetType(), o.ToString());
                }

                title = "Unexpected Error";
            }

            MSTrace.Dbg3(RaldezaUtil.StrataDatadir, sbFullText.ToString());

            ExceptionDialog.Show(title, preamble, sbFullText.ToString(), Assembly.GetExecutingAssembly());
            
            System.Environment.Exit(1);
        }
    }
}
