/*
 * Gathers toolpath (.cmb) files into one printer pack, listing them in a list view and drawing
 * them on a scaled packing grid. The list rows are kept in the same order as the PackMethod part
 * list, which does the placement, overlap and merge work. Printer geometry, read through Module1
 * commands when the modeler type changes, sets the scale between grid pixels and tray units.
 * Static events from other panels drive clearing, counting and download, and ImportSubjects must
 * run before any handler that uses the imported modeler, units and options objects. When a tower
 * is in use, it is taken out before adds or copies and rebuilt at index 0 afterward.
 */
#define DEBUG

using System;
using System.Text;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.IO;
using System.Drawing;
using System.Drawing.Printing;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Runtime.Serialization.Formatters.Binary;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Diagnostics;
using System.Windows.Forms;
using System.Reflection;
using commonnet;
using ButtonPanel;
using PackMethods;
using PackingGrid;
using PrinterOptions;
using PrinterSelect;
using ModelServerTypes;

namespace PrinterPacking
{
	/// <summary>
	/// Summary description for PrinterPackingControl.
	/// </summary>
	public partial class PrinterPackingControl : System.Windows.Forms.UserControl
	{
        /// <summary>
        /// Shared by all instances of the control; AddModel increments it and negates it to form
        /// the ID of each part chosen through the file dialog.
        /// </summary>
        private static int _numInserted = 0;
		public delegate void PrintScreenEventHandler();
		public delegate void AddToScheduleHandler(string cmbPath);
		public delegate void FileInsertCmbEnabledHandler(bool enabled);
		/// <summary>
		/// resetPackWindow uses this to call itself again on the UI thread when it is reached from
		/// another thread.
		/// </summary>
		private delegate void resetPackWindowDelegate(bool initial);

		public event PrintScreenEventHandler PrintScreenEvent;

		public event AddToScheduleHandler AddToScheduleEvent;

		public event FileInsertCmbEnabledHandler FileInsertCMBEvent;

        /// <summary>
        /// Keys into _mapPrefixes. setPackNameText puts the mapped text in front of the pack name,
        /// and NONE adds nothing.
        /// </summary>
        private enum ePackPrefix
        {
            PACK_PREFIX_NONE = 0,
            PACK_PREFIX_PACK = 1,
            PACK_PREFIX_LOCK = 2,
        };
        
        private PackingGrid.PackingGridControl packingGridControl1;
		private Button bcSavePack;
		private ToolTip toolTip1;
		/// <summary>
		/// Filled in the constructor with one string for each ePackPrefix value.
		/// </summary>
		private Hashtable _mapPrefixes = null;
		private Button bcRemoveModel;
		private Button bcCopyModel;
		private Button bcAddModel;
		private ResourceManager _rmApp = null;
		private ResourceManager _rmStr = null;
		private ModelerInfo _modelerInfo = null;
		private DisplayUnits _displayUnits = null;
		private LayerResolution _layerResolution = null;
		private ModelerStatusData _modelerStatusData = null;
		private RandDOptions _rndOptions = null;
		private PackMethod _pm = null;
		/// <summary>
		/// Tray gutters in X and Y. They are replaced by the packGutter values whenever the modeler
		/// type changes, and by the single XY value from the pack options dialog.
		/// </summary>
		private double _gutterX = 0.25;
		private double _gutterY = 0.25;
		/// <summary>
		/// Envelope height and width in tray units. ModelerTypeChangeHandler replaces these
		/// defaults with the first two tokens of the modeler's buildLimit reply.
		/// </summary>
		private double _envelopeHeight = 10.3;
		private double _envelopeWidth = 10.3;
		/// <summary>
		/// Pixel length of the envelope width on the grid. rescalePackWindow sets it to the
		/// envelope width times _sizingFactor.
		/// </summary>
		private double _envelopePixel = 300.0;
		private double _hw = 1.0;
		private bool _updatePackedList = true;
		/// <summary>
		/// Lets gbcPackPreview_Paint rescale the grid once, on the first paint, when the panel has
		/// its real size.
		/// </summary>
		private bool _firstPaint = true;
		/// <summary>
		/// Set just before the program writes the pack name box, so tbPackName_TextChanged can tell
		/// program changes from typing.
		/// </summary>
		private bool _packNameFromProgram = false;
		/// <summary>
		/// Set once the user types a pack name. While it is set, setPackNameText leaves the box
		/// alone.
		/// </summary>
		private bool _manualPackName = false;
		private bool _dontShowPriorVersionDlg = false;
		private ClippedPanel gbcEnvSize;
		private Label lblEnvSize;
		private Label yEnvSize;
		private Label xEnvSize;
		private Label yEnvLabel;
		private Label xEnvLabel;
		private Label lcCmbComment;
		private TextBox cmbComment;
		private bool _autoPrint = false;
		private bool _autoPackCenter = true;
		/// <summary>
		/// Tower kind for the pack: none, sacrificial or purge. UpdateTowerType and the TowerType
		/// property set it, and IncludeTower tests it before tower work.
		/// </summary>
		private PackMethods.CmbTowerType _towerType = 0;
		/// <summary>
		/// Tower height choice, taken from the button panel by UpdateTowerType and exposed through
		/// the TowerType and TowerHeight properties.
		/// </summary>
		private cmbTowerHeight _towerHeight;
		/// <summary>
		/// Whether a tower is wanted. SetPurgeTowerHeightDefaults and the pack options dialog set
		/// this and _fullHeightSacPart together.
		/// </summary>
		private bool _useSacPart = false;
		private bool _fullHeightSacPart = false;
        /// <summary>
        /// Height of the last tower built by doAddSacrificeCMB. SacPartParams passes it to the
        /// PackMethod.
        /// </summary>
        double _sacPartHeight = 0.0;
		private bool _purgePartRequired = false;
		/// <summary>
		/// While true, SetPurgeTowerHeightDefaults may overwrite the tower choice with the
		/// modeler's default. ClearPack, modeler changes and the options dialog set it.
		/// </summary>
		private bool _forceNewTowerDefaults = true;
		private Button bcShowCmbComment;
		private Button bcRepack;
		private Button bcCenterPack;
		private NumericUpDown ncRotateDegrees;
		private System.Windows.Forms.Button bcRotateModelCW;
		private System.Windows.Forms.Button bcRotateModelCCW;
		private System.Windows.Forms.Button bcRotateModel;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		private ClippedPanel clippedPanel4;
		private System.Windows.Forms.Panel packPanel;
		private System.Windows.Forms.Button bcClearPack;
		private System.Windows.Forms.Button bcCmbInfo;
		private System.Windows.Forms.Button bcPackOptions;
		private System.Windows.Forms.Label lbPartMatl;
		private System.Windows.Forms.Label lbSupportMatl;
		private System.Windows.Forms.Label lbPartVolume;
		private System.Windows.Forms.Label lbSupportVolume;
		private System.Windows.Forms.ListView lvPackList;
		private ColumnHeader colNumber;
		private ColumnHeader colName;
		private System.Windows.Forms.Label lcTimeLabel;
		private ClippedPanel gbcPackPreview;
		/// <summary>
		/// Grid pixels per tray unit, as computed by rescalePackWindow. Every pixel-to-tray
		/// conversion in this class divides or multiplies by it.
		/// </summary>
		private float _sizingFactor;
		private bool _supportOnPurgeTowerEveryLayer = false;
        private bool _zipCMB = true;
        private bool _CMBmergeOrdersByMode = false;
        private string _prgCmbComment = "";
        private string _initialUserComment = "";
        private bool _runtime = false;
        /// <summary>
        /// Paths of temporary copies made by AddModel for files whose names had to change.
        /// bcClearPack_Click and ReleaseResources delete these files.
        /// </summary>
        private ArrayList _tmpCmbList = new ArrayList();
        /// <summary>
        /// Written into the saved settings by SaveSettings.
        /// </summary>
        private ArrayList _tipWipeDates;
        /// <summary>
        /// List index currently highlighted as the drop target during a list drag, or -1 when there
        /// is none.
        /// </summary>
        private int _insertIndex = -1;
        /// <summary>
        /// The selection source tells the list and grid handlers which side started a selection
        /// change, so a change is not bounced back to where it came from.
        /// </summary>
        private static readonly int SELECTION_FROM_NEITHER = 0;
        private static readonly int SELECTION_FROM_GRID = 1;
        private static readonly int SELECTION_FROM_LIST = 2;
        private int _selectionSource = SELECTION_FROM_NEITHER;
        private double _tabHeight = 0.0;
        private double _tabWidth = 0.0;
        private double _tabGutter = 0.0;
        /// <summary>
        /// Running per-layer counts of material flags over the whole pack, kept by
        /// accumulateLayerFlags. The array is null when no totals are held.
        /// </summary>
        private int[] _layerMaterialCounts = null;
        
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label lcTimeEstimate;

        private System.Windows.Forms.TextBox tbPackName;
        private System.Windows.Forms.Label lcPackNameLabel;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.PrintDialog printDialog1;
        private System.Windows.Forms.Button bcEstimateOnly;

		/// <summary>
		/// Builds the designer controls, loads resources, moves or hides controls depending on the
		/// product, resets the packing fields, prepares an empty grid and subscribes to the static
		/// events of the other panels and the grid.
		/// </summary>
		public PrinterPackingControl()
		{
            bool constructed = false;
            try
            {
                int i;
                //
                // Required for Windows Form Designer support
                //
                InitializeComponent();
                
                // Both resource managers must be loaded before any text lookup below, and they
                // stay in use for every message this control shows.
                _rmApp = RaldezaUtil.GetApplicationResources();
                _rmStr = RaldezaUtil.GetStringResources();

				((Panel)gbcPackPreview).Text = _rmApp.GetString("PrinterPacking.gbcPackPreview.Text");
                // On the full product, the editing buttons move up 24 pixels and Clear Pack goes
                // under Pack Options. Other products hide estimate-only and the envelope size
                // panel.
                if( !RaldezaUtil.IsCatalystEX() && !RaldezaUtil.IsDesignjet3D())
                {
                    bcCmbInfo.Visible = true;
                    bcPackOptions.Visible = true;
                    bcCenterPack.Visible = true;
                    bcEstimateOnly.Visible = true;
                    // Each of these controls moves up by 24 pixels. Controls missing from this
                    // array, such as Pack Options, Save and Clear Pack, stay where the designer
                    // put them.
                    Control[] arrCtrl = { bcAddModel, bcCopyModel, bcRemoveModel, bcRepack, ncRotateDegrees, bcRotateModelCW, bcRotateModelCCW, bcRotateModel, bcCenterPack, bcCmbInfo };
                    for (i = 0; i < arrCtrl.Length; i++)
                    {
                        Control btn = arrCtrl[i];
                        Point pt = btn.Location;
                        pt.Y -= 24;
                        btn.Location = pt;
                    }

                    // Move the Clear Pack button below the Pack Options button.
                    Point pt2 = bcPackOptions.Location;
                    // Clear Pack is placed 30 pixels below the Pack Options button, at the same X
                    // position.
                    pt2.Y += 30;
                    bcClearPack.Location = pt2;
                }
                else
                {
                    bcEstimateOnly.Visible = false;
                    gbcEnvSize.Visible = false;
                }
                // Repack is shown in both layouts.
                bcRepack.Visible = true;

				_modelerInfo = null;
				_displayUnits = null;
				_rndOptions = null;
				// The PackMethod instance is created here rather than in the field initializer,
				// and the resetPackWindow call and event hookups below need it to exist.
				_pm = new PackMethod();
				// These assignments repeat the field initializers with the same values, so the
				// state is the same whichever way the control was built.
				_gutterX = 0.25;
				_gutterY = 0.25;
				_autoPrint = false;
				_autoPackCenter = true;
				_towerType = 0;
				_useSacPart = false;
				_fullHeightSacPart = false;
				_sacPartHeight = 0.0;
				_purgePartRequired = false;
				_zipCMB = true;
				_CMBmergeOrdersByMode = false;

				_envelopeHeight = 10.3;
				_envelopeWidth = 10.3;
				_envelopePixel = 300.0;
				_hw = 1.0;
				_updatePackedList = true;
				_firstPaint = true;
				_forceNewTowerDefaults = true;
                _selectionSource = SELECTION_FROM_NEITHER;
                _packNameFromProgram = false;
                _manualPackName = false;
                _dontShowPriorVersionDlg = false;
                _prgCmbComment = "";
                _initialUserComment = "";
                _tmpCmbList = new ArrayList();
                _insertIndex = -1;
                _tabHeight = 0.0;
                _tabWidth = 0.0;
                _tabGutter = 0.0;
                
                // This runs before ImportSubjects, so it takes the initial path, which does not
                // read _modelerInfo, and _runtime is still false, so printer-specific ghosting and
                // auto-rotate are skipped.
                resetPackWindow(true);
                // These handlers are attached to static events and never detached here, so each
                // instance stays reachable through them.
                ButtonPanelControl.PrinterPackingEvent += new ButtonPanelControl.PrinterPackingEventHandler(PackingOp);
                // The other panels reach this control through these handlers to save, add files,
                // count parts and test compatibility; see PackingOp, AddToPack and
                // isPackCompatible.
                ButtonPanelControl.SaveAndUpdatePackEvent += new ButtonPanelControl.SaveAndUpdatePackEventHandler(SaveAndUpdatePack);
                ButtonPanelControl.AddToPackEvent += new ButtonPanelControl.AddToPackEventHandler(AddToPack);
                ButtonPanelControl.PartsInPackEvent += new ButtonPanelControl.PartsInPackEventHandler(getPackCount);
                ButtonPanelControl.PackCompatibleEvent += new ButtonPanelControl.PackCompatibleEventHandler(isPackCompatible);
                ButtonPanelControl.CmbInPackEvent += new ButtonPanelControl.CmbInPackEventHandler(isPartPacked);
                PrinterOptionsEvents.ClearPackEvent += new PrinterOptions.PrinterOptionsEvents.ClearPackEventHandler(ClearPack);
                PrinterOptionsEvents.PartsInPackEvent += new PrinterOptionsEvents.PartsInPackEventHandler(getPackCount);
                PrinterOptionsEvents.PackCompatibleEvent += new PrinterOptions.PrinterOptionsEvents.PackCompatibleEventHandler(isPackCompatible);
                PrinterSelectControl.ClearPackEvent += new PrinterSelect.PrinterSelectControl.ClearPackEventHandler(ClearPack);
                PrinterSelectControl.PartsInPackEvent += new PrinterSelectControl.PartsInPackEventHandler(getPackCount);
                PrinterSelectControl.PackCompatibleEvent += new PrinterSelect.PrinterSelectControl.PackCompatibleEventHandler(isPackCompatible);

                // The grid reports selection changes, drags of the selected parts and requests for
                // the first part's ID through these handlers.
                PackingGrid.PackingGridControl.GridSelectionChangedEvent += new PackingGridControl.GridSelectionChangedEventHandler(selectedPartsChanged);
                PackingGrid.PackingGridControl.SelectedPartsMovedEvent += new PackingGridControl.SelectedPartsMovedEventHandler(selectedPartsMoved);
                PackingGrid.PackingGridControl.PurgeTowerIDEvent += new PackingGridControl.PurgeTowerIDEventHandler(firstPartID);
                
                // PackMethod asks through this event whether an older-version file may be added,
                // and through the callback for the current tower settings.
                _pm.DisallowCmbPriorVersionEvent += new PackMethod.DisallowCmbPriorVersionHandler(ExcludePriorVersionCmb);
                _pm.SetSacPartParamsCB(new SacPartParamDelegate(SacPartParams));

                // Capacity 3, matching the three ePackPrefix values added below.
                _mapPrefixes = new Hashtable(3);
                _mapPrefixes.Add(ePackPrefix.PACK_PREFIX_NONE, "");
                _mapPrefixes.Add(ePackPrefix.PACK_PREFIX_PACK, "Pack_");
                _mapPrefixes.Add(ePackPrefix.PACK_PREFIX_LOCK, "Lock_");

				_supportOnPurgeTowerEveryLayer = false;
                constructed = true;
            }
            finally
            {
                // If construction throws, the control is disposed so the partly built child
                // controls are released.
                if (!constructed)
                    base.Dispose(true);
            }
		}    

        // SET/GET Methods
        public bool DontShowPriorVersion
        {
            // Write-only. It sets the flag that ExcludePriorVersionCmb reads to decide whether to
            // show its dialog.
            set { _dontShowPriorVersionDlg = value; }
        }

        public float SizingFactor
        {
            // The setter also passes the value to the grid. rescalePackWindow writes the field
            // directly and then sets the grid property itself.
            set
            {
                _sizingFactor = value;
                packingGridControl1.SizingFactor = value;
            }
            get { return _sizingFactor; }
        }

        public bool AutoPrint
        {
            get { return _autoPrint; }
            set { _autoPrint = value; }
        }

        public bool ZipCMB
        {
            get { return _zipCMB; }
            set { _zipCMB = value; }
        }
        public bool CMBmergeOrdersByMode
        {
            get { return _CMBmergeOrdersByMode; }
            set { _CMBmergeOrdersByMode = value; }
        }

        public bool allowDrop
        {
            // Forwards straight to the grid control; the list view's drop setting comes from the
            // designer.
            set { packingGridControl1.allowDrop = value; }
        }

        /// <summary>
        /// Returns the name, comment and estimates to the state of an empty pack and disables the
        /// edit buttons. removeModels calls it when the last part is removed.
        /// </summary>
        private void resetPackVariables() {
			saveFileDialog1.FileName = "";
			_manualPackName = false;
			// Set before the box is cleared, so the TextChanged handler does not treat the empty
			// text as a manual name.
			_packNameFromProgram = true;
			tbPackName.Text = "";
            // ValidateChildren raises the Validating handlers; the pack-name handler does nothing
            // while the text is empty.
            ValidateChildren();
			cmbComment.Enabled = false;
            _prgCmbComment = "";
            _initialUserComment = "";
			cmbComment.Text = "";
			// The running estimates are cleared before updateTimeEstimate, so the labels show zero
			// time and volume.
			_pm.ClearCumulativeEstimates();
			updateTimeEstimate();
			ghostPackButtons(true);
		}

		/// <summary>
		/// Removes every list entry through removeModels, which also takes the parts off the grid
		/// and out of _pm. It then drops the layer totals, resets the pack flags and controls for a
		/// new pack, and reloads the tower defaults from the modeler.
		/// </summary>
		public void ClearPack() {
			List<ListViewItem> removeList = new List<ListViewItem>();

            // The items are copied into a separate list first, because removeModels removes them
            // from lvPackList.Items while it runs.
            foreach (ListViewItem lvi in lvPackList.Items)
			{
				removeList.Add(lvi);
			}

			// If a tower is in use, removeModels calls doAddSacrificeCommon, but that builds
			// nothing once the pack is empty.
			removeModels(removeList, false);
			// Cleared after removeModels, so any totals left by the subtractions there are
			// discarded.
			clearLayerFlags();
			// Shift is turned back on here; the unrestricted retry in AddModel and part drags turn
			// it off.
			_pm.Shift = true;
			if (_rndOptions != null) _rndOptions.SetAllowOverlapDownload(this, false);
			bcPackOptions.Enabled = true;
			bcAddModel.Enabled = true;
			raise_FileInsertCMBEvent(true);
            _pm.ConfidentialFlagByPack = false;
            _pm.CmbLockFlag = false;
            _pm.CmbVarWidthFlag = false;
			// The force flag is set first so that SetPurgeTowerHeightDefaults does not return
			// early. With the list now empty, it reads the defaults for the modeler's current
			// materials.
			_forceNewTowerDefaults = true;
			SetPurgeTowerHeightDefaults();
		}

		/// <summary>
		/// Takes the tower out of the pack. The tower is found by its sacrificePart flag, its file
		/// is deleted unless a real part came from the same file, and its list entries are removed
		/// with sacOnly set.
		/// </summary>
		public void ClearSacrifice() {
			int partCount = _pm.PartCount();
			string sacPath = String.Empty;
			bool dontDelete = false;

			// Only the last sacrificial part's path is remembered; the tower is expected to be the
			// only sacrificial part.
			for (int index = 0; index < partCount; index++)
			{
				CmbInfo cmb = _pm._cmbList[index];
				if (cmb.sacrificePart)
				{
					sacPath = cmb.originalPath;
				}
			}

			// An empty path means no part is flagged as sacrificial, and nothing is removed.
			if (sacPath.Length != 0)
			{
				for (int index = 0; index < partCount; index++)
				{
					CmbInfo cmb = _pm._cmbList[index];
					// If a non-sacrificial part was loaded from the same file as the tower, the
					// file is kept on disk and only the list entries are removed.
					if (!cmb.sacrificePart && cmb.originalPath == sacPath)
					{
						dontDelete = true;
					}
				}

				List<ListViewItem> removeList = new List<ListViewItem>();
				foreach (ListViewItem lvi in lvPackList.Items)
				{
					// The count is re-read for each list item, and the file is deleted while the
					// list is being scanned. removeModels runs only after the whole scan.
					partCount = _pm.PartCount();
					// The first column of each list row holds the part's model number as text, as
					// written by addModelToGui.
					int modelNumber = Int32.Parse(lvi.SubItems[0].Text);
					for (int index = 0; index < partCount; index++)
					{
						CmbInfo cmb = _pm._cmbList[index];
						if (cmb.modelNumber == modelNumber && cmb.sacrificePart)
						{
							removeList.Add(lvi);
							if (File.Exists(cmb.originalPath) && (!dontDelete)) {
								File.Delete(cmb.originalPath);
							}
						}
					}
				}
				// sacOnly is true here, so removing the tower neither adjusts layer material
				// counts nor re-adds a tower in removeModels.
				removeModels(removeList, true);
			}
		}

		/// <summary>
		/// Removes the tower only when it is a purge part; a sacrificial tower is left in place.
		/// </summary>
		public void ClearPurgeTower()
		{
			if (_towerType == CmbTowerType.cmbIsPurgePart)
			{
				ClearSacrifice();
			}
		}
        
		/// <summary>
		/// Builds a tower file with Module1.makeSacrificeCMB and adds it to the pack. The return is
		/// AddModel's status, or NO_ERROR when no tower is needed.
		/// </summary>
		public PackErrorCode doAddSacrificeCMB()
		{
			// Receives the path of the generated tower file, which AddModel then loads.
			StringBuilder sacParts = new StringBuilder(2048);

			// Any existing tower is removed first so the pack never holds two towers, and so
			// FindMaxChangeLevel sees only real parts.
			ClearSacrifice();

			// The button panel's tower height setting as text; the values compared here are
			// "none", "full" and "support".
			string towerHeight = ButtonPanelControl._buttons.CL_TowerHeight.ToString();
			int numLayers = FindMaxChangeLevel();
			// No tower is built for an empty pack, for a pack with no material change levels, or
			// when the tower height option is "none"; NO_ERROR is returned in that case.
			if ((numLayers != 0) && (_pm.PartCount() != 0) && (towerHeight != "none"))
			{
				// Tower settings (slice height, shrink, support material) are taken from the first
				// part only; the pack is expected to share these values.
				CmbInfo cmb = _pm._cmbList[0];
				
				String sacMaterial = cmb.supportMaterial.ToString();
				// Only a D-class printer whose first part uses QSR or SR30 support material asks
				// for a shift at every change level.
				bool shiftEveryChangeLevel = Module1.isModelerDClassChar(_modelerInfo.ModelerType)
					&& (sacMaterial.CompareTo("QSR") == 0 || sacMaterial.CompareTo("SR30") == 0);

				// The pack option sets the default height. The button-panel tower height setting,
				// when it is "full" or "support", overrides it.
				cmbTowerHeight towerHeightFlag = (_fullHeightSacPart ? cmbTowerHeight.cmbTowerFull : cmbTowerHeight.cmbTowerLastSwap);
				if (towerHeight == "full")
				{
					towerHeightFlag = cmbTowerHeight.cmbTowerFull;
				}
				else if (towerHeight == "support")
				{
					towerHeightFlag = cmbTowerHeight.cmbTowerLastSwap;
				}
				
				int timeCalcMethod = 0;
				Module1.makeSacrificeCMB(cmb.fullPath,
										 numLayers,
										 timeCalcMethod,
										 cmb.sliceHeight,
										 cmb.zFirstLayer,
										 cmb.zSecondLayer,
										 cmb.zShrink,
										 cmb.firstLayerBeadArea,
										 sacParts,
										 _towerType,
										 towerHeightFlag,
										 shiftEveryChangeLevel,
										 _supportOnPurgeTowerEveryLayer);
				// Tower height counts every layer after the first two at slice height, plus the
				// second-layer Z. For example, 100 layers at 0.01 with zSecondLayer 0.02 gives 98
				// * 0.01 + 0.02 = 1.0.
				_sacPartHeight = (numLayers-2)*cmb.sliceHeight + cmb.zSecondLayer;
				// A non-empty path and part ID 0 are passed, so no file dialog opens and the
				// inserted-part counter is not used.
				PackErrorCode packStatus = AddModel(sacParts.ToString(), 0);
				int pack_count = getPackCount();
				// The tower is added last and then moved to index 0, so the tower is always the
				// first part. PurgeOverlapsAndHaveTab checks index 0 on that basis.
				MoveSelectedItemTo(pack_count-1, 0);
				return packStatus;
			}
			
			return PackErrorCode.NO_ERROR;
		}

		/// <summary>
		/// Adds a tower only when the tower type is purge; otherwise it returns NO_ERROR and leaves
		/// the pack unchanged.
		/// </summary>
		public PackErrorCode AddPurgeTower()
		{
			PackErrorCode packStatus = PackErrorCode.NO_ERROR;
			if (_towerType == CmbTowerType.cmbIsPurgePart)
			{
				packStatus = doAddSacrificeCMB();
			}
			return packStatus;
		}

		/// <summary>
		/// True only when the part at index 0 overlaps, the tower type is purge, and the printer
		/// uses a purge-tower tab.
		/// </summary>
		public bool PurgeOverlapsAndHaveTab()
		{
			bool overlap = false;
			if (_pm.overlapAt(0) && _towerType == CmbTowerType.cmbIsPurgePart)
			{
				if (Module1.modelerUsesPurgeTowerTabChar(_modelerInfo.ModelerType))
			    {
				    overlap = true;
			    }
			}
			return overlap;
		}

		/// <summary>
		/// Same as doAddSacrificeCMB, followed by a redraw so the grid shows the new or removed
		/// tower.
		/// </summary>
		public PackErrorCode doAddSacrificeCommon()
		{
			PackErrorCode packStatus = doAddSacrificeCMB();
			redrawPack();
            return packStatus;
		}

        public void ExportSubjects(ArrayList subjects)
        {

        }

        /// <summary>
        /// Keeps references to the shared subjects this control needs, subscribes to their change
        /// events, passes the whole list to _pm, and switches on the runtime-only branches of
        /// resetPackWindow and rescalePackWindow.
        /// </summary>
        public void ImportSubjects(ArrayList subjects)
        {
            foreach (object val in subjects)
			{
				// Subjects are matched by the exact runtime type name, so an instance of a derived
				// type does not match any branch.
				string subjName = val.GetType().ToString();
				
                if (subjName.Equals("commonnet.ModelerInfo"))
				{
					_modelerInfo = (ModelerInfo)val;
					_modelerInfo.ModelerTypeChangeEvent += new ModelerInfo.ModelerTypeEventHandler(ModelerTypeChangeHandler);
				}
				else if (subjName.Equals("commonnet.DisplayUnits"))
				{
					_displayUnits = (DisplayUnits)val;
					_displayUnits.UnitChangeEvent += new DisplayUnits.DisplayUnitEventHandler(DisplayUnitChangeHandler);
				}
				else if (subjName.Equals("commonnet.LayerResolution"))
				{
					_layerResolution = (LayerResolution)val;
				}
				else if (subjName.Equals("commonnet.RandDOptions"))
				{
					_rndOptions = (RandDOptions)val;
                    // The control and _pm hold the same options object, so a change made through
                    // either is seen by both.
                    _pm.RndOptions = (RandDOptions)val;
				}
				else if (subjName.Equals("commonnet.ModelerStatusData"))
				{
					_modelerStatusData = (ModelerStatusData)val;
				}
			}
			
			_pm.ImportSubjects(subjects);
			_runtime = true;
        }

        /// <summary>
        /// Writes one PrinterPackingSettings object to the stream using the given BinaryFormatter.
        /// </summary>
        public void SaveSettings(BinaryFormatter bf, FileStream fs)
        {
            PrinterPackingSettings settings = new PrinterPackingSettings();
            settings.LastBuild = getBuildNumber();
            settings.DontShow = this._dontShowPriorVersionDlg;
            settings.PrintOnDownload = _autoPrint;
            // Only a sacrificial tower is saved as true; a purge tower or no tower is saved as
            // false.
            settings.UseSacPart = (_towerType == CmbTowerType.cmbIsSacrificialPart ? true : false);
            settings.FullHeightSacPart = _fullHeightSacPart;
            settings.TipWipeDates = _tipWipeDates;
            bf.Serialize(fs, settings);            
        }

		protected void raise_PrintScreenEvent()
		{
			// The delegate is copied before the null test, so a handler removed by another thread
			// between the test and the call cannot cause a null call.
			PrintScreenEventHandler tmp = PrintScreenEvent;
			if( tmp != null ) tmp();
		}

		protected void raise_AddToScheduleEvent(string cmbPath)
		{
			AddToScheduleHandler tmp = AddToScheduleEvent;
			if( tmp != null ) tmp(cmbPath);
		}

		protected void raise_FileInsertCMBEvent(bool enabled)
		{
			FileInsertCmbEnabledHandler tmp = FileInsertCMBEvent;
			if( tmp != null ) tmp(enabled);
		}


		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ReleaseResources();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }

		/// <summary>
		/// Disposes the designer components and deletes any temporary copies that still exist. The
		/// path list itself is not cleared here.
		/// </summary>
		private void ReleaseResources() {
			if (components != null) 
			{
				components.Dispose();
			}

			for (int index = _tmpCmbList.Count - 1; index >= 0; index--) {
				string cmbPath = _tmpCmbList[index] as string;
				if (System.IO.File.Exists(cmbPath))
				{
					System.IO.File.Delete(cmbPath);
				}
			}
		}

        private void clearLayerFlags()
        {
            if (_layerMaterialCounts != null)
            {
                _layerMaterialCounts = null;
            }
        }

        /// <summary>
        /// Adds or subtracts one part's per-layer flags, multiplied by numCopies, into
        /// _layerMaterialCounts. maxLayers is only tested for being positive and does not limit the
        /// loop.
        /// </summary>
        private void accumulateLayerFlags(int[] layerFlags, bool addOrRemove,
                                          int maxLayers, int numCopies)
        {
            // addOrRemove is compared with this, so true means add and false means remove.
            const bool add = true;

            // Flag arrays of odd length are ignored entirely, as are empty arrays and non-positive
            // layer or copy counts.
            if ((layerFlags != null) && ((layerFlags.GetLength(0) % 2) == 0))
            {
                int insertMaterialCountsSize = layerFlags.GetLength(0);
                if ((insertMaterialCountsSize > 0) && (maxLayers > 0) && (numCopies > 0))
                {
                    int thisLayer;    // Which layer of the CMB file we're looking at.
                    int addend;
                    // At this point this is the same array as the field, not a copy.
                    int[] oldMaterialCounts = _layerMaterialCounts;    // What we're accumulating in.
                    int[] incoming_copy;
                    // The running array only grows, to the longest incoming array. For example,
                    // holding 4 entries and receiving 6, entries 0-3 are kept and 4-5 start at 0.
                    if ((oldMaterialCounts == null) || (insertMaterialCountsSize > oldMaterialCounts.GetLength(0)))
                    {
                        // Grow the old counts array, saving them first.

                        incoming_copy = _layerMaterialCounts;
                        // This sets the field to null, but incoming_copy still holds the old array
                        // for the copy loop below.
                        clearLayerFlags();
                        _layerMaterialCounts = new int[insertMaterialCountsSize];
                        if (incoming_copy == null)
                        {
                            // Initialize whole array to 0
                            for (int k = 0; k < insertMaterialCountsSize; k++)
                            {
                                _layerMaterialCounts[k] = 0;
                            }
                        }
                        else
                        {
                            // Copy old values and initialize rest of array to 0
                            int index;
                            for (index = 0; index < insertMaterialCountsSize; index++)
                            {
                                if (index < incoming_copy.GetLength(0))
                                {
                                    _layerMaterialCounts[index] = incoming_copy[index];
                                }
                                else
                                {
                                    _layerMaterialCounts[index] = 0;
                                }
                            }
                        }
                    }
                    // OK, we're ready to accumulate the model's layer material flags.

                    if (addOrRemove == add)
                    {
                        // With numCopies = 3, each layer flag adds 3 when a part is added and
                        // removes 3 when it is removed.
                        addend = numCopies;   // Adding material back in.
                    }
                    else
                    {
                        addend = -numCopies;  // Removing material.
                    }
                    // Loop over the layers.
                    for (thisLayer = 0; thisLayer < insertMaterialCountsSize; thisLayer++)
                    {
                        // Add this value
                        _layerMaterialCounts[thisLayer] += (layerFlags[thisLayer] * addend);
                        // A count below zero or above the number of parts means the totals are out
                        // of sync with the pack, so the whole array is dropped rather than kept
                        // partly wrong.
                        if ((_layerMaterialCounts[thisLayer] < 0) || (_layerMaterialCounts[thisLayer] > getPackCount()))
                        {
                            clearLayerFlags();
                            break;
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Reacts to a change of printer type. It moves to the UI thread if needed, clears the
		/// pack, reloads the envelope, tab and gutter sizes through Module1 commands, sends them to
		/// the grid and _pm, and rescales the window.
		/// </summary>
		private void ModelerTypeChangeHandler(object subj, object owner)
		{
            if (this.InvokeRequired)
            {
                object[] paramArray = new object[2];
                paramArray[0] = subj;
                paramArray[1] = owner;
                // Invoke blocks until the UI thread has run the handler with the same two
                // arguments.
                this.Invoke(new ModelerTypeChangeHandlerDelegate(ModelerTypeChangeHandler), paramArray);
            }
            else
            {
                ClearPack();
                _forceNewTowerDefaults = true;
                SetPurgeTowerHeightDefaults();

                StringBuilder modelerEnvelope = new StringBuilder(100);
                // The reply is a Tcl list; its first two tokens are parsed below as envelope width
                // and height, and a third token, if present, is not used.
                Module1.doInsightCmd("set $::modelerType:buildLimit", modelerEnvelope, modelerEnvelope.Capacity);
                string[] tokenArray = new string[3];

                int next_index;
                int arrayIndex = 0;
                StringBuilder token = new StringBuilder(100);
                if ((next_index = InsightUtil.GetNextTclToken(modelerEnvelope.ToString(), 0, ref token)) >= 0)
                {
                    while (arrayIndex < 3)
                    {
                        tokenArray[arrayIndex++] = token.ToString();
                        if ((next_index = InsightUtil.GetNextTclToken(modelerEnvelope.ToString(), next_index, ref token)) < 0)
                        {
                            break;
                        }
                    }
                }

                // If the reply has fewer than two tokens, the array entries stay null and
                // Double.Parse throws ArgumentNullException.
                _envelopeWidth = Double.Parse(tokenArray[0], CultureInfo.InvariantCulture);
                _envelopeHeight = Double.Parse(tokenArray[1], CultureInfo.InvariantCulture);
                UpdateEnvelopeSize();

                // The tab sizes start at zero and are read only for printers that use a tab, so
                // other printers get no tab strip in the height used by rescalePackWindow.
                _tabHeight = 0.0;
                _tabWidth = 0.0;
                _tabGutter = 0.0;
                if (Module1.modelerUsesPurgeTowerTabChar(_modelerInfo.ModelerType))
                {
                    // The shared buffer is emptied before each reuse, so each reply is parsed on
                    // its own.
                    modelerEnvelope.Remove(0, modelerEnvelope.Length);
                    Module1.doInsightCmd("set $::modelerType:tabHeight", modelerEnvelope, modelerEnvelope.Capacity);
                    _tabHeight = double.Parse(modelerEnvelope.ToString(), CultureInfo.InvariantCulture);
                    modelerEnvelope.Remove(0, modelerEnvelope.Length);

                    Module1.doInsightCmd("set $::modelerType:tabWidth", modelerEnvelope, modelerEnvelope.Capacity);
                    _tabWidth = double.Parse(modelerEnvelope.ToString(), CultureInfo.InvariantCulture);
                    modelerEnvelope.Remove(0, modelerEnvelope.Length);

                    Module1.doInsightCmd("set $::modelerType:tabGutter", modelerEnvelope, modelerEnvelope.Capacity);
                    _tabGutter = double.Parse(modelerEnvelope.ToString(), CultureInfo.InvariantCulture);
                }
                modelerEnvelope.Remove(0, modelerEnvelope.Length);

                Module1.doInsightCmd("set $::modelerType:packGutterX", modelerEnvelope, modelerEnvelope.Capacity);
                _gutterX = double.Parse(modelerEnvelope.ToString(), CultureInfo.InvariantCulture);
                modelerEnvelope.Remove(0, modelerEnvelope.Length);

                Module1.doInsightCmd("set $::modelerType:packGutterY", modelerEnvelope, modelerEnvelope.Capacity);
                _gutterY = double.Parse(modelerEnvelope.ToString(), CultureInfo.InvariantCulture);

                // Only the X gutter is sent to the grid; both gutters go to _pm through
                // printerDimensions below.
                String gridCmd = String.Format("SetGutter {0}", _gutterX.ToString(CultureInfo.InvariantCulture));
                Module1.doSpdqCmd(gridCmd, null, 0);

                gridCmd = String.Format("SetEnvelopeSize {0} {1}", _envelopeWidth.ToString(CultureInfo.InvariantCulture), _envelopeHeight.ToString(CultureInfo.InvariantCulture));
                Module1.doSpdqCmd(gridCmd, null, 0);

                // The pack logic and the grid get the new sizes before resetPackWindow rescales,
                // because rescalePackWindow reads these fields.
                _pm.printerDimensions(_envelopeHeight, _envelopeWidth, _gutterX, _gutterY, _tabHeight, _tabWidth, _tabGutter);
                packingGridControl1.printerDimensions(_envelopeHeight, _envelopeWidth, _tabHeight, _tabWidth, _tabGutter);
                resetPackWindow(false);
                Debug.WriteLine("Printer Packing - modeler type change");
            }
		}

		/// <summary>
		/// Refreshes the volume and envelope labels in the new units. UpdateEnvelopeSize moves
		/// itself to the UI thread if needed; updateTimeEstimate does not.
		/// </summary>
		private void DisplayUnitChangeHandler(object subj, object owner)
		{
			updateTimeEstimate();
			UpdateEnvelopeSize();
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrinterPackingControl));
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.bcSavePack = new System.Windows.Forms.Button();
            this.bcRemoveModel = new System.Windows.Forms.Button();
            this.bcCopyModel = new System.Windows.Forms.Button();
            this.bcAddModel = new System.Windows.Forms.Button();
            this.tbPackName = new System.Windows.Forms.TextBox();
            this.lcTimeEstimate = new System.Windows.Forms.Label();
            this.lcPackNameLabel = new System.Windows.Forms.Label();
            this.bcClearPack = new System.Windows.Forms.Button();
            this.bcPackOptions = new System.Windows.Forms.Button();
            this.bcCmbInfo = new System.Windows.Forms.Button();
            this.bcEstimateOnly = new System.Windows.Forms.Button();
            this.lbSupportVolume = new System.Windows.Forms.Label();
            this.lbPartVolume = new System.Windows.Forms.Label();
            this.lbSupportMatl = new System.Windows.Forms.Label();
            this.lbPartMatl = new System.Windows.Forms.Label();
            this.lcTimeLabel = new System.Windows.Forms.Label();
            this.bcShowCmbComment = new System.Windows.Forms.Button();
            this.cmbComment = new System.Windows.Forms.TextBox();
            this.lcCmbComment = new System.Windows.Forms.Label();
            this.bcRepack = new System.Windows.Forms.Button();
            this.bcCenterPack = new System.Windows.Forms.Button();
            this.bcRotateModel = new System.Windows.Forms.Button();
            this.bcRotateModelCCW = new System.Windows.Forms.Button();
            this.bcRotateModelCW = new System.Windows.Forms.Button();
            this.ncRotateDegrees = new System.Windows.Forms.NumericUpDown();
            this.lvPackList = new System.Windows.Forms.ListView();
            this.colNumber = new System.Windows.Forms.ColumnHeader();
            this.colName = new System.Windows.Forms.ColumnHeader();
            this.gbcPackPreview = new commonnet.ClippedPanel();
            this.gbcEnvSize = new commonnet.ClippedPanel();
            this.lblEnvSize = new System.Windows.Forms.Label();
            this.yEnvSize = new System.Windows.Forms.Label();
            this.xEnvSize = new System.Windows.Forms.Label();
            this.yEnvLabel = new System.Windows.Forms.Label();
            this.xEnvLabel = new System.Windows.Forms.Label();
            this.packPanel = new System.Windows.Forms.Panel();
            this.packingGridControl1 = new PackingGrid.PackingGridControl();
            this.clippedPanel4 = new commonnet.ClippedPanel();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.printDialog1 = new System.Windows.Forms.PrintDialog();
            ((System.ComponentModel.ISupportInitialize)(this.ncRotateDegrees)).BeginInit();
            this.gbcPackPreview.SuspendLayout();
            this.gbcEnvSize.SuspendLayout();
            this.packPanel.SuspendLayout();
            this.clippedPanel4.SuspendLayout();
            this.SuspendLayout();
            // 
            // bcSavePack
            // 
            resources.ApplyResources(this.bcSavePack, "bcSavePack");
            this.bcSavePack.BackColor = System.Drawing.SystemColors.Control;
            this.bcSavePack.Name = "bcSavePack";
            this.toolTip1.SetToolTip(this.bcSavePack, resources.GetString("bcSavePack.ToolTip"));
            this.bcSavePack.UseVisualStyleBackColor = false;
            this.bcSavePack.Click += new System.EventHandler(this.bcSavePack_Click);
            // 
            // bcRemoveModel
            // 
            resources.ApplyResources(this.bcRemoveModel, "bcRemoveModel");
            this.bcRemoveModel.BackColor = System.Drawing.SystemColors.Control;
            this.bcRemoveModel.Name = "bcRemoveModel";
            this.toolTip1.SetToolTip(this.bcRemoveModel, resources.GetString("bcRemoveModel.ToolTip"));
            this.bcRemoveModel.UseVisualStyleBackColor = false;
            this.bcRemoveModel.Click += new System.EventHandler(this.bcRemoveModel_Click);
            // 
            // bcCopyModel
            // 
            resources.ApplyResources(this.bcCopyModel, "bcCopyModel");
            this.bcCopyModel.BackColor = System.Drawing.SystemColors.Control;
            this.bcCopyModel.Name = "bcCopyModel";
            this.toolTip1.SetToolTip(this.bcCopyModel, resources.GetString("bcCopyModel.ToolTip"));
            this.bcCopyModel.UseVisualStyleBackColor = false;
            this.bcCopyModel.Click += new System.EventHandler(this.bcCopyModel_Click);
            // 
            // bcAddModel
            // 
            resources.ApplyResources(this.bcAddModel, "bcAddModel");
            this.bcAddModel.BackColor = System.Drawing.SystemColors.Control;
            this.bcAddModel.Name = "bcAddModel";
            this.toolTip1.SetToolTip(this.bcAddModel, resources.GetString("bcAddModel.ToolTip"));
            this.bcAddModel.UseVisualStyleBackColor = false;
            this.bcAddModel.Click += new System.EventHandler(this.bcAddModel_Click);
            // 
            // tbPackName
            // 
            resources.ApplyResources(this.tbPackName, "tbPackName");
            this.tbPackName.Name = "tbPackName";
            this.toolTip1.SetToolTip(this.tbPackName, resources.GetString("tbPackName.ToolTip"));
            this.tbPackName.TextChanged += new System.EventHandler(this.tbPackName_TextChanged);
            this.tbPackName.Validating += new System.ComponentModel.CancelEventHandler(this.tbPackName_Validating);
            // 
            // lcTimeEstimate
            // 
            this.lcTimeEstimate.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.lcTimeEstimate, "lcTimeEstimate");
            this.lcTimeEstimate.Name = "lcTimeEstimate";
            this.toolTip1.SetToolTip(this.lcTimeEstimate, resources.GetString("lcTimeEstimate.ToolTip"));
            // 
            // lcPackNameLabel
            // 
            this.lcPackNameLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.lcPackNameLabel, "lcPackNameLabel");
            this.lcPackNameLabel.Name = "lcPackNameLabel";
            this.toolTip1.SetToolTip(this.lcPackNameLabel, resources.GetString("lcPackNameLabel.ToolTip"));
            // 
            // bcClearPack
            // 
            resources.ApplyResources(this.bcClearPack, "bcClearPack");
            this.bcClearPack.BackColor = System.Drawing.SystemColors.Control;
            this.bcClearPack.Name = "bcClearPack";
            this.toolTip1.SetToolTip(this.bcClearPack, resources.GetString("bcClearPack.ToolTip"));
            this.bcClearPack.UseVisualStyleBackColor = false;
            this.bcClearPack.Click += new System.EventHandler(this.bcClearPack_Click);
            // 
            // bcPackOptions
            // 
            resources.ApplyResources(this.bcPackOptions, "bcPackOptions");
            this.bcPackOptions.BackColor = System.Drawing.SystemColors.Control;
            this.bcPackOptions.Name = "bcPackOptions";
            this.toolTip1.SetToolTip(this.bcPackOptions, resources.GetString("bcPackOptions.ToolTip"));
            this.bcPackOptions.UseVisualStyleBackColor = false;
            this.bcPackOptions.Click += new System.EventHandler(this.bcPackOptions_Click);
            // 
            // bcCmbInfo
            // 
            resources.ApplyResources(this.bcCmbInfo, "bcCmbInfo");
            this.bcCmbInfo.BackColor = System.Drawing.SystemColors.Control;
            this.bcCmbInfo.Name = "bcCmbInfo";
            this.toolTip1.SetToolTip(this.bcCmbInfo, resources.GetString("bcCmbInfo.ToolTip"));
            this.bcCmbInfo.UseVisualStyleBackColor = false;
            this.bcCmbInfo.Click += new System.EventHandler(this.bcCmbInfo_Click);
            // 
            // lbSupportVolume
            // 
            resources.ApplyResources(this.lbSupportVolume, "lbSupportVolume");
            this.lbSupportVolume.Name = "lbSupportVolume";
            this.toolTip1.SetToolTip(this.lbSupportVolume, resources.GetString("lbSupportVolume.ToolTip"));
            // 
            // lbPartVolume
            // 
            resources.ApplyResources(this.lbPartVolume, "lbPartVolume");
            this.lbPartVolume.Name = "lbPartVolume";
            this.toolTip1.SetToolTip(this.lbPartVolume, resources.GetString("lbPartVolume.ToolTip"));
            // 
            // lbSupportMatl
            // 
            resources.ApplyResources(this.lbSupportMatl, "lbSupportMatl");
            this.lbSupportMatl.Name = "lbSupportMatl";
            this.toolTip1.SetToolTip(this.lbSupportMatl, resources.GetString("lbSupportMatl.ToolTip"));
            // 
            // lbPartMatl
            // 
            resources.ApplyResources(this.lbPartMatl, "lbPartMatl");
            this.lbPartMatl.Name = "lbPartMatl";
            this.toolTip1.SetToolTip(this.lbPartMatl, resources.GetString("lbPartMatl.ToolTip"));
            // 
            // lcTimeLabel
            // 
            resources.ApplyResources(this.lcTimeLabel, "lcTimeLabel");
            this.lcTimeLabel.Name = "lcTimeLabel";
            this.toolTip1.SetToolTip(this.lcTimeLabel, resources.GetString("lcTimeLabel.ToolTip"));
            // 
            // bcShowCmbComment
            // 
            this.bcShowCmbComment.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.bcShowCmbComment, "bcShowCmbComment");
            this.bcShowCmbComment.Name = "bcShowCmbComment";
            this.toolTip1.SetToolTip(this.bcShowCmbComment, resources.GetString("bcShowCmbComment.ToolTip"));
            this.bcShowCmbComment.UseVisualStyleBackColor = false;
            this.bcShowCmbComment.Click += new System.EventHandler(this.bcShowCmbComment_Click);
            // 
            // cmbComment
            // 
            resources.ApplyResources(this.cmbComment, "cmbComment");
            this.cmbComment.Name = "cmbComment";
            this.toolTip1.SetToolTip(this.cmbComment, resources.GetString("cmbComment.ToolTip"));
            // 
            // lcCmbComment
            // 
            resources.ApplyResources(this.lcCmbComment, "lcCmbComment");
            this.lcCmbComment.Name = "lcCmbComment";
            this.toolTip1.SetToolTip(this.lcCmbComment, resources.GetString("lcCmbComment.ToolTip"));
            // 
            // bcRepack
            // 
            resources.ApplyResources(this.bcRepack, "bcRepack");
            this.bcRepack.BackColor = System.Drawing.SystemColors.Control;
            this.bcRepack.Name = "bcRepack";
            this.toolTip1.SetToolTip(this.bcRepack, resources.GetString("bcRepack.ToolTip"));
            this.bcRepack.UseVisualStyleBackColor = false;
            this.bcRepack.Click += new System.EventHandler(this.bcRepack_Click);
            // 
            // bcCenterPack
            // 
            resources.ApplyResources(this.bcCenterPack, "bcCenterPack");
            this.bcCenterPack.BackColor = System.Drawing.SystemColors.Control;
            this.bcCenterPack.Name = "bcCenterPack";
            this.toolTip1.SetToolTip(this.bcCenterPack, resources.GetString("bcCenterPack.ToolTip"));
            this.bcCenterPack.UseVisualStyleBackColor = false;
            this.bcCenterPack.Visible = false;
            this.bcCenterPack.Click += new System.EventHandler(this.bcCenterPack_Click);
            // 
            // bcRotateModel
            // 
            resources.ApplyResources(this.bcRotateModel, "bcRotateModel");
            this.bcRotateModel.BackColor = System.Drawing.SystemColors.Control;
            this.bcRotateModel.Name = "bcRotateModel";
            this.toolTip1.SetToolTip(this.bcRotateModel, resources.GetString("bcRotateModel.ToolTip"));
            this.bcRotateModel.UseVisualStyleBackColor = false;
            this.bcRotateModel.Click += new System.EventHandler(this.bcRotateModel_Click);
            // 
            // bcRotateModelCCW
            // 
            resources.ApplyResources(this.bcRotateModelCCW, "bcRotateModelCCW");
            this.bcRotateModelCCW.BackColor = System.Drawing.SystemColors.Control;
            this.bcRotateModelCCW.Name = "bcRotateModelCCW";
            this.toolTip1.SetToolTip(this.bcRotateModelCCW, resources.GetString("bcRotateModelCCW.ToolTip"));
            this.bcRotateModelCCW.UseVisualStyleBackColor = false;
            this.bcRotateModelCCW.Click += new System.EventHandler(this.bcRotateModel_Click);
            // 
            // bcRotateModelCW
            // 
            resources.ApplyResources(this.bcRotateModelCW, "bcRotateModelCW");
            this.bcRotateModelCW.BackColor = System.Drawing.SystemColors.Control;
            this.bcRotateModelCW.Name = "bcRotateModelCW";
            this.toolTip1.SetToolTip(this.bcRotateModelCW, resources.GetString("bcRotateModelCW.ToolTip"));
            this.bcRotateModelCW.UseVisualStyleBackColor = false;
            this.bcRotateModelCW.Click += new System.EventHandler(this.bcRotateModelCW_Click);
            // 
            // ncRotateDegrees
            // 
            resources.ApplyResources(this.ncRotateDegrees, "ncRotateDegrees");
            this.ncRotateDegrees.Maximum = new decimal(new int[] {
            360,
            0,
            0,
            0});
            this.ncRotateDegrees.Name = "ncRotateDegrees";
            this.toolTip1.SetToolTip(this.ncRotateDegrees, resources.GetString("ncRotateDegrees.ToolTip"));
            this.ncRotateDegrees.Value = new decimal(new int[] {
            90,
            0,
            0,
            0});
            // 
            // lvPackList
            // 
            this.lvPackList.AllowDrop = true;
            resources.ApplyResources(this.lvPackList, "lvPackList");
            this.lvPackList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colNumber,
            this.colName});
            this.lvPackList.FullRowSelect = true;
            this.lvPackList.HideSelection = false;
            this.lvPackList.Name = "lvPackList";
            this.lvPackList.ShowItemToolTips = true;
            this.toolTip1.SetToolTip(this.lvPackList, resources.GetString("lvPackList.ToolTip"));
            this.lvPackList.UseCompatibleStateImageBehavior = false;
            this.lvPackList.View = System.Windows.Forms.View.Details;
            this.lvPackList.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.lvPackList_ItemDrag);
            this.lvPackList.SelectedIndexChanged += new System.EventHandler(this.lvPackList_SelectedIndexChanged);
            this.lvPackList.DragDrop += new System.Windows.Forms.DragEventHandler(this.lvPackList_DragDrop);
            this.lvPackList.DragEnter += new System.Windows.Forms.DragEventHandler(this.lvPackList_DragEnter);
            this.lvPackList.DragOver += new System.Windows.Forms.DragEventHandler(this.lvPackList_DragOver);
            this.lvPackList.DragLeave += new System.EventHandler(this.lvPackList_DragLeave);
            // 
            // colNumber
            // 
            resources.ApplyResources(this.colNumber, "colNumber");
            // 
            // colName
            // 
            resources.ApplyResources(this.colName, "colName");
            // 
            // gbcPackPreview
            // 
            resources.ApplyResources(this.gbcPackPreview, "gbcPackPreview");
            this.gbcPackPreview.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.gbcPackPreview.ClipBottomLeft = false;
            this.gbcPackPreview.ClipBottomRight = false;
            this.gbcPackPreview.ClipTopLeft = false;
            this.gbcPackPreview.ClipTopRight = false;
            this.gbcPackPreview.ColoredBorder = false;
            this.gbcPackPreview.Controls.Add(this.bcEstimateOnly);
            this.gbcPackPreview.Controls.Add(this.bcRepack);
            this.gbcPackPreview.Controls.Add(this.bcCenterPack);
            this.gbcPackPreview.Controls.Add(this.ncRotateDegrees);
            this.gbcPackPreview.Controls.Add(this.bcRotateModelCW);
            this.gbcPackPreview.Controls.Add(this.bcRotateModelCCW);
            this.gbcPackPreview.Controls.Add(this.bcClearPack);
            this.gbcPackPreview.Controls.Add(this.bcPackOptions);
            this.gbcPackPreview.Controls.Add(this.bcCmbInfo);
            this.gbcPackPreview.Controls.Add(this.packPanel);
            this.gbcPackPreview.Controls.Add(this.bcRotateModel);
            this.gbcPackPreview.Controls.Add(this.bcSavePack);
            this.gbcPackPreview.Controls.Add(this.bcRemoveModel);
            this.gbcPackPreview.Controls.Add(this.bcCopyModel);
            this.gbcPackPreview.Controls.Add(this.bcAddModel);
            this.gbcPackPreview.Controls.Add(this.gbcEnvSize);
            this.gbcPackPreview.Name = "gbcPackPreview";
            this.gbcPackPreview.Paint += new System.Windows.Forms.PaintEventHandler(this.gbcPackPreview_Paint);
            this.gbcPackPreview.Resize += new System.EventHandler(this.packPanel_Resize);
            // 
            // gbcEnvSize
            // 
            this.gbcEnvSize.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.gbcEnvSize.ClipBottomLeft = false;
            this.gbcEnvSize.ClipBottomRight = false;
            this.gbcEnvSize.ClipTopLeft = false;
            this.gbcEnvSize.ClipTopRight = false;
            this.gbcEnvSize.ColoredBorder = false;
            this.gbcEnvSize.Controls.Add(this.lblEnvSize);
            this.gbcEnvSize.Controls.Add(this.yEnvSize);
            this.gbcEnvSize.Controls.Add(this.xEnvSize);
            this.gbcEnvSize.Controls.Add(this.yEnvLabel);
            this.gbcEnvSize.Controls.Add(this.xEnvLabel);
            resources.ApplyResources(this.gbcEnvSize, "gbcEnvSize");
            this.gbcEnvSize.Name = "gbcEnvSize";
            // 
            // lblEnvSize
            // 
            resources.ApplyResources(this.lblEnvSize, "lblEnvSize");
            this.lblEnvSize.Name = "lblEnvSize";
            // 
            // yEnvSize
            // 
            resources.ApplyResources(this.yEnvSize, "yEnvSize");
            this.yEnvSize.Name = "yEnvSize";
            // 
            // xEnvSize
            // 
            resources.ApplyResources(this.xEnvSize, "xEnvSize");
            this.xEnvSize.Name = "xEnvSize";
            // 
            // yEnvLabel
            // 
            resources.ApplyResources(this.yEnvLabel, "yEnvLabel");
            this.yEnvLabel.Name = "yEnvLabel";
            // 
            // xEnvLabel
            // 
            resources.ApplyResources(this.xEnvLabel, "xEnvLabel");
            this.xEnvLabel.Name = "xEnvLabel";
            // 
            // packPanel
            // 
            resources.ApplyResources(this.packPanel, "packPanel");
            this.packPanel.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.packPanel.Controls.Add(this.packingGridControl1);
            this.packPanel.Name = "packPanel";
            // 
            // packingGridControl1
            // 
            resources.ApplyResources(this.packingGridControl1, "packingGridControl1");
            this.packingGridControl1.Name = "packingGridControl1";
            this.packingGridControl1.SizingFactor = 0F;
            // 
            // clippedPanel4
            // 
            resources.ApplyResources(this.clippedPanel4, "clippedPanel4");
            this.clippedPanel4.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.clippedPanel4.ClipBottomLeft = false;
            this.clippedPanel4.ClipBottomRight = false;
            this.clippedPanel4.ClipTopLeft = false;
            this.clippedPanel4.ClipTopRight = false;
            this.clippedPanel4.ColoredBorder = false;
            this.clippedPanel4.Controls.Add(this.bcShowCmbComment);
            this.clippedPanel4.Controls.Add(this.cmbComment);
            this.clippedPanel4.Controls.Add(this.lcCmbComment);
            this.clippedPanel4.Controls.Add(this.lvPackList);
            this.clippedPanel4.Controls.Add(this.lcTimeLabel);
            this.clippedPanel4.Controls.Add(this.lcTimeEstimate);
            this.clippedPanel4.Controls.Add(this.tbPackName);
            this.clippedPanel4.Controls.Add(this.lbSupportMatl);
            this.clippedPanel4.Controls.Add(this.lcPackNameLabel);
            this.clippedPanel4.Controls.Add(this.lbPartMatl);
            this.clippedPanel4.Controls.Add(this.lbSupportVolume);
            this.clippedPanel4.Controls.Add(this.lbPartVolume);
            this.clippedPanel4.Name = "clippedPanel4";
            // 
            // printDialog1
            // 
            this.printDialog1.UseEXDialog = true;
            // 
            // bcEstimateOnly
            // 
            resources.ApplyResources(this.bcEstimateOnly, "bcEstimateOnly");
            this.bcEstimateOnly.BackColor = System.Drawing.SystemColors.Control;
            this.bcEstimateOnly.Name = "bcEstimateOnly";
            this.toolTip1.SetToolTip(this.bcEstimateOnly, resources.GetString("bcEstimateOnly.ToolTip"));
            this.bcEstimateOnly.UseVisualStyleBackColor = false;
            this.bcEstimateOnly.Click += new System.EventHandler(this.bcEstimateOnly_Click);
            // 
            // PrinterPackingControl
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.clippedPanel4);
            this.Controls.Add(this.gbcPackPreview);
            resources.ApplyResources(this, "$this");
            this.Name = "PrinterPackingControl";
            this.Load += new System.EventHandler(this.PrinterPackingControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.ncRotateDegrees)).EndInit();
            this.gbcPackPreview.ResumeLayout(false);
            this.gbcPackPreview.PerformLayout();
            this.gbcEnvSize.ResumeLayout(false);
            this.gbcEnvSize.PerformLayout();
            this.packPanel.ResumeLayout(false);
            this.clippedPanel4.ResumeLayout(false);
            this.clippedPanel4.PerformLayout();
            this.ResumeLayout(false);

        }
		#endregion

		#region Packing Operations
		/// <summary>
		/// Resets the grid and buttons for an empty pack. An initial call builds an empty grid; a
		/// later call applies the printer type, then both rescale, clear the comment and disable
		/// the edit buttons.
		/// </summary>
		public void resetPackWindow(bool initial) {
			if (this.InvokeRequired) {
				object[] paramArray = new object[1];
				paramArray[0] = initial;
				Invoke(new resetPackWindowDelegate(resetPackWindow), paramArray);
			} else {
				// This default type is used for the initial call, and it is what ghostRotateModel
				// and the auto-rotate test see in that case.
				String printerType = "kona";
				if (initial == true) {
					packingGridControl1.initializePackWindow();
				} else {
					// Non-initial resets read the printer type from _modelerInfo, which must
					// already be imported.
					printerType = _modelerInfo.ModelerType;
                    if (Module1.isModelerHorizontalClassChar( _modelerInfo.ModelerType))
                    {
                        // Pack options are not available on horizontal-class printers.
                        bcPackOptions.Enabled = false;
                    }
                    else
                    {
                        bcPackOptions.Enabled = true;
                    }
				}
				rescalePackWindow(initial);
				cmbComment.Text = "";
                if (_runtime)
                {
                    ghostRotateModel(printerType);
                }
                // Edit buttons are disabled here even if parts remain; adding a part through
                // addModelToGui enables them again.
                ghostPackButtons(true);
                if (_runtime)
                {
                    // Auto-rotate is allowed only for the T, QM and S printer classes.
                    if (!Module1.isModelerTClassChar(printerType)
                        && !Module1.isModelerQMClassChar(printerType)
                        && !Module1.isModelerSClassChar(printerType))
                    {
                        _pm.AllowAutoRotate = false;
                    }
                    else
                    {
                        _pm.AllowAutoRotate = true;
                    }
                }
            }
		}

		/// <summary>
		/// Works out pixels per tray unit from the panel and envelope sizes and passes it to the
		/// grid. At runtime it also draws the printer-specific overlays and redraws the parts at
		/// the new scale.
		/// </summary>
		public void rescalePackWindow(bool initial) {
			string printerType = "kona";

			// Resizes before the panel has a usable size are ignored; a later resize or the first
			// paint rescales again.
			if (packPanel.Width != 0 && packPanel.Width > 10 && packPanel.Height > 10) {
				// Cell size used in the grid; the values below are chosen by printer class.
				float cell = 1.0f;
                if (!initial && _modelerInfo != null) {
					// A non-initial call made before ImportSubjects has no _modelerInfo, so it
					// keeps the default type.
					printerType = _modelerInfo.ModelerType;
				}

                // The 5 pixels taken off each side here are added back in setGridSize below, so
                // the grid fills the panel without touching its edge.
                double rw = packPanel.Width - 5;
				double w = rw / _envelopeWidth;
				double rh = packPanel.Height - 5;
				// Height includes the tab strip above the envelope, so trays with a purge-tower
				// tab scale the tab and the tray together.
				double h = rh / (_tabHeight + _envelopeHeight);
                // The smaller of the two scales keeps the whole tray visible. For example, a
                // 305x205 panel with a 10x10 envelope and no tab gives w = 30 and h = 20, so 20
                // pixels per unit.
                _sizingFactor = (float)Math.Min(w, h);
                // Pixel length of the envelope width. With a factor of 20 and a width of 10.3 this
                // is 206.
                float gw = (float)(_envelopeWidth * _sizingFactor);
                // Grid width and height are deliberately swapped relative to the envelope axes:
                // the grid's width is the tray's height (plus tab) and its height is the envelope
                // width. Other pixel-to-world conversions in this class depend on this
                // orientation.
                float gridWidth = (float)((_tabHeight + _envelopeHeight) * _sizingFactor);
                float gridHeight = gw;
				
                // This pixel length of the envelope width becomes _envelopePixel and is given to
                // the grid as its envelope pixel size.
                double epixel = gw;
				_envelopePixel = epixel;
                packingGridControl1.setEnvelopePixel(epixel);
				
                // _hw times _envelopePixel gives the pixel extent of envelope height plus tab.
                // updateCmbBBoxes and drawModel flip Y against this value, so it must be refreshed
                // whenever the envelope or tab size changes.
                _hw = (_tabHeight + _envelopeHeight) / _envelopeWidth;
				
                // The grid must have the new sizing factor before setGridSize and setCell, which
                // are given pixel values worked out with it.
                packingGridControl1.SizingFactor = _sizingFactor;
				packingGridControl1.setGridSize(gridWidth + 5, gridHeight + 5);
				
                if (_runtime)
                {
                    if (Module1.isModelerDClassChar(printerType))
                    {
                        cell = 2.0f;
                    }
                    else if (Module1.isModelerHClassChar(printerType))
                    {
                        cell = 2.1f;
                    }
                    else if (Module1.isModelerPNotHClassChar(printerType))
                    {
                        cell = 2.075f;
                    }
                    else
                    {
                        cell = 1.0f;
                    }
                    
                    // The last two arguments center the whole-cell grid inside the envelope. With
                    // a width of 10.3 and a cell of 2.0, 10.3 / 2.0 + 0.5 truncates to 5 cells, or
                    // 10.0; half the leftover 0.3 gives an offset of 0.15 on each side.
                    packingGridControl1.setCell(cell, (float)(_hw * _envelopePixel), (float)((_envelopeWidth - Math.Truncate(_envelopeWidth / cell + 0.5) * cell) * 0.5), (float)((_envelopeHeight - Math.Truncate(_envelopeHeight / cell + 0.5) * cell) * 0.5));
                    // For printer types that have no sensor point set, this clears the grid's
                    // touch points instead.
                    drawSensorLocation(printerType);
                    if (printerType.Equals("lffs") || printerType.Equals("f900"))
					{
						drawSmallSheetLimit(printerType);
					}

					if (Module1.modelerUsesPurgeTowerTabChar(printerType))
					{
						packingGridControl1.drawTabbedTrayMask();
					}
					
					// Parts are redrawn only after the new scale is in place; otherwise they would
					// be positioned with the old sizing factor.
					if (getPackCount() > 0) { redrawPack(); selectGridNode(); }
				}
			}
		}

		/// <summary>
		/// The pack count is _pm's part count, which a tower also adds to.
		/// </summary>
		public int getPackCount()
		{
			return _pm.PartCount();
		}

		public string getPackName()
		{
			return _pm.PackName;
		}

		/// <summary>
		/// The index is not checked here; an index outside _pm._cmbList makes the list throw
		/// ArgumentOutOfRangeException.
		/// </summary>
		public double getCumulativeBuildTime(int index)
		{
			return _pm._cmbList[index].timeEstimate;
		}

		public string getCmbFile(int index)
		{
			return _pm._cmbList[index].fullPath;
		}

        /// <summary>
        /// Only the first part's slicer type is looked at, and an empty or null list counts as not
        /// adaptive.
        /// </summary>
        private bool isModelAdaptive()
        {
            bool isAdaptive = false;
            List<PackMethods.CmbInfo> cmbList = _pm._cmbList;
            if ((cmbList != null) && (cmbList.Count > 0))
            {
                isAdaptive = (_pm._cmbList[0].slicerType == SlicerType.CMB_IS_ADAPTIVE);
            }
            return isAdaptive;
        }


        /// <summary>
        /// Sets the modeler type, materials and slice height globals from a part, asks for the
        /// setup to be confirmed without checks, then reloads the purge-tower support flag.
        /// </summary>
        private void confirmMaterialConfig(string cmbModelerType, 
                                                    string cmbModelMatl, 
                                                    string cmbSupportMatl,
                                                    double cmbSliceHt)
        {
            StringBuilder sbResults;
            StringBuilder sbCmd = new StringBuilder(40);
            sbResults = new StringBuilder(200);
            Module1.doInsightCmd("setGlobal modelerType " + cmbModelerType, sbResults,    sbResults.Capacity);
            Module1.doInsightCmd("setGlobal modelMaterial " + cmbModelMatl, sbResults,    sbResults.Capacity);
            Module1.doInsightCmd("setGlobal supportMaterial " + cmbSupportMatl, sbResults,        sbResults.Capacity);
            // The slice height is written with the invariant culture and at least four decimals,
            // so 0.01 becomes "0.0100" and 0.005 becomes "0.0050".
            sbCmd.AppendFormat("setGlobal sliceHeight " + String.Format(CultureInfo.InvariantCulture, "{0:0.0000#}", cmbSliceHt), new object[0]); 
            Module1.doInsightCmd(sbCmd.ToString(), sbResults, sbResults.Capacity);
            Module1.doInsightCmd("confirmModelerSetup dontCheck", sbResults, sbResults.Capacity);
			
            // The flag read here is passed to makeSacrificeCMB in doAddSacrificeCMB, so it must be
            // reloaded after each material change.
            setSupportOnEveryLayerOfPurgeTower();
        }

        /// <summary>
        /// Only the exact reply "true" turns the flag on; any other reply, including an empty one,
        /// turns it off.
        /// </summary>
        private void setSupportOnEveryLayerOfPurgeTower()
        {
            StringBuilder sbResults = new StringBuilder(80);

            Module1.getInsightString("supportOnEveryLayerOfPurgeTower", sbResults, sbResults.Capacity);
            _supportOnPurgeTowerEveryLayer = (sbResults.ToString().Equals("true")) ? true : false;
        }

        /// <summary>
        /// Centered packing is used only when the modeler reports "true" for autoCenterToolpath and
        /// the user's auto-center option is on.
        /// </summary>
        private void autoPackCenter()
        {
			const bool autoPack = true;

            StringBuilder sbResults = new StringBuilder(24);

            Module1.doInsightCmd("set ::autoCenterToolpath", sbResults, sbResults.Capacity);

			if (sbResults.ToString().Equals("true") && (_autoPackCenter == autoPack))
			{
				_pm.packAtCenter(true);
			}
			else
			{
    			_pm.packAtCenter(false);
			}
        }

        /// <summary>
        /// Tells the other panels whether the current layer resolution matches the pack's slice
        /// height. For example, 0.254 mm becomes 0.01 after the division by 25.4 and matches a pack
        /// slice height of 0.01.
        /// </summary>
        private bool isPackCompatible()
        {
            double sliceHt;
            const bool compat = true;

            // The layer resolution string is the engine's text, parsed with the invariant culture. In mm it is
            // converted to inches before comparing with a tolerance of 0.0001.
            sliceHt = double.Parse(_layerResolution.layerResolution, CultureInfo.InvariantCulture);
            if (_displayUnits.Units.Equals("mm")) 
            {
            	sliceHt /= 25.4;
            }

            if (Math.Abs(_pm.PackSliceHeight - sliceHt) > 0.0001)
            {
                return !compat;
            }
            return compat;
        }

		/// <summary>
		/// Rebuilds each part's XY box from its current grid position, keeping its width, height
		/// and Z range. For example, at factor 20 with a flipped height of 200, a part 2 wide and 1
		/// deep centered at grid (100, 60) gets a lower-left corner of (4, 6.5).
		/// </summary>
		private void updateCmbBBoxes() {
			int index = -1;

            // List position is used as the pack index, so this assumes the list view and
            // _pm._cmbList are in the same order. MoveSelectedItemTo keeps them in step.
            foreach (ListViewItem lvi in lvPackList.Items)
			{
				double[,] newbox;
				double[,] oldbox;
				PointF cmbLocn=new PointF();
				int modelNumber;

				index++;
				oldbox = _pm.BBoxAt(index);
				newbox = new double[2,3];
				modelNumber = Int32.Parse(lvi.SubItems[0].Text);
				cmbLocn = packingGridControl1.findCurrentLocation(modelNumber);
				double w = oldbox[1,0] - oldbox[0,0];
				double h = oldbox[1,1] - oldbox[0,1];
				// The grid reports the part's center, so half the unchanged footprint is
				// subtracted to get the lower-left corner. Z limits are carried over untouched.
				newbox[0,0] = cmbLocn.X/_sizingFactor-w*0.5;
				// Grid Y grows downward while tray Y grows upward, so the location is flipped
				// against the tray's pixel height before dividing by the sizing factor.
				cmbLocn.Y = (float)((float)(_envelopePixel*_hw) - cmbLocn.Y);
				newbox[0,1] = cmbLocn.Y/_sizingFactor-h*0.5; 
				newbox[1,0] = newbox[0,0]+w;
				newbox[1,1] = newbox[0,1]+h; 
				newbox[0,2] = oldbox[0,2];
				newbox[1,2] = oldbox[1,2];
				_pm.SetBBoxAt(index, newbox);
			}
		}

		/// <summary>
		/// Adds one file to the pack. It asks for a path when cmbname is empty, copies files whose
		/// names must change, passes the file to _pm, adds the list row, and offers an unrestricted
		/// retry when the file does not fit in the free area.
		/// </summary>
		private PackErrorCode AddModel(string cmbname, int partID)
		{
			PackErrorCode retVal = PackErrorCode.NO_ERROR;
			int modelID = partID;

			// Old status messages are cleared so that only this add's outcome is shown.
			commonnet.RaldezaStatusBar.ClearAll();
			if (String.Compare(cmbname, "") == 0)
			{
				openFileDialog1.Title = _rmStr.GetString("PrinterPacking.AddModelTitle");
				openFileDialog1.Filter = String.Format("{0} (*.cmb.gz; *.cmb)|*.cmb.gz;*.cmb", _rmStr.GetString("ToolpathFiles"));
				openFileDialog1.DefaultExt = "cmb.gz";
				openFileDialog1.RestoreDirectory = true;
				openFileDialog1.CheckFileExists = true;
				openFileDialog1.CheckPathExists = true;
				if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					cmbname = openFileDialog1.FileName.ToString();
					// Parts added through the file dialog get negative, ever-decreasing IDs (-1,
					// -2, ...). The counter is static, so IDs stay distinct across every instance
					// of this control.
					_numInserted++;
					modelID = -_numInserted;
				}
				else
				{
					// Cancelling the dialog leaves the pack as it was and reports the cancel as
					// the status.
					return PackErrorCode.PRINT_CANCELED;
				}
			}

			// ValidateCmbName may show a truncation warning, and it toggles _packNameFromProgram
			// while it runs.
			string validName = ValidateCmbName(cmbname);
			string originalPath = cmbname;
			string cmbfilename;
			// The .gz check ignores case and strips two extensions, so "Gear.CMB.gz" gives "Gear";
			// without .gz only one extension is stripped.
			if (cmbname.EndsWith(".gz", true, CultureInfo.InvariantCulture))
			{
				cmbfilename = Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(cmbname));
			}
			else
			{
				cmbfilename = Path.GetFileNameWithoutExtension(cmbname);
			}
			// A lower-cased ".gz" is widened to ".cmb.gz" so a temporary copy keeps both
			// extensions.
			string extension = Path.GetExtension(cmbname).ToLower();
			if (extension.Equals(".gz"))
			{
				extension = ".cmb.gz";
			}
			cmbfilename = cmbfilename.Trim(); // Trim any leading or trailing spaces.

			// When the name has to be changed to be valid, the file is copied under the valid name
			// into the temp directory, and that copy is packed instead. The copy is recorded in
			// _tmpCmbList so Clear Pack and Dispose can delete it.
			if (!validName.Equals(cmbfilename))
			{
				StringBuilder tempPath = new StringBuilder(200);
				// The doubled braces produce literal Tcl braces around the name, so spaces in the
				// file name survive as a single argument.
				Module1.doSpdqCmd(String.Format("tempFilename [file join [set ::tempFileDir] {{{0}{1}}}]", validName, extension), tempPath, tempPath.Capacity);
				File.Copy(cmbname, tempPath.ToString());
				cmbname = tempPath.ToString();
				_tmpCmbList.Add(cmbname);
			}

			// _pm reads the possibly copied file, while the original path is kept with the part,
			// for example for the shared-file test in ClearSacrifice.
			PackCompatInfo packInfo = _pm.AddModelToPack(cmbname, originalPath, modelID);

			if (packInfo.PackStatus == PackErrorCode.NO_ERROR)
			{
				// The new part is expected at the end of _pm's list, which is why its index is the
				// count minus one.
				int newIndex = getPackCount()-1;
				addModelToGui(newIndex, cmbfilename, false);
				StringBuilder sb = new StringBuilder();
				if (packInfo.PriorVersionCMB)
				{
					sb.Append(_rmStr.GetString("PrinterPacking.PriorVersionWarning"));
					RaldezaStatusBar.SetStatusText(sb.ToString(), StatusMsgType.Warning);
				}
				else
				{
					sb.AppendFormat(_rmStr.GetString("PrinterPacking.AddedCMB"), originalPath);
					RaldezaStatusBar.SetStatusText(sb.ToString(), StatusMsgType.Normal);
				}
			}

			if (packInfo.PackStatus == PackErrorCode.OVERLAPS_PACKING_AREA) 
			{
				if (OverlapPackQuery(OverlapAction.AddCmb, 0, 1, false))
				{
					_pm.UnrestrictedPack = true;
					_pm.Shift = false;
					// The retry uses the possibly renamed temp path, so the validation step finds
					// a valid name and does not copy the file again. Its return value is not used;
					// the function goes on to return retVal.
					AddModel(cmbname, partID);
				}
				else
				{
					reportPackErrors(packInfo);
					return PackErrorCode.OVERLAPS_PACKING_AREA;
				}
			}
			else if (packInfo.PackStatus != PackErrorCode.NO_ERROR)
			{
				reportPackErrors(packInfo);
				retVal = packInfo.PackStatus;
				return retVal;
			}
			// Reached only after a success or an accepted retry; every failure path returns
			// earlier without reloading the tower defaults.
			SetPurgeTowerHeightDefaults();
			return retVal;
		}
        	
		/// <summary>
		/// Appends a list row holding the model number and the trimmed base name. The first part
		/// also sets the pack name, comment and material definition, and a later part adds the
		/// Pack_ prefix. With copy set, the refresh and selection at the end are skipped.
		/// </summary>
		private bool addModelToGui(int partIndex, string originalCmbName, bool copy)
		{
			// ".gz" and ".cmb" are removed in that order, ignoring case, so "Bracket.CMB.gz"
			// becomes "Bracket".
			string cmbfilename = Path.GetFileName(originalCmbName);
			if (cmbfilename.EndsWith(".gz", true, CultureInfo.InvariantCulture))
			{
				cmbfilename = Path.GetFileNameWithoutExtension(cmbfilename);
			}
			if (cmbfilename.EndsWith(".cmb", true, CultureInfo.InvariantCulture))
			{
				cmbfilename = Path.GetFileNameWithoutExtension(cmbfilename);
			}
			cmbfilename = cmbfilename.Trim(); // Trim any leading or trailing spaces.
			
			ListViewItem list;

			// This number is the key the list, grid and pack use to find the part later.
			int modelNumber = _pm.ModelNumberAt(partIndex);
			
			list = new ListViewItem(modelNumber.ToString());
			
			list.SubItems.Add(cmbfilename);
			lvPackList.Items.Add(list);

				// The first part sets the pack name, the comments and the material definition
				// file. Every later part only adds the Pack_ prefix and resets the program
				// comment.
				if (getPackCount() <= 1)
				{
					
                // The first part's comment comes from _pm and is split into program and user parts
                // by parseCmbComment below.
                String packComment = _pm.CmbComment;
					if (_pm._cmbList[0].cmbLock)
					{
                    setPackNameText(_pm.FullPathAt(partIndex), ePackPrefix.PACK_PREFIX_LOCK);
				}
				else 
				{
                    setPackNameText(_pm.FullPathAt(partIndex), ePackPrefix.PACK_PREFIX_NONE);
				}

					parseCmbComment(packComment);
					String commonCmbComment = cmbUtil.CmbCheckCommentSize(packComment);
					// Text before the "!!!!!" separator is the program's part of the comment; only
					// the text after it is shown to the user.
					String cmbFiller = "!!!!!";
					if (commonCmbComment.IndexOf(cmbFiller) >= 0)
					{
						cmbComment.Text = commonCmbComment.Substring(commonCmbComment.IndexOf(cmbFiller) + cmbFiller.Length);
					}
					else
					{
						cmbComment.Text = commonCmbComment.ToString();
					}

                    object[] paramArray = new object[6];
                    paramArray[0] = _modelerInfo.ModelerType;
                    paramArray[1] = _pm._cmbList[0].partMaterial;
                    paramArray[2] = _pm._cmbList[0].partTip;
                    paramArray[3] = _pm._cmbList[0].supportMaterial;
                    paramArray[4] = _pm._cmbList[0].supportTip;
                    paramArray[5] = _pm._cmbList[0].sliceHeight;
                    // The first part's machine, materials, tips and slice height are passed
                    // positionally to fdmccReadDEFFile; the array order must match that command's
                    // arguments.
                    String cmd = String.Format("fdmccReadDEFFile {0} {1} {2} {3} {4} {5}", paramArray);
                    Module1.doInsightCmd(cmd, null, 0);
				}
				else
				{
					// The current box text gets the Pack_ prefix. setPackNameText returns early
					// when the user has typed a name, so a typed name stays as it is.
					setPackNameText(tbPackName.Text.ToString(), ePackPrefix.PACK_PREFIX_PACK);
					// Each application ID gets its own program comment text, or none, for a pack
					// that merges several files.
					if (RaldezaUtil.GetApplicationID() == ApplicationID.Designjet3DBrowser)
					{
						_prgCmbComment = _rmApp.GetString("PrinterPacking.FileWrittenByDesignjet");
					}
					else if (RaldezaUtil.GetApplicationID() != ApplicationID.Melmedex)
					{
						_prgCmbComment = _rmApp.GetString("PrinterPacking.FileWrittenBy");
					}
					else
					{
						_prgCmbComment = "";
					}
				}

				// Copies skip the GUI refresh and selection here; CopyPackModel does them once
				// after all copies are made.
				if (!copy)
				{
					updateTimeEstimate();

					if (_pm._cmbList[0].cmbLock)
					{
						// The lock flag can only be set here, never cleared; it is cleared only by
						// ClearPack, the options dialog, or the controller-version prompts.
						_pm.CmbLockFlag |= true;
						ghostPackButtons(true);
					}
					else
					{
						ghostPackButtons(false);
					}
				
					
					lvPackList.SelectedItems.Clear();
					if (ButtonPanelControl._buttons.Context == CommandContext.Pack)
					{
						lvPackList.Focus(); //set the focus to Prepare Page
					}
					list.Selected = true;
					
					_pm.resetListPck();
				}
			return true;
		}

        /// <summary>
        /// Supplies the build number that SaveSettings stores as LastBuild.
        /// </summary>
        private int getBuildNumber()
        {
            // The build number is the revision field of the entry assembly's version.
            return Assembly.GetEntryAssembly().GetName().Version.Revision;
        }

		/// <summary>
		/// Entry point for the button panel's add event. It adds one file plus copies - 1 copies,
		/// then rebuilds the tower, and returns true if either the part or the tower went in.
		/// </summary>
		public bool AddToPack(string cmbPath, int copies, int partID)
		{
			bool retVal = false;
			PackCompatInfo packCompat = null;
			// The first attempt must fit into free space; an unrestricted retry is made only if
			// the user allows overlap.
			_pm.UnrestrictedPack = false;

			// The tower is taken out before adding so the new part is placed among real parts; it
			// is rebuilt after all copies are in.
			if (IncludeTower() && _pm.PartCount() > 0)
			{
				ClearSacrifice();
			}

			PackErrorCode packStatus = AddModel(cmbPath, partID);
			// A second add without packing limits is tried only when the first failed on the
			// packing area and the user agrees to allow overlap.
			if (packStatus != PackErrorCode.PACKING_INTERSECT
				&& packStatus == PackErrorCode.OVERLAPS_PACKING_AREA
				&& OverlapPackQuery(OverlapAction.AddCmb, 0, copies, true))
			{
				_pm.UnrestrictedPack = true;
				_pm.Shift = false;
				packStatus = AddModel(cmbPath, partID);
			}

			packCompat = new PackCompatInfo();
			if (copies > 1 && packStatus == PackErrorCode.NO_ERROR)
			{
				// The part just added is the last one in the list, because the tower was taken out
				// beforehand.
				CmbInfo cmbinfo = _pm._cmbList[getPackCount() - 1];
				// CreateCopies is asked for copies - 1 because the first add already placed one;
				// the +1 counts that original in the reported total.
				int copiesAdded = CreateCopies(cmbinfo, copies - 1, true, ref packCompat) + 1;
				if (copiesAdded > 1)
				{
					reportCopyNumber(copiesAdded, copies, packCompat);
				}
			}

			PackErrorCode towerStatus = PackErrorCode.NO_ERROR;
			if (IncludeTower())
			{
				towerStatus = doAddSacrificeCommon();
			}

			// Success if either the part or the tower went in, so the grid is redrawn even when
			// only the tower changed.
			if (packStatus == PackErrorCode.NO_ERROR || towerStatus == PackErrorCode.NO_ERROR)
			{
				retVal = true;
				if (packStatus == PackErrorCode.NO_ERROR)
				{
					// The add button stays enabled unless the printer is horizontal-class, the
					// first part is adaptive, or the pack is locked; the FileInsertCMB event
					// passes the same state to its listeners.
					if (!Module1.isModelerHorizontalClassChar(_modelerInfo.ModelerType)
						&& !isModelAdaptive()
						&& !_pm.CmbLockFlag)
					{
						bcAddModel.Enabled = true;
						raise_FileInsertCMBEvent(true);
					}
					else
					{
						bcAddModel.Enabled = false;
						raise_FileInsertCMBEvent(false);
					}
				}
				OverlapAllWithWaitCursor();
				redrawPack();
				selectGridNode();
			}
			// Packing is left unrestricted after every add, so later operations are not limited to
			// free space unless they set it back.
			_pm.UnrestrictedPack = true;
			return retVal;
		}

        /// <summary>
        /// Handles button panel operations. Download and DownloadLater check the pack and printer
        /// state, merge the parts if needed, then send the job or add it to the schedule; Clear
        /// empties the pack.
        /// </summary>
        private bool PackingOp(ButtonPanel.PackOperation operation)
		{
			switch (operation)
			{
				case PackOperation.Download:
				case PackOperation.DownloadLater:
					PackCompatInfo packInfo;
					commonnet.RandDOptions randDOptions;
					PackMethods.CmbInfo cmbinfo;
					double entryH;
					PointF currentLocation=new PointF();
					// The first part's location is read before the empty-pack check. It is used
					// below to decide whether a merged file has to be rewritten.
					int firstModelNumber = _pm.ModelNumberAt(0);
					currentLocation = packingGridControl1.findCurrentLocation(firstModelNumber);

					// An empty pack, a scanning, disconnected or badly configured printer are
					// reported on the status bar only and return true. Stop dialogs, failed
					// controller checks and a failed envelope check return false.
					if (_pm.PartCount() < 1)
					{
						RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterPacking.NoModels"), StatusMsgType.Warning);
						return true;
					}

					if (_modelerInfo.ModelerState == ModelerState.Scanning) {
						RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterPacking.CannotDownloadWhileUpgrading"), StatusMsgType.Warning);
						return true;
					}

					if (_modelerInfo.ModelerState == ModelerState.Disconnected) 
					{
						RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterDisconnected"), StatusMsgType.Warning);
						return true;
					}

					if (_modelerInfo.ModelerState == ModelerState.InvalidConfig)
					{
						RaldezaStatusBar.SetStatusText(_rmApp.GetString("InvalidConfiguration"), StatusMsgType.Warning);
						return true;
					}
					
					// A pack flagged as locked must start with a locked part; otherwise a locked
					// file has to be saved first.
					if (_pm.PartCount() >= 1 && _pm.CmbLockFlag && !_pm._cmbList[0].cmbLock)
					{
						RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterPacking.LockedCmbNotSavedStatus"), StatusMsgType.Warning);
						MessageBox.Show(_rmApp.GetString("PrinterPacking.LockedCmbNotSavedText"), 
							_rmApp.GetString("PrinterPacking.LockedCmbNotSavedTitle"),
							MessageBoxButtons.OK, MessageBoxIcon.Stop);
						return false;
					}
					
					// A result of zero or more from partsOverlap means some parts overlap;
					// downloading is then refused unless the options allow overlap.
					if (OverlapAllWithWaitCursor() >= 0)
					{
						randDOptions = _rndOptions;
						if ((randDOptions != null) && (!randDOptions.AllowOverlapDownload))
						{
							redrawPack();
							RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterPacking.OverlappingCMBsStatus"), StatusMsgType.Warning);
							MessageBox.Show(_rmApp.GetString("PrinterPacking.OverlappingCMBsText"), 
                                _rmApp.GetString("PrinterPacking.OverlappingCMBsTitle"),
								MessageBoxButtons.OK, MessageBoxIcon.Stop);
							return false;
						}
					}

					// The pack's materials are checked against the printer; the message shows what
					// the system has and what the file asks for.
					packInfo = _pm.isPackMaterialOK();
					if (packInfo.PackStatus != PackErrorCode.NO_ERROR) 
					{
						RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterPacking.ModelMatlNotAvailable"), StatusMsgType.Warning);
						StringWriter swDownload = new StringWriter();
						String boxTitle = _rmApp.GetString("PrinterPacking.CannotDownload");
						swDownload.WriteLine(_rmStr.GetString("PrinterPacking.ModelMatlNotAvailable"));
						swDownload.WriteLine();
						swDownload.WriteLine(_rmStr.GetString("PrinterPacking.ModelMatlSystem"), packInfo.ModelerPrereq);
						swDownload.WriteLine(_rmStr.GetString("PrinterPacking.ModelMatlCMB"), packInfo.CMBActual);
						MessageBox.Show(swDownload.ToString(), boxTitle, MessageBoxButtons.OK, MessageBoxIcon.Stop);
						return false;
					}
					
					if (_pm.HasCmbFileTaggedAsVariableWidth()
						&& (_modelerInfo.SupportsVariableWidth() == false))
					{
						RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterPacking.ModelVarWidthNotAvailable"), StatusMsgType.Warning);
						StringWriter swDownload = new StringWriter();
						String boxTitle = _rmApp.GetString("PrinterPacking.CannotDownload");
						swDownload.WriteLine(_rmStr.GetString("PrinterPacking.ModelVarWidthNotAvailable"));
						MessageBox.Show(swDownload.ToString(), boxTitle, MessageBoxButtons.OK, MessageBoxIcon.Stop);
						return false;
					}


					// The first part's grid position is converted to tray units and flipped in Y.
					// For example, with a sizing factor of 20 and entryH = 10, grid (100, 60)
					// becomes (5, 7).
					currentLocation.X = currentLocation.X/_sizingFactor;
					currentLocation.Y = currentLocation.Y/_sizingFactor;
						
					entryH=_tabHeight+_envelopeHeight;
					currentLocation.Y = (float)(entryH - currentLocation.Y);
					// The first part's tray position lets _pm tell whether a merged file has to be
					// written again.
					bool mergeNeeded = _pm.isMergeNeeded(currentLocation);
					// A changed user comment forces a merge even when the layout itself did not
					// move.
					if (userCommentChanged() == true)
					{
						mergeNeeded = true;
					}

					// Block message bundling
					if (!ButtonPanelControl._buttons.BlockGui(true))
						return true;
					try
					{

						if (_pm.CmbLockFlag == true)
						{
							if (!ControllerCmbLockingOK()) return false;
						}
						if (_pm.CmbVarWidthFlag == true)
						{
							if (!ControllerCmbVarWidthOk()) return false;
						}

						// The job name is worked out from whether a merge is needed and from the
						// combined comment.
						string jobName = _pm.findJobName(mergeNeeded, buildCmbComment());
						PackErrorCode packStatus = PackErrorCode.NO_ERROR;
						if (mergeNeeded)
						{
							bool mergeOk = false;
							if (jobName != null && !String.Equals(jobName, ""))
							{
								Module1.doSpdqCmd(String.Format("set modelerType {0}", _modelerInfo.ModelerType), null, 0);
								// The modeler type is set in the merge engine first, and the merge
								// is limited to the controller's file version.
								packStatus = (PackErrorCode)SaveAndUpdatePack(jobName, buildCmbComment(), false, false, _modelerInfo.ControllerCMBVersion);
								if (ButtonPanelControl._buttons.printCanceled())
								{
									commonnet.RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterPacking.MergedCanceledShort"), commonnet.StatusMsgType.Normal);
									packStatus = PackErrorCode.SEND_FAILED;
								}
								else if (packStatus == PackErrorCode.FILE_MOD_TIME_WRONG)
								{
									PackCompatInfo cmbStatus = new PackCompatInfo();
									cmbStatus.PackStatus = PackErrorCode.FILE_MOD_TIME_WRONG;
									reportPackErrors(cmbStatus);
									RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterPacking.MergedFailed"), StatusMsgType.Warning);
								}
								else if (packStatus != PackErrorCode.NO_ERROR)
								{
									commonnet.RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterPacking.MergedFailed"), commonnet.StatusMsgType.Warning);
								}
								else
								{
									mergeOk = true;
								}
							}
							else
							{
								packStatus = PackErrorCode.SEND_FAILED;
							}
							// On any failed or canceled merge the method still returns true after
							// reporting, so the caller treats the operation as handled.
							if (!mergeOk)
							{
								return true;
							}
						}

						// Pending paints run before the long send or schedule step.
						this.Update();
						if (!ButtonPanelControl._buttons.printCanceled())
						{
							if (operation == PackOperation.DownloadLater)
							{
								// The merged job file is checked against the envelope before it is
								// added to the schedule.
								cmbinfo = new PackMethods.CmbInfo(jobName, false, -1);
								packInfo = _pm.envelopeCheck(cmbinfo);
								if (packInfo.PackStatus != PackErrorCode.NO_ERROR)
								{
									commonnet.RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterPacking.CMBNotFitTitle"), commonnet.StatusMsgType.Warning);
									return false;
								}
								raise_AddToScheduleEvent(jobName);
							}
							else
							{
								packInfo = _pm.sendToModeler(true, jobName, _modelerInfo.ModelerIP);
								if (packInfo.PackStatus == PackErrorCode.NO_ERROR) 
								{
									RaldezaStatusBar.SetStatusText(String.Format(_rmApp.GetString("PrinterPacking.DownloadCMBName"), tbPackName.Text), StatusMsgType.Normal);
								}
							}
							// Auto print runs whether or not the send worked; the PM check runs
							// only after a successful send or schedule.
							if (_autoPrint) PrintScreen();
							if (packInfo.PackStatus == PackErrorCode.NO_ERROR) CheckPMConditions(jobName);
						}
						else
						{
							StringBuilder cancelMsg = new StringBuilder();
							cancelMsg.Append(_rmStr.GetString("DownloadCanceled"));
							RaldezaStatusBar.SetStatusText(cancelMsg.ToString(), StatusMsgType.Normal);
							 _pm.resetListPck();
						}
						// The block is released here as well as in finally, so it is already clear
						// before the error dialog below is shown.
						ButtonPanelControl._buttons.BlockGui(false);
						if (packInfo.PackStatus != PackErrorCode.NO_ERROR) reportPackErrors(packInfo);
						return true;
					}
					finally
					{
						//don't forget release gui block
						ButtonPanelControl._buttons.BlockGui(false);
					}

				case PackOperation.Clear:
					ClearPack();				
					break;
                default:
                    break;
			}
            return true;
		}

		/// <summary>
		/// Checks a locked pack against the printer. With no controller version known, the user may
		/// unlock the pack and go on, or stop; otherwise the first part's embedded version must
		/// equal the controller version, compared after trimming.
		/// </summary>
		private bool ControllerCmbLockingOK()
		{
			if (_modelerInfo.CtrlrSWVersion.Length <= 0)
			{
				string boxMessage = _rmStr.GetString("PrinterPacking.NoCtrlrSWVersionOnLockedPackB");
				string boxCaption = _rmStr.GetString("PrinterPacking.NoCtrlrSWVersionTitleB");
				if( MessageBox.Show(this, boxMessage, boxCaption,
					MessageBoxButtons.YesNo, MessageBoxIcon.Question,
					MessageBoxDefaultButton.Button1) == DialogResult.Yes)
				{
					_pm.CmbLockFlag = false;
				}
				else
				{
					return false;
				}
			}
            else
            {
                string lockedCMBVersion = _pm._cmbList[0].ctrlrVersion.ToString();
                if (_modelerInfo.CtrlrSWVersion.Trim() != lockedCMBVersion.Trim())
                {
                    RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterPacking.LockedCmbEnforceEmbeddedVersionStatus"), StatusMsgType.Warning);
                    StringBuilder swDownload = new StringBuilder();
                    swDownload.AppendFormat(_rmApp.GetString("PrinterPacking.LockedCmbVersionDontMatchText"), lockedCMBVersion, _modelerInfo.CtrlrSWVersion);
                    MessageBox.Show(swDownload.ToString(), _rmApp.GetString("PrinterPacking.LockedCmbVersionDontMatchTitle"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return false;
                }
            }
            return true;
		}

        /// <summary>
        /// Checks that the printer can take variable-width files. Only three printer types are
        /// checked, they need a known controller version, and the file version must be at least
        /// 9.9, so 9.8 fails and 9.9 or 10.0 pass.
        /// </summary>
        private bool ControllerCmbVarWidthOk()
            {
            // Shown in the refusal message as the minimum controller version.
            const string MIN_EMBEDDED_SW_FOR_NEW_CMB = "6.1.6618";
            string printerType = _modelerInfo.ModelerType;
            string embeddedSWversion = string.Copy(MIN_EMBEDDED_SW_FOR_NEW_CMB);
            // Only these three printer types are checked against the minimum controller version;
            // every other type passes.
            if ((printerType.Equals("waikiki"))
                || (printerType.Equals("kahuku"))
                || (printerType.Equals("kula")))
                    {
                embeddedSWversion = string.Copy(MIN_EMBEDDED_SW_FOR_NEW_CMB);
                    }
                    else
                    {
                return true;
        }
            // With no controller version known, the download is refused with a warning and no
            // version comparison is made.
            if (_modelerInfo.CtrlrSWVersion.Length <= 0)
            {
                string boxCaption = _rmApp.GetString("PrinterPacking.ModelerDisconnectedTitle");
                StringBuilder boxMessage = new StringBuilder(_rmApp.GetString("PrinterPacking.ModelerDisconnected"));
                boxMessage.Append(_rmApp.GetString("PrinterPacking.VarWidthCmbEnforceEmbeddedVersion"));
                MessageBox.Show(this, boxMessage.ToString(), boxCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            int pBuildersVersionOK = 0;
            // Support counts as present from version 9.9 and up: any major version above 9, or
            // major 9 with minor 9 or more.
            if (_modelerInfo.CMBMajorVersion > 9)
            {
                pBuildersVersionOK = 1;
            }
            else if (_modelerInfo.CMBMajorVersion == 9)
            {
                pBuildersVersionOK = (_modelerInfo.CMBMinorVersion >= 9 ? 1 : 0);
            }
            if ((_pm.CmbVarWidthFlag == true)
                && (pBuildersVersionOK == 0))
            {
                RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterPacking.VarWidthCmbEnforceEmbeddedVersion"), StatusMsgType.Warning);
                StringBuilder swDownload = new StringBuilder();
                swDownload.AppendFormat(_rmApp.GetString("PrinterPacking.EmbeddedSWDoesNotSuportCMBVarWidth"), 
                    embeddedSWversion, _modelerInfo.CtrlrSWVersion);
                MessageBox.Show(swDownload.ToString(), 
                    _rmApp.GetString("PrinterPacking.EmbeddedSWDoesNotSuportCMBVarWidthTitle"), 
                    MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return false;
            }
            return true;
			}

		private void bcAddModel_Click(object sender, System.EventArgs e)
		{
			// Do a repack when we add a model to an empty pack area.
			if (AddToPack("", 1, 0) && (_pm.PartCount() == 1) && (_pm.PostAddMergeNeeded == true))
			{
				bcRepack_Click(sender,e);
			}
		}

		/// <summary>
		/// Restores and activates the main form, then prints one landscape page through the print
		/// dialog. PrintPageEventHandler captures and draws the screen, and any error is shown in a
		/// dialog and written to debug output.
		/// </summary>
		private void PrintScreen()
		{
			PrintDocument pd;
			try
			{
				Form form = this.FindForm();
				// A minimized form is restored first so there is a visible window to capture.
				if (form.WindowState == FormWindowState.Minimized) {
					form.WindowState = FormWindowState.Normal;
				}
				IntPtr htmp, hForm;
                htmp = Module1.GetForegroundWindow();
				hForm = form.Handle;

				if (htmp != hForm) 
				{
                    Module1.SetActiveWindow(form.Handle);
                    Module1.SwitchToThisWindow(form.Handle, true);
				}
				string sName = null;
                if (RaldezaUtil.IsDesignjet3D())
                {
                    sName = _rmApp.GetString("ProductNameDesignjet");
                }
                else
                {
                    sName = _rmApp.GetString("ProductName");
                }

                pd = new PrintDocument();

				PageSettings ps = new PageSettings();
				ps.Landscape = true;
				
				pd.DefaultPageSettings = ps;
				pd.DocumentName = sName;
				pd.PrintPage += new PrintPageEventHandler (this.PrintPageEventHandler);
				pd.EndPrint += new PrintEventHandler (this.PrintEndPageEventHandler);
				// StandardPrintController prints without the print-progress window, so that window
				// does not appear over the form while it is captured.
				pd.PrintController = new StandardPrintController();

				printDialog1.Document = pd;
				if (printDialog1.ShowDialog() == DialogResult.OK)
				{
					pd.Print();
				}
			}
			catch(System.Exception ex)
			{
				MessageBox.Show(_rmStr.GetString("PrintScreen.ErrorText"), _rmStr.GetString("PrintScreen.ErrorCaption"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
				Debug.WriteLine(String.Format("CATEX: ** Excep in PrinterPackingControl.PrintScreen(), [{0}]", ex.ToString()));
			}
		}

		/// <summary>
		/// The parent is invalidated and the message queue pumped first, so the captured image
		/// shows a fresh paint. The capture covers the parent's full size from its client origin at
		/// 0,0.
		/// </summary>
		private Image CaptureScreen()
		{
			Parent.Invalidate();
			Application.DoEvents();

			Rectangle rect = this.Parent.ClientRectangle;
            Point hashPt = new Point(rect.X, rect.Y);

			Size hashSz = Parent.Size;

			return ScreenImage.GetScreenshot(Parent.Handle, hashPt, hashSz);
		}

		/// <summary>
		/// Scales the captured screen to fit the printable area inside the margins, moves it down
		/// if the user comment is taller than the top margin, and prints the comment above it.
		/// </summary>
		private void PrintPageEventHandler(Object sender,
			PrintPageEventArgs e)
		{
			try
			{
				Image img = CaptureScreen();
				Size sz = img.Size;

				// The margin is at least 50 and grows with the printer's hard margins, weighted
				// 1.666 in X and 1.333 in Y.
				int margin = Math.Max(50, (int)(e.PageSettings.HardMarginX * 1.666));
				margin = Math.Max(margin, (int)(e.PageSettings.HardMarginY * 1.333));
				Rectangle bounds = e.PageSettings.Bounds;
				int iBorders = margin * 2;
				int max_width = bounds.Width - iBorders;
				int max_height = bounds.Height - iBorders;
				// The smaller ratio keeps the whole image on the page. For example, a 1000 by 700
				// area and a 1200 by 600 image give 0.833 and 1.167, so 0.833.
				float factor_w = (float)max_width / (float)sz.Width;
				float factor_h = (float)max_height / (float)sz.Height;
				float factor = Math.Min(factor_w, factor_h);
				Rectangle destRect;

				// The image is drawn at three quarters of the margin from the left and six tenths
				// of it from the top.
				int left = (int)(margin * 0.75);
				int top = (int)(margin * 0.6);

				String comment = cmbComment.Text;
				StringFormat stringFormat = new StringFormat();
				RectangleF layoutRect =
					new RectangleF(0.0f, 0.0f, max_width, max_height);
				Region[] stringRegions = new Region[1];
				CharacterRange[] charRanges = {new CharacterRange(0, (comment.Length))};
				stringFormat.Trimming = StringTrimming.Word;
				stringFormat.SetMeasurableCharacterRanges(charRanges);
				// The comment is measured at 12 point within the printable width, so its wrapped
				// height is known before the image is placed.
				stringRegions = e.Graphics.MeasureCharacterRanges(comment,
											  new Font("Tahoma", 12),
												layoutRect, stringFormat);
				SizeF stringFontSize = new SizeF(0.0f, 0.0f);
				if (comment.Length > 0)
				{
					if (stringRegions.Length > 0)
					{
						RectangleF measuredRect = stringRegions[0].GetBounds(e.Graphics);
						stringFontSize = new SizeF(measuredRect.Width,measuredRect.Height);
					}
				}

				// shrink height when displaying the cmb comment
				float margTop = top;
				// When the comment is taller than the top margin, the image is scaled down by that
				// difference and moved below the text. For example, an image 500 high with text 80
				// and margin 60 becomes 480 high.
				if(stringFontSize.Height > margTop){
                    double bmpGoH = factor * (float)sz.Height;
                    double stGoH = bmpGoH - ((double)stringFontSize.Height - (double)margTop);
                    factor = (float)(stGoH) / (float)sz.Height;
                    top = (int)stringFontSize.Height;
				}

				destRect = new Rectangle(left, top,
					(int)(factor * sz.Width),
					(int)(factor * sz.Height));
				Rectangle destExtent = destRect;
				e.Graphics.DrawImage(img, destRect);
				
				//display cmb comments on top-left
				if (comment.Length > 0)
				{
					RectangleF printRect = new RectangleF(
					           destExtent.Left, 0, max_width, stringFontSize.Height);
					e.Graphics.DrawString(comment,
						new Font("Tahoma", 12), Brushes.Black, printRect);
				}

				// The page is the only page.
				e.HasMorePages = false;
			}
			catch(System.Exception ex)
			{
				MessageBox.Show(_rmStr.GetString("PrintScreen.ErrorText"), _rmStr.GetString("PrintScreen.ErrorCaption"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
				Debug.WriteLine(String.Format("CATEX: ** Excep in PrinterPackingControl.PrintPageEventHandler(), [{0}]", ex.ToString()));
			}
		}

		private void PrintEndPageEventHandler(Object sender,
			PrintEventArgs e)
		{
			// The pause and message pump after printing let the dialog and window repaint before
			// control returns.
			Thread.Sleep(500);
			Application.DoEvents();
		}

		/// <summary>
		/// Chooses a fixed set of sensor points for the printer type: six for the types named
		/// first, and four for the H-but-not-D and P-not-H classes. The named types are tested
		/// before the class checks, so they take priority.
		/// </summary>
		private void drawSensorLocation(string printerType) {
			PointF ptf = new PointF();
			PointF[] vaseCells;

			if (printerType.Equals("hana") ||
				printerType.Equals("lahaina") ||
				printerType.Equals("kaila")) {
				vaseCells = new PointF[6];
				ptf.X = (float)0.25;		ptf.Y = (float)6.0;	
				vaseCells[0] = ptf;
				ptf.X = (float)0.25;		ptf.Y = (float)1.85;	
				vaseCells[1] = ptf;
				ptf.X = (float)8.0;		ptf.Y = (float)1.85;	
				vaseCells[2] = ptf;
				ptf.X = (float)8.0;		ptf.Y = (float)6.0;	
				vaseCells[3] = ptf;
				ptf.X = (float)1.75;	ptf.Y = (float)4.0;	
				vaseCells[4] = ptf;
				ptf.X = (float)6.75;	ptf.Y = (float)4.0;	
				vaseCells[5] = ptf;
			}
			else if (printerType.Equals("kapalua") ||
				printerType.Equals("paia") ||
				printerType.Equals("molokai")) {
				vaseCells = new PointF[6];
				ptf.X = 0.25f;			ptf.Y = 7.0f;
				vaseCells[0] = ptf;
				ptf.X = 2.3f;			ptf.Y = 4.85f;
				vaseCells[1] = ptf;
				ptf.X = 0.25f;			ptf.Y = 1.85f;
				vaseCells[2] = ptf;
				ptf.X = 8.0f;			ptf.Y = 1.85f;
				vaseCells[3] = ptf;
				ptf.X = 5.9f;			ptf.Y = 4.85f;
				vaseCells[4] = ptf;
				ptf.X = 8.0f;			ptf.Y = 7.0f;
				vaseCells[5] = ptf;
			}
			else if (printerType.Equals("kapaa")) {
				PointF temp1 = new PointF();
				PointF temp2 = new PointF();
				PointF temp3 = new PointF();
				PointF temp4 = new PointF();
				PointF temp5 = new PointF();
				vaseCells = new PointF[6];
				temp1.X = 5.2f;		temp1.Y = 8.7f;		vaseCells[0] = temp1;
				temp2.X = 1.0f;		temp2.Y = 7.35f;	vaseCells[1] = temp2;
				temp3.X = 1.0f; 	temp3.Y = 3.1f;		vaseCells[2] = temp3;
				temp4.X = 9.4f;		temp4.Y = 3.1f;		vaseCells[3] = temp4;
				temp5.X = 9.4f;		temp5.Y = 7.35f;	vaseCells[4] = temp5;
				ptf.X = 5.2f;		ptf.Y = 5.25f;		vaseCells[5] = ptf;
			}
			else if (Module1.isModelerHClassChar(printerType) && !Module1.isModelerDClassChar(printerType)) {
				PointF temp1 = new PointF();
				PointF temp2 = new PointF();
				PointF temp3 = new PointF();
				PointF temp4 = new PointF();
				vaseCells = new PointF[4];
				temp1.X = 2.4f;		temp1.Y = 8.05f;
				vaseCells[0] = temp1;
				temp2.X = 8.1f;		temp2.Y = 8.05f;
				vaseCells[1] = temp2;
				temp3.X = 1.0f;		temp3.Y = 2.85f;
				vaseCells[2] = temp3;
				temp4.X = 10.0f;	temp4.Y = 2.85f;
				vaseCells[3] = temp4;
			}
            else if (Module1.isModelerPNotHClassChar(printerType))
            {
                PointF temp1 = new PointF();
                PointF temp2 = new PointF();
                PointF temp3 = new PointF();
                PointF temp4 = new PointF();
                vaseCells = new PointF[4];
                temp1.X = 1.8445f; temp1.Y = 7.169500f;
                vaseCells[0] = temp1;
                temp2.X = 7.8445f; temp2.Y = 7.169500f;
                vaseCells[1] = temp2;
                temp3.X = 1.8445f; temp3.Y = 4.669500f;
                vaseCells[2] = temp3;
                temp4.X = 7.8445f; temp4.Y = 4.669500f;
                vaseCells[3] = temp4;
            }
            else
            {
				packingGridControl1.clearTouchPoints();
				return;
			}
			packingGridControl1.drawSensorLocation(vaseCells);
		}

		/// <summary>
		/// Draws the small-sheet limit on the grid. The modeler reply is split on single spaces and
		/// tokens 1 and 2 are read as width and height; a reply with fewer than three tokens draws
		/// nothing, and parse errors are only logged.
		/// </summary>
		private void drawSmallSheetLimit(string printerType) {
			const int EXPECTED_SPLITS = 3;
			if ((printerType.Equals("lffs")) || (printerType.Equals("f900")))
			{
				StringBuilder sbSmallSheetLimit = new StringBuilder(100);
				char[] splitSetChars = new char[1];
				SizeF sizeforGrid = new SizeF();
				splitSetChars[0] = ' ';
				try{
					Module1.doInsightCmd("set $::modelerType:buildLimitSmall", sbSmallSheetLimit, sbSmallSheetLimit.Capacity);
					string[] tokenArray = sbSmallSheetLimit.ToString().Split(splitSetChars);
					if (tokenArray.Length >= EXPECTED_SPLITS)
					{
						sizeforGrid.Width = float.Parse(tokenArray[1],CultureInfo.InvariantCulture);
						sizeforGrid.Height = float.Parse(tokenArray[2],CultureInfo.InvariantCulture);
						packingGridControl1.drawSmallSheet(sizeforGrid);
					}
				}
				catch (System.Exception ex)
				{
					Debug.WriteLine(String.Format("CATEX: ** Excep in PrinterPackingControl.drawSmallSheetLimit(), [{0}]", ex.ToString()));
				}
			}
		}

		/// <summary>
		/// The clockwise, counter-clockwise and degree controls are shown unless the printer is
		/// P-not-H or horizontal-class or the pack is locked. The single rotate button is hidden in
		/// both cases.
		/// </summary>
		private void ghostRotateModel(string printerType) {
			if (!Module1.isModelerPNotHClassChar(printerType)
				&& !Module1.isModelerHorizontalClassChar(printerType) 
				&& (_pm.CmbLockFlag != true))
			{
				bcRotateModel.Visible = false;
				bcRotateModelCCW.Visible = true;
				bcRotateModelCW.Visible = true;
				ncRotateDegrees.Visible = true;
			} else {
				bcRotateModel.Visible = false;
				bcRotateModelCCW.Visible = false;
				bcRotateModelCW.Visible = false;
				ncRotateDegrees.Visible = false;
			}
		}

		/// <summary>
		/// Ghosting always disables the edit buttons. A locked pack still keeps info and Print
		/// enabled, so a locked file can be inspected and sent.
		/// </summary>
		private void ghostPackButtons(bool doGhost) {
			if (doGhost == true) {
				bcCopyModel.Enabled = false;
				bcRepack.Enabled = false;
				bcCenterPack.Enabled = false;
				bcRotateModel.Enabled = false;
				bcRotateModelCCW.Enabled = false;
				bcRotateModelCW.Enabled = false;
				ncRotateDegrees.Enabled = false;
				bcSavePack.Enabled = false;
				
				if (_pm.CmbLockFlag != true)
				{
					bcCmbInfo.Enabled = false;
					//If bcCmbInfo is ghosted, then also ghost Print button.
					if (!ButtonPanelControl._buttons.isPackEnabled())
						ButtonPanelControl._buttons.PrintEnable(false);
				}
				else
				{
					bcCmbInfo.Enabled = true;
					ButtonPanelControl._buttons.PrintEnable(true);
				}

				cmbComment.Enabled = false;
				bcShowCmbComment.Enabled = false;

				bcEstimateOnly.Enabled = false;
			}
			else
			{
				// Horizontal-class printers and locked packs never get copy, rotate, repack or
				// save enabled.
				if (Module1.isModelerHorizontalClassChar(_modelerInfo.ModelerType) == false && (_pm.CmbLockFlag != true))
				{
					bcCopyModel.Enabled = true;
					bcRotateModel.Enabled = true;
					bcRotateModelCCW.Enabled = true;
					bcRotateModelCW.Enabled = true;
					ncRotateDegrees.Enabled = true;
					bcRepack.Enabled = true;
					bcSavePack.Enabled = true;
					bcEstimateOnly.Enabled = true;
					bcCenterPack.Enabled = true;
				}
				else
				{
					bcCenterPack.Enabled = false;					
				}
				// Remove and the comment button are enabled in every case. The comment box itself
				// stays disabled, because the comment is edited through the PackComment dialog.
				bcRemoveModel.Enabled = true;
				cmbComment.Enabled = false;
				bcShowCmbComment.Enabled = true;

				bcCmbInfo.Enabled = true;
				ButtonPanelControl._buttons.PrintEnable(true);
			}
		}

		/// <summary>
		/// Attached to the preview panel's Resize event. The call is non-initial, so before
		/// ImportSubjects the printer type stays at its default.
		/// </summary>
		private void packPanel_Resize(object sender, System.EventArgs e) {
			rescalePackWindow(false);
		}

        /// <summary>
        /// Removes the list's selected parts. Once the pack is empty it enables Pack Options and
        /// adding files again.
        /// </summary>
        private void removeSelectedModels() {
			List<ListViewItem> removeList = new List<ListViewItem>();

            // The selection is copied first, because removeModels removes items from the list and
            // would change SelectedItems during the loop.
            foreach (ListViewItem lvi in lvPackList.SelectedItems) 
			{
				removeList.Add(lvi);
			}
			removeModels(removeList, false);

			if (_pm.PartCount() == 0) 
			{
				bcPackOptions.Enabled = true;
				bcAddModel.Enabled = true;
				raise_FileInsertCMBEvent(true);
			}

			_pm.HasCmbFileTaggedAsVariableWidth();
		}

		/// <summary>
		/// Removes the given rows from the grid, layer totals, list view and _pm one at a time. The
		/// tower rebuild, estimate, reset or cache refresh, tower type update, overlap check and
		/// redraw then run once.
		/// </summary>
		private void removeModels(List<ListViewItem> removeList, bool sacOnly) {
			commonnet.RaldezaStatusBar.ClearAll();
			bool found = false;
			foreach(ListViewItem item in removeList) {
				int modelNumber = Int32.Parse(item.SubItems[0].Text);
				packingGridControl1.removeModelFromGrid(modelNumber);
				if (!sacOnly)
				{
					// The pack entry has to be looked up before RemovePart, because its layer
					// flags are subtracted from the running totals.
					int pmAt = _pm.GetPartIndexInCmbList(item.SubItems[0].Text);
					CmbInfo cmb =_pm._cmbList[pmAt];
					accumulateLayerFlags(cmb.layerMaterialCounts, false, cmb.numLayers, 1);
				}
				lvPackList.Items.Remove(item);
				// _pm removes the part by the same model-number text that the list shows.
				_pm.RemovePart(item.SubItems[0].Text);
				found = true;
			}

			// Removing any real part rebuilds the tower so its height matches the remaining parts.
			if (IncludeTower() && found && !sacOnly)
			{
				doAddSacrificeCommon();
			}
			updateTimeEstimate();
			// An empty pack resets the name, comment and estimates; otherwise only the list cache
			// is refreshed.
			if (getPackCount() <= 0) {
				resetPackVariables();
			} else {
				_pm.resetListPck();
			}
			// The tower type is worked out again after removal, so an empty pack falls back to the
			// modeler's materials.
			UpdateTowerType();

			OverlapAllWithWaitCursor();
			redrawPack();
			selectGridNode();
		}
		

		/// <summary>
		/// Draws one part at its box center. For example, at factor 20 with a flipped height of
		/// 200, a center of (5, 3) is drawn at pixel (100, 140).
		/// </summary>
		private void drawModel(int partIndex) {
            double[,] bbox;
			bool hasOverlap;
			int modelNumber;
			double packW,packH;
            List<PointF[]> overlapContourList;
            PointF center=new PointF();
            PointF pt=new PointF();
			modelNumber = _pm.ModelNumberAt(partIndex);
			bbox = _pm.BBoxAt(partIndex);
			hasOverlap = _pm.overlapAt(partIndex);
			packW = bbox[1,0]-bbox[0,0];
			packH = bbox[1,1]-bbox[0,1];
            center.X = (float)(bbox[0, 0] + packW * 0.5);
            center.Y = (float)(bbox[0, 1] + packH * 0.5);

            double x = center.X;
			pt.X = (float)(_sizingFactor*x);
			
			double y = center.Y;
			pt.Y = (float)(_sizingFactor*y);
			double envelopeW;
            envelopeW = (float)(_envelopePixel * _hw);
			// Mirror of updateCmbBBoxes: the world center is scaled to pixels and flipped so that
			// tray Y increases upward on screen.
			pt.Y = (float)(envelopeW-pt.Y);

			// _pm stores the tray center used for this draw as the part's current node location.
			_pm.updateNodeLocationAt(partIndex, center);

            overlapContourList = _pm.rotatedContourListAt(partIndex);
            // The rotated contours and the overlap flag let the grid draw the part's outline and
            // mark overlaps.
            packingGridControl1.drawPackModel(modelNumber, pt, packH, overlapContourList, hasOverlap);
		}

		/// <summary>
		/// Removes and redraws each part in list order. The list position is used as the pack index
		/// for drawModel.
		/// </summary>
		private void redrawPack() {
			int partIndex = 0;
			foreach (ListViewItem lvi in lvPackList.Items) {
				int modelNumber = Int32.Parse(lvi.SubItems[0].Text);
				packingGridControl1.removeModelFromGrid(modelNumber);
				drawModel(partIndex);
				partIndex++;
			}
		}

		private void bcRemoveModel_Click(object sender, System.EventArgs e)
		{
			removeSelectedModels();
		}

		/// <summary>
		/// Asks for a copy count and copies the first selected part. The tower cannot be copied;
		/// selecting it gives the same warning as selecting nothing.
		/// </summary>
		private void bcCopyModel_Click(object sender, System.EventArgs e)
		{
			commonnet.RaldezaStatusBar.ClearAll();
			if (lvPackList.SelectedIndices.Count > 0)
			{
				if(_pm._cmbList[lvPackList.SelectedIndices[0]].sacrificePart)
				{
					commonnet.RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterPacking.SelectOneModelToCopy"), StatusMsgType.Warning);
				}
				else
				{
					CopyDialog copyDlg = new CopyDialog();
					if (copyDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
					{
						int copies = copyDlg.Copies;
						// Pending paints run after the dialog closes, before the wait cursor is
						// shown.
						System.Windows.Forms.Application.DoEvents();
						this.Cursor = Cursors.WaitCursor;
						CopyPackModel(copies);
						OverlapAllWithWaitCursor();
						redrawPack();
						selectGridNode();
						this.Cursor = Cursors.Arrow;
					}
				}
			}
			else
			{
				commonnet.RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterPacking.SelectOneModelToCopy"), StatusMsgType.Warning);
			}
		}

		/// <summary>
		/// Copies the first selected part copies times. A tower in use is taken out first and
		/// rebuilt afterward, and the list selection, estimate and redraw are refreshed if any
		/// attempt was made.
		/// </summary>
		private void CopyPackModel(int copies)
		{
			if (lvPackList.SelectedIndices.Count > 0)
			{
				int selectionIndex = lvPackList.SelectedIndices[0];
				if (IncludeTower())
				{
					// If ClearSacrifice took the tower out, it was at index 0, so every list
					// index, including the selection, shifts down by one.
					int startPartCount = _pm.PartCount();
					ClearSacrifice();
					if (_pm.PartCount() != startPartCount)
					{
						selectionIndex--;
					}
				}

				CmbInfo cmbinfo = _pm._cmbList[selectionIndex];
				PackCompatInfo packCompat = new PackCompatInfo();
				int additionalAttempted = CreateCopies(cmbinfo, copies, false, ref packCompat);
				reportCopyNumber(additionalAttempted, copies, packCompat);
				if (IncludeTower())
				{
					doAddSacrificeCommon();
				}

				if (additionalAttempted > 0)
				{
					updateTimeEstimate();
					
					redrawPack();
					lvPackList.SelectedItems.Clear();
					if (ButtonPanelControl._buttons.Context == CommandContext.Pack)
					{
						lvPackList.Focus(); //set the focus to Prepare Page
					}
					lvPackList.Items[selectionIndex].Selected = true;
					_pm.resetListPck();
				}
			}
			else
			{
				commonnet.RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterPacking.SelectOneModelToCopy"), StatusMsgType.Warning);
			}
		}

		/// <summary>
		/// Adds copies deep copies of cmbinfo, each placed by _pm.addModelToGrid. A list row is
		/// appended for each success, in insertion order, and the copies are never marked
		/// sacrificial.
		/// </summary>
		private int CreateCopies(CmbInfo cmbinfo, int copies, bool countOriginal, ref PackCompatInfo packCompat)
		{
			int copiesAttempted = 0;
			int copiesRemaining = copies;
			int copiesAdded = 0;
			CmbInfo newCmb;
			// Copies go after the current last part; insertAt advances only when a copy succeeds.
			int insertAt = _pm.PartCount();
			int lastInsert;
			_pm.UnrestrictedPack = false;
			// The loop counts attempts, not successes. When the user accepts overlap, the attempt
			// is undone and the same copy is retried without packing limits.
			for (copiesAttempted = 0; copiesAttempted < copies; copiesAttempted++, copiesRemaining--)
			{
				newCmb = _pm.DeepCopyCmb(cmbinfo);
				newCmb.sacrificePart = false;
				packCompat = _pm.addModelToGrid(newCmb, true);
                // Reaching the part-count limit stops copying without asking about overlap;
                // reportCopyNumber shows the limit message.
                if (packCompat.PackStatus==PackErrorCode.VARIABLE_HEIGHT_MAX)
                {
                    break;
                }
				if (packCompat.PackStatus != PackErrorCode.NO_ERROR)
				{
	
					if (!OverlapPackQuery(OverlapAction.CopyCmb, copiesAttempted, copiesRemaining, countOriginal))
					{
						break;
					}
					else
					{
						_pm.UnrestrictedPack = true;
						// Undoing the counters means the same copy is attempted again. For
						// example, with 3 copies and the second failing, an accepted prompt
						// retries the second with UnrestrictedPack on.
						copiesAttempted--;
						copiesRemaining++;
					}
				}
				else
				{
					lastInsert = insertAt;
					insertAt++;
					addModelToGui(lastInsert, Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(newCmb.originalPath)), true);
					copiesAdded++;
				}
			}
			// Layer totals are adjusted once, for the copies that actually went in; failed
			// attempts add nothing.
			accumulateLayerFlags(cmbinfo.layerMaterialCounts, true, cmbinfo.numLayers, copiesAdded);
			_pm.UnrestrictedPack = true;
			// The return is the number of attempts made, which includes one that failed when the
			// user declined overlap.
			return copiesAttempted;
		}

		/// <summary>
		/// Asks whether parts may overlap. cmbsFit and additional fill the copy message, for
		/// example 2 fitting with countOriginal set and 4 more gives 3 fit and 4 to add; an add
		/// uses a fixed message instead.
		/// </summary>
		private bool OverlapPackQuery(OverlapAction action, int cmbsFit, int additional, bool countOriginal)
		{
			const bool allOk = true;

			// A non-negative result from partsOverlap means the layout already overlaps, so no
			// question is asked and overlap is allowed.
			if (OverlapAllWithWaitCursor() > -1)
				return allOk;
			
			// For a first add, the original part is counted among those that fit.
			if (countOriginal == allOk)
			{
				cmbsFit++;
			}
			string canOverlapAdd;
			if (additional == 1)
			{
				canOverlapAdd = _rmStr.GetString("PrinterPacking.CMBAddOneOverlap");
			}
			else
			{
				canOverlapAdd = String.Format(_rmStr.GetString("PrinterPacking.CMBAddManyOverlap"), additional.ToString());
			}

			string whatFits;
			if (cmbsFit == 0)
			{
				whatFits = _rmStr.GetString("PrinterPacking.CMBNotFit");
			}
			else if (cmbsFit == 1)
			{
				whatFits = _rmStr.GetString("PrinterPacking.CMBOnlyOneFit");
			}
			else
			{
				whatFits = String.Format(_rmStr.GetString("PrinterPacking.CMBOnlySome"), cmbsFit.ToString());
			}
			string cantFitTitle;
			string cantFitMessage;
			if (action == OverlapAction.CopyCmb)
			{
				cantFitTitle = _rmStr.GetString("PrinterPacking.CouldNotAddAllCMBsTitle");
				cantFitMessage = String.Format("{0}\n{1}", whatFits, canOverlapAdd);
			}
			else 
			{
				cantFitTitle = _rmStr.GetString("PrinterPacking.CouldNotAddCMBTitle");
				cantFitMessage = _rmStr.GetString("PrinterPacking.CouldNotAddCMBText");
			}
			
			DialogResult result;
			result = MessageBox.Show(cantFitMessage, cantFitTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			// Any answer other than No, including closing the box, counts as permission to
			// overlap.
			return (result != DialogResult.No ? allOk : !allOk);
		}

		/// <summary>
		/// Runs _pm's overlap check under a wait cursor and puts the previous cursor back; callers
		/// treat a result of zero or more as overlap.
		/// </summary>
		private int OverlapAllWithWaitCursor()
		{
			Cursor oldCursor;
			oldCursor = this.Cursor;
			this.Cursor = Cursors.WaitCursor;
			int retval = _pm.partsOverlap();
			this.Cursor = oldCursor;
			return retval;
		}

		/// <summary>
		/// Shows the save dialog filtered to zipped or plain files. Only the file name of cmbPath
		/// is filled in, and cmbPath is replaced only when the user clicks OK.
		/// </summary>
		private bool PromptForCmbFileName(string dlgTitle, ref string cmbPath, bool doZip)
		{
			saveFileDialog1.Title = dlgTitle;
			if (doZip)
			{
				saveFileDialog1.Filter = String.Format("{0} (*.cmb.gz)|*.cmb.gz", _rmStr.GetString("Toolpath Files"));
			}
			else
			{
				saveFileDialog1.Filter = String.Format("{0} (*.cmb)|*.cmb", _rmStr.GetString("Toolpath Files"));
			}
			
			String extString = doZip ? "cmb.gz" : "cmb";
			saveFileDialog1.DefaultExt = extString;
			saveFileDialog1.AddExtension = true;
			saveFileDialog1.OverwritePrompt = true;
			saveFileDialog1.ValidateNames = true;
			saveFileDialog1.CheckPathExists = true;
			FileInfo fi = new FileInfo(cmbPath);
			saveFileDialog1.FileName = fi.Name;

			if( saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK )
			{
				cmbPath = saveFileDialog1.FileName;
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Saves the pack to a file the user picks. It checks the lock and overlap rules, refuses
		/// to overwrite a file in the pack, may leave out the tower, merges through
		/// SaveAndUpdatePack, and deletes the result if it fails the envelope check.
		/// </summary>
		private void bcSavePack_Click(object sender, System.EventArgs e)
		{
			string cmbPath = null;
			bool doZip;
			bool promptUser;
			bool excludeSacrificeTower = false;
			PackCompatInfo cmbStatus;
			PackErrorCode packStatus;
			String msgLine1;
			String boxMessage;
			String boxTitle;
			StringBuilder sb;
			commonnet.RandDOptions randDOptions;
			PackMethods.CmbInfo cmbinfo;

			// The overlap check runs before the lock prompt, and its result is used after the
			// prompt.
			int overlapIndex = OverlapAllWithWaitCursor();

			if (_pm.CmbLockFlag == true
				&& _modelerInfo.CtrlrSWVersion.Length <= 0)
			{
				boxMessage = _rmStr.GetString("PrinterPacking.NoCtrlrSWVersionOnLockedPack");
				boxTitle = _rmStr.GetString("PrinterPacking.NoCtrlrSWVersionTitle");
				if( MessageBox.Show(this, boxMessage, boxTitle,
					MessageBoxButtons.YesNo, MessageBoxIcon.Question,
					MessageBoxDefaultButton.Button1) != DialogResult.Yes)
				{
					return;
				}
				// Saving is allowed to go on only after the user agrees to unlock the pack.
				_pm.CmbLockFlag = false;
			}
			commonnet.RaldezaStatusBar.ClearAll();
			
			if (overlapIndex >= 0)
			{
				randDOptions = _rndOptions;
				if ((randDOptions != null) && (!randDOptions.AllowOverlapDownload))
				{
					redrawPack();
					selectGridNode();
					commonnet.RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterPacking.OverlapCMBStatus"), commonnet.StatusMsgType.Warning);
					MessageBox.Show(_rmStr.GetString("PrinterPacking.OverlapCMBMessage"), _rmStr.GetString("PrinterPacking.OverlapCMBTitle"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
					return;
				}
			}

			doZip = _zipCMB;
			// D-class printers always save zipped files, whatever the zip setting.
			if (Module1.isModelerDClassChar(_modelerInfo.ModelerType))
				doZip = true;
			// The dialog starts from the validated pack name.
			cmbPath = ValidateCmbName(tbPackName.Text.ToString());
			promptUser = PromptForCmbFileName(_rmStr.GetString("PrinterPacking.SavePackToFile"), ref cmbPath, doZip);

			if (promptUser == true && cmbPath.Length >= 1)
			{
				// The save target may not be a file that is already in the pack, so the user is
				// asked for another name until it is not one or they cancel.
				if (_pm.isPartPacked(cmbPath) == true)
				{
					DialogResult result1;
					do
					{
						sb = new StringBuilder();
						sb.AppendFormat(_rmStr.GetString("PrinterPacking.CannotOverwritePackedFile"), saveFileDialog1.FileName);
						result1 = MessageBox.Show(this, sb.ToString(), _rmStr.GetString("PrinterPacking.RenameCMB"), 
							MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
						// if response is cancel, close dialog
						if (result1 == DialogResult.Cancel) return;
						promptUser = PromptForCmbFileName(_rmStr.GetString("SelectDifferentName"), ref cmbPath, doZip);
						// if user canceled the dialog, close window
						if (!promptUser) return;
					} while (_pm.isPartPacked(cmbPath) == true);
				}
					
				if (IncludeTower())
				{
					bool hasSac = false;
					// The whole list is scanned, so hasSac is true if any part is a tower.
					for (int index = _pm.PartCount() - 1; index >= 0; --index)
					{
						if (_pm._cmbList[index].sacrificePart)
						{
							hasSac = true;
						}
					}
					bool retainTower = ButtonPanelControl._buttons.CL_RetainTower;
					// Locked packs and the retain-tower setting always keep the tower in the saved
					// file; the user is asked only otherwise.
					if (_pm.CmbLockFlag != true && hasSac && !retainTower)
					{
                        msgLine1 = _rmStr.GetString("PrinterPacking.ExcludeSacTowerText");
                        boxTitle = _rmStr.GetString("PrinterPacking.ExcludeSacTowerTitle");
                        if (PurgePartRequired())
						{
                            msgLine1 = _rmStr.GetString("PrinterPacking.ExcludePurgeTowerText");
                            boxTitle = _rmStr.GetString("PrinterPacking.ExcludePurgeTowerTitle");
						}
                        if (MessageBox.Show(this, msgLine1, boxTitle, 
							MessageBoxButtons.YesNo, MessageBoxIcon.Question,
							MessageBoxDefaultButton.Button1) == DialogResult.Yes)
						{
							excludeSacrificeTower = true;
						}
					}
				}
				
				// The manual-name flag is cleared, so the chosen file name replaces the pack name
				// even if the user had typed one.
				_manualPackName = false;
				_packNameFromProgram = true;
				setPackNameText(cmbPath, ePackPrefix.PACK_PREFIX_NONE);

				commonnet.RaldezaStatusBar.ClearAll();
				Application.DoEvents();
				// Block message bundling
				if (ButtonPanelControl._buttons.BlockGui(true))
				{
					try
					{
						// Cancel is enabled only while the merge runs; finally disables it again
						// together with the GUI block.
						ButtonPanelControl._buttons.cancel_Enable(true);
					
						Module1.doSpdqCmd(String.Format("set modelerType {0}", _modelerInfo.ModelerType), null, 0);

						// The extension is forced to match the zip choice. For example, "a.cmb"
						// with zip on becomes "a.cmb.gz".
						cmbPath = GetZipCMBExtension(doZip, cmbPath);

						packStatus = (PackErrorCode)SaveAndUpdatePack(cmbPath, buildCmbComment(), false, 
							excludeSacrificeTower, _pm.VersionCheckedForVariableWidth());

						if (ButtonPanelControl._buttons.printCanceled())
						{
							commonnet.RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterPacking.MergedCanceled"), commonnet.StatusMsgType.Normal);
						}
						else if (packStatus == PackErrorCode.NO_ERROR)
						{
                            RaldezaStatusBar.SetStatusText(String.Format(_rmStr.GetString("PrinterPacking.MergedPackedCMBs"), cmbPath), StatusMsgType.Normal);
							cmbinfo = new PackMethods.CmbInfo(cmbPath, false, -1);
							cmbStatus = _pm.envelopeCheck(cmbinfo);
							if (cmbStatus.PackStatus != PackErrorCode.NO_ERROR)
							{
								reportPackErrors(cmbStatus);
								// A merged file that fails the envelope check is deleted, so no
								// out-of-envelope file is left on disk.
								File.Delete(cmbPath);
							}
						}
						else if (packStatus == PackErrorCode.FILE_MOD_TIME_WRONG)
						{
							cmbStatus = new PackCompatInfo();
							cmbStatus.PackStatus = PackErrorCode.FILE_MOD_TIME_WRONG;
							reportPackErrors(cmbStatus);
						}
						else
						{
							commonnet.RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterPacking.MergedFailed"), commonnet.StatusMsgType.Warning);
						}

						// The box then shows the saved file's base name without directory or
						// extensions.
						if (saveFileDialog1.FileName.Length > 1)
						{
                            setPackNameText(saveFileDialog1.FileName, ePackPrefix.PACK_PREFIX_NONE);
						}
					}
					finally
					{
						ButtonPanelControl._buttons.cancel_Enable(false);
						ButtonPanelControl._buttons.BlockGui(false);
					}
				}
			}
		}

		/// <summary>
		/// Merges the pack into sPackFile through _pm.savePackFile, with a snapshot of this control
		/// passed in, and returns the PackErrorCode as an int. Save, estimate, download and the
		/// button panel's save event all use it.
		/// </summary>
		private int SaveAndUpdatePack(
			string sPackFile, 
			string sCmbComment, 
			bool estimateOnly, 
			bool excludeSacTower,
			string upperCMBVersion)
		{
			StringBuilder timeEstFactor = new StringBuilder(32);
			// The modeler's time estimate factor is copied into the merge engine before merging,
			// so the estimate uses it.
			Module1.doInsightCmd("set $modelerType:timeEstFactor", timeEstFactor, timeEstFactor.Capacity);
			Module1.doSpdqCmd(String.Format("set buildTimeEstFactor {0}", timeEstFactor.ToString()), null, 0);
			Application.DoEvents();

			// A bitmap of the control is captured and passed into the saved pack file.
			Bitmap packImage = new Bitmap(this.Width, this.Height);
			Rectangle clientRect = this.ClientRectangle;
			this.DrawToBitmap(packImage, clientRect);

			PackErrorCode retVal = _pm.savePackFile(sPackFile, sCmbComment, estimateOnly, 
				excludeSacTower, CMBmergeOrdersByMode, packImage, upperCMBVersion);
			
			// The estimate is refreshed only on success and only if no cancel is pending;
			// PeekPrintCanceled is used here, which leaves the cancel state for the caller's
			// printCanceled check.
			if ( retVal==PackErrorCode.NO_ERROR && !ButtonPanelControl._buttons.PeekPrintCanceled())
			{
				updateTimeEstimate();
			}

			return (int)retVal;
		}

		/// <summary>
		/// Attached to the counter-clockwise button and to the single rotate button; both rotate by
		/// a positive angle.
		/// </summary>
		private void bcRotateModel_Click(object sender, System.EventArgs e)
		{
			_pm.UnrestrictedPack = true;
			RotateModel(true);
		}

		/// <summary>
		/// Rotates the single selected part by the degree box value, between 0 and 360, negated for
		/// clockwise, so 90 clockwise becomes -90. A rotation that does not fit is reported and
		/// leaves the part as it was.
		/// </summary>
		private void RotateModel(bool ccw)
		{
			double rotateDegrees = (double)ncRotateDegrees.Value;
			
			if (!ccw) 
			{
				rotateDegrees = -rotateDegrees;
			}

			commonnet.RaldezaStatusBar.ClearAll();
			if (ButtonPanelControl._buttons.Context == CommandContext.Pack)
			{
				lvPackList.Focus(); //set the focus to Prepare Page
			}
			// Selecting no part and selecting several parts give the same warning.
			if (lvPackList.SelectedIndices.Count != 1) {
				if (lvPackList.SelectedIndices.Count < 1)
				{
					commonnet.RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterPacking.SelectOneToRotate"), StatusMsgType.Warning);
				}
				else
				{
					commonnet.RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterPacking.SelectOneToRotate"), StatusMsgType.Warning);
				}
			} else {
				ListViewItem lvi = lvPackList.SelectedItems[0];
				string modelNumber = lvi.SubItems[0].Text;
				// clockwise is negative
				if (!_pm.doRotateModel(modelNumber, rotateDegrees)) 
				{
					RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterPacking.CouldNotFitRotate"), StatusMsgType.Warning);
				} 
				else 
				{
					int modelNo = Int32.Parse(modelNumber);
					packingGridControl1.removeModelFromGrid(modelNo);
					
					OverlapAllWithWaitCursor();
					redrawPack();
					selectGridNode();
					_pm.resetListPck();
					selectGridNode();
				}
			}
		}

		/// <summary>
		/// Shows the cumulative build time as hours and minutes, plus the part and support volume
		/// in display units.
		/// </summary>
		private void updateTimeEstimate()
		{
			double _cumulativePartVolume;
			string unitString;


			//cumulative time
			TimeSpan ts = new TimeSpan(0, 0, (int)(_pm.CumulativeBuildTime));
			TimeSpan ts1 = new TimeSpan(0, 0, 30);
			// Adding 30 seconds rounds to the nearest minute when the seconds are dropped. For
			// example, 3,695 s (1:01:35) becomes 3,725 s and is shown as 1:02.
			ts = ts.Add(ts1);

			// Hours are not capped at 24, so a 30-hour build shows as 30:00.
			int hours = (int)ts.TotalSeconds / 3600;
			string timeSeparator = CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;
			// Hours take at least one digit and minutes two, joined by the current culture's time
			// separator.
			lcTimeEstimate.Text = String.Format("{0:D1}{1}{2:D2}", hours, timeSeparator, ts.Minutes);
			

			//cumulative volume
			_cumulativePartVolume = _displayUnits.VolumeToDisplayUnits(_pm.CumulativePartVolume);
			double _cumulativeSupportVolume;

			_cumulativeSupportVolume = _displayUnits.VolumeToDisplayUnits(_pm.CumulativeSupportVolume);
			unitString = _displayUnits.CubicVolumeUnits;
			// N2 formats the volumes with two decimals and the current culture's group and decimal
			// marks.
			lbPartVolume.Text = _cumulativePartVolume.ToString("N2") + " " + unitString;
			lbSupportVolume.Text = _cumulativeSupportVolume.ToString("N2") +" " + unitString;
		}

		/// <summary>
		/// Writes a pack name built from a path's base name and an optional prefix. For example,
		/// "Gear.cmb.gz" with the PACK prefix becomes "Pack_Gear", and "Lock_Gear.cmb" with the
		/// PACK prefix becomes "Pack_Lock_Gear".
		/// </summary>
		private void setPackNameText(String fullPath, ePackPrefix ePrefix)
		{
			const bool ON = true;
            StringBuilder packName = new StringBuilder(200);
			String baseName;
            // Once the user has typed a name, program updates never overwrite it until
            // resetPackVariables or a save clears _manualPackName.
            if (_manualPackName == ON)
				return;

			// This flag makes the TextChanged handler treat the next change as coming from the
			// program, not as a manual edit.
			_packNameFromProgram = true;

			//Extract pack name
			baseName = Path.GetFileName(fullPath);
			if (baseName.EndsWith(".gz", true, CultureInfo.InvariantCulture))
			{
				baseName = Path.GetFileNameWithoutExtension(baseName);
			}
			if (baseName.EndsWith(".cmb", true, CultureInfo.InvariantCulture))
			{
				baseName = Path.GetFileNameWithoutExtension(baseName);
			}
			if ((_mapPrefixes.ContainsKey(ePrefix)) && (ePrefix != ePackPrefix.PACK_PREFIX_NONE) )
			{
                object prefixObj = _mapPrefixes[ePrefix];
				if (prefixObj != null)
				{
					String prefix = prefixObj.ToString();
					// The prefix is not added twice: a name that already starts with "Pack_" keeps
					// a single prefix.
					if (String.Compare(prefix, 0, baseName, 0, prefix.Length) != 0)
					{
						packName.Append(prefix);
					}
				}
			}
			packName.Append(baseName);
			tbPackName.Text = packName.ToString();
			// ValidateChildren runs tbPackName_Validating, which validates the new name and stores
			// it in _pm.PackName.
			ValidateChildren();
		}

		/// <summary>
		/// A change started by the list itself is pushed to the grid; while the grid is driving the
		/// selection, the source is GRID and nothing is sent back.
		/// </summary>
		private void lvPackList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
            if (_selectionSource == SELECTION_FROM_NEITHER)
            {
                _selectionSource = SELECTION_FROM_LIST;
            }

			if (_selectionSource == SELECTION_FROM_LIST)
			{
				selectGridNode();
			}
		}

		private void selectGridNode()
		{
			// The source is set to the list while node selection is pushed to the grid, so grid
			// selection events do not write back into the list during the update.
			_updatePackedList = false;
			_selectionSource = SELECTION_FROM_LIST;
			foreach (ListViewItem lvi in lvPackList.Items)
			{
				string modelNumber = lvi.SubItems[0].Text;
				packingGridControl1.selectGridNode(modelNumber, lvi.Selected);
			}
			if (_selectionSource == SELECTION_FROM_LIST)
			{
				_selectionSource = SELECTION_FROM_NEITHER;
			}
		}

		/// <summary>
		/// Removes the tower, deleting its file unless it is shared, works out the tower type
		/// again, clears the pack, then deletes every temporary copy and empties the path list.
		/// </summary>
		private void bcClearPack_Click(object sender, System.EventArgs e)
		{
			commonnet.RaldezaStatusBar.ClearAll();
			ClearSacrifice();
			UpdateTowerType();
			ClearPack();

			//Go backwards thru temp CMBs to avoid index problem with Remove()
			for (int iAry = _tmpCmbList.Count - 1; iAry >= 0; iAry--) {
				string cmbPath = _tmpCmbList[iAry] as string;
				if (System.IO.File.Exists(cmbPath))
				{
					System.IO.File.Delete(cmbPath);
				}
			}
			if (_tmpCmbList.Count > 0) {
				_tmpCmbList.Clear();
			}
		}

		/// <summary>
		/// Shows the pack options dialog. If the user accepts, it applies the gutter, print,
		/// center, confidential and lock choices, adds or removes the tower when that choice
		/// changed, and stores the overlap permission.
		/// </summary>
		private void bcPackOptions_Click(object sender, System.EventArgs e)
		{
			bool cmbLock = false;
			if (_pm._cmbList.Count > 0)
			{
				cmbLock = _pm._cmbList[0].cmbLock;
			}
			// When the first part is locked, the dialog is given "no tower" and the tower defaults
			// are not reloaded.
			PackMethods.CmbTowerType towerType = PackMethods.CmbTowerType.cmbNoSacPartPresent;
			if (!cmbLock)
			{
				_purgePartRequired = PurgePartRequired();
				towerType = PackMethods.CmbTowerType.cmbIsSacrificialPart;
				StringBuilder ret;
				ret = new StringBuilder(100); //LARGEBUF
				// The doubled braces make each name a single Tcl argument; the last argument is
				// empty.
				Module1.doInsightCmd(String.Format("sacTowerType {0} {{{1}}} {{{2}}} {{{3}}}",
					_modelerInfo.ModelerType, 
					_modelerInfo.ModelMaterialName, 
					_modelerInfo.SupportMaterialName,
					""),
					ret, ret.Capacity);
				// Only the exact reply "Purge" selects a purge tower; anything else leaves the
				// sacrificial type.
				towerType = (string.Equals(ret.ToString(), "Purge")) ? 
					CmbTowerType.cmbIsPurgePart : towerType;
				SetPurgeTowerHeightDefaults();
			}
			
			bool lockingSupported = true;
			for (int index = 0; index < _pm._cmbList.Count; index++)
			{
				// Locking is supported only if every part's file version supports it; an empty
				// pack counts as supported.
				lockingSupported &= Module1.cmbVersionSupportsLockingChar(
					_pm._cmbList[index].majorVersion, _pm._cmbList[index].minorVersion);
			}
			bool modelerSupportsLocking = _modelerInfo.SupportsLockedCMB;
			// Locking is offered only if the printer supports it and every part's file version
			// supports it.
			PackOptions pOptions = new PackOptions(_displayUnits, towerType, _purgePartRequired, modelerSupportsLocking && lockingSupported);
			pOptions.XYGutter = _gutterX;
			pOptions.AutoPrint = _autoPrint;
			pOptions.AutoCenter = _autoPackCenter;
			pOptions.IncludeSacPart = _useSacPart;
			pOptions.FullHeightSacPart = _fullHeightSacPart;
			pOptions.ForceNewTowerDefaults = _forceNewTowerDefaults;
			_pm.SetConfidentialFlagUsingCMB();
			pOptions.ConfidentialByCMB = _pm.ConfidentialFlagByCMB;
			pOptions.ConfidentialByPack = _pm.ConfidentialFlagByPack;

			pOptions.LockedPack = _pm.CmbLockFlag;
			if (_pm._cmbList.Count > 0)
			{
				pOptions.LockedCMB = _pm._cmbList[0].cmbLock;
			}
			pOptions.ModelerType = _modelerInfo.ModelerType;
			commonnet.RandDOptions rndOptions = _rndOptions;
			if (rndOptions != null)
			{
				pOptions.AllowOverlapDownload = rndOptions.AllowOverlapDownload;
			}
			else
			{
				pOptions.AllowOverlapDownload = false;
			}

			if (pOptions.ShowDialog() == DialogResult.Cancel)
			{
				commonnet.RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterPacking.PackOptionsChangeCancel"), commonnet.StatusMsgType.Normal);
			}
			else
			{
				// SetGutter and the redraw run only when the gutter changed; both gutters then
				// take the single XY value.
				if (pOptions.XYGutter != _gutterX)
				{
					String gridCmd = String.Format("SetGutter {0}", 
						pOptions.XYGutter.ToString(CultureInfo.InvariantCulture));
					Module1.doSpdqCmd(gridCmd, null, 0);
					
					OverlapAllWithWaitCursor();
					redrawPack();
					selectGridNode();
				}
				_gutterX = pOptions.XYGutter;
				_gutterY = pOptions.XYGutter;
				_pm.printerDimensions(_envelopeHeight, _envelopeWidth, _gutterX, _gutterY, _tabHeight, _tabWidth, _tabGutter);

				_autoPrint = pOptions.AutoPrint;
				_autoPackCenter = pOptions.AutoCenter;
				_pm.ConfidentialFlagByPack = pOptions.ConfidentialByPack;
				_pm.CmbLockFlag = pOptions.LockedPack;
				_forceNewTowerDefaults = pOptions.ForceNewTowerDefaults;

				// The tower is rebuilt or removed only when the include or full-height choice
				// actually changed.
				if ((pOptions.IncludeSacPart != _useSacPart)
					|| (pOptions.FullHeightSacPart != _fullHeightSacPart))
				{
					_useSacPart = pOptions.IncludeSacPart;
					_fullHeightSacPart = pOptions.FullHeightSacPart;
					UpdateTowerType();
					if (pOptions.IncludeSacPart)
					{
						doAddSacrificeCMB();
						OverlapAllWithWaitCursor();
						redrawPack();
						selectGridNode();
						_pm.resetListPck();

						this.Cursor = Cursors.Arrow;
					}
					else
					{
						ClearSacrifice();
					}
				}
				if (_rndOptions != null)
				{
					_rndOptions.SetAllowOverlapDownload(this, pOptions.AllowOverlapDownload);
				}
			}
		}

		private void bcCmbInfo_Click(object sender, System.EventArgs e)
		{
			// Shows details of the first selected part, with build modes translated by
			// mapBuildModeToDisplayString.
			if (lvPackList.SelectedIndices.Count > 0)
			{
				CmbInfoDlg cmbDlg = new CmbInfoDlg
					(_pm._cmbList[lvPackList.SelectedIndices[0]],
					_displayUnits, 
					new BuildModeStringHandler(mapBuildModeToDisplayString));
				cmbDlg.ShowDialog();
			}
		}

		/// <summary>
		/// Works out the time estimate by merging into a temporary job file with estimateOnly set.
		/// Overlap is refused unless allowed, and the outcome is reported on the status bar.
		/// </summary>
		private void bcEstimateOnly_Click(object sender, System.EventArgs e)
		{
			commonnet.RaldezaStatusBar.ClearAll();
			
			if (OverlapAllWithWaitCursor() >= 0)
			{
				commonnet.RandDOptions randDOptions = _rndOptions;
				if ((randDOptions != null) && (!randDOptions.AllowOverlapDownload))
				{
					redrawPack();
					selectGridNode();
					commonnet.RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterPacking.OverlapCMBStatus"), commonnet.StatusMsgType.Warning);
					MessageBox.Show(_rmStr.GetString("PrinterPacking.OverlapCMBMessage"), _rmStr.GetString("PrinterPacking.OverlapCMBTitle"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
					return;
				}
			}

			if (ButtonPanelControl._buttons.BlockGui(true))
			{
				try
				{
					ButtonPanelControl._buttons.cancel_Enable(true);
					
					Module1.doSpdqCmd(String.Format("set modelerType {0}", _modelerInfo.ModelerType), null, 0);
					StringBuilder tempPath = new StringBuilder(512);
					// The temporary file is named inside the engine's temp directory; the comment
					// passed below is a fixed marker, not the user's text.
					Module1.doSpdqCmd("tempFilename [file join [set ::tempFileDir] tempjob.cmb]", tempPath, tempPath.Capacity);
					PackErrorCode packStatus = (PackErrorCode)SaveAndUpdatePack(tempPath.ToString(), "estimateOnly", true, 
						false, _modelerInfo.ControllerCMBVersion);
					if (ButtonPanelControl._buttons.printCanceled())
					{
						commonnet.RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterPacking.EstimateCanceled"), commonnet.StatusMsgType.Normal);
					}
					else if (packStatus == PackErrorCode.NO_ERROR)
					{
						commonnet.RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterPacking.EstimateComplete"), commonnet.StatusMsgType.Normal);
					}
					else
					{
						commonnet.RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterPacking.EstimateFailed"), commonnet.StatusMsgType.Warning);
					}
				}
				finally
				{
					ButtonPanelControl._buttons.cancel_Enable(false);
					ButtonPanelControl._buttons.BlockGui(false);
				}
			}
		}

		/// <summary>
		/// Used by the button panel's CmbInPack event to test whether a file is already in the
		/// pack.
		/// </summary>
		private bool isPartPacked(string cmbPath)
		{
			return _pm.isPartPacked(cmbPath);
		}

		/// <summary>
		/// Makes the file name end in .cmb.gz or .cmb to match zipflag. The test ignores case, so
		/// "a.CMB" zipped becomes "a.CMB.gz", "a" zipped becomes "a.cmb.gz", and "a.cmb.gz"
		/// unzipped becomes "a.cmb".
		/// </summary>
		private string GetZipCMBExtension(bool zipflag, string filename)
		{
			string result = filename;

			if (zipflag)
			{
				if (!filename.ToLower().EndsWith(".cmb.gz"))
				{
					if (filename.ToLower().EndsWith(".cmb"))
					{
						result = filename + ".gz";
					}
					else
					{
						result = filename + ".cmb.gz";
					}
				}
			}
			else
			{
				if (!filename.ToLower().EndsWith(".cmb"))
				{
					if (filename.ToLower().EndsWith(".cmb.gz"))
					{
						// Removing the last three characters strips ".gz" from ".cmb.gz".
						result = filename.Substring(0, filename.Length - 3);
					}
					else
					{
						result = filename + ".cmb";
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Callback through which _pm reads the tower settings: whether a tower is in use, the
		/// full-height flag, and the last built height, or 0 when no tower is used.
		/// </summary>
		private void SacPartParams(ref bool useFlag, ref double towerHeight, ref bool fullHeightFlag)
		{
			useFlag = IncludeTower();
			fullHeightFlag = _fullHeightSacPart;
			if (useFlag) 
			{
                towerHeight = _sacPartHeight;
			}
			else
			{
				towerHeight = 0;
			}
		}

		/// <summary>
		/// Asks sacTowerType, using the first part's machine, materials and tip or the modeler's
		/// materials for an empty pack, whether the tower is purge or sacrificial. It then sets
		/// _towerType and copies the button panel's height setting into _towerHeight.
		/// </summary>
		private void UpdateTowerType()
		{
			bool thePurgeFlag = false;
			_purgePartRequired = PurgePartRequired();
            string towerCategory;
            if (_pm._cmbList.Count > 0)
            {
                towerCategory = string.Format("sacTowerType {0} {1} {2} {3}",
                    _pm._cmbList[0].machineType.ToString(),
                    _pm._cmbList[0].partMaterial.ToString(),
                    _pm._cmbList[0].supportMaterial.ToString(),
                    _pm._cmbList[0].partTip.ToString());
            }
            else
            {
                _purgePartRequired = PurgePartRequired();
                towerCategory = String.Format("sacTowerType {0} {{{1}}} {{{2}}} {{{3}}}",
			_modelerInfo.ModelerType, 
			_modelerInfo.ModelMaterialName, 
			_modelerInfo.SupportMaterialName,
			"");
            }
            
            StringBuilder ret = new StringBuilder(100); //LARGEBUF
			Module1.doInsightCmd(towerCategory, ret, ret.Capacity);
			if (string.Equals(ret.ToString(), "Purge"))
			{
				thePurgeFlag = true;
			}
			else
			{
				// The result of this comparison is not used; any reply other than "Purge" results
				// in a sacrificial tower.
				string.Equals(ret.ToString(), "Sacrificial");
			}
			// With neither a required purge part nor a user-selected tower, there is no tower,
			// whatever the command returned.
			if (_purgePartRequired == false && _useSacPart == false)
			{
				_towerType = CmbTowerType.cmbNoSacPartPresent;
			}
			else if (thePurgeFlag == true)
			{
				_towerType = CmbTowerType.cmbIsPurgePart;
			}
			else
			{
				_towerType = CmbTowerType.cmbIsSacrificialPart;
			}

            // An empty setting leaves _towerHeight unchanged, and any value other than "none" or
            // "full" counts as "support".
            string sacsac = ButtonPanelControl._buttons.CL_TowerHeight.ToString();
            if (sacsac != "")
			{
                if (sacsac == "none")
				{
					_towerHeight = cmbTowerHeight.cmbTowerHghtNone;
				}
                else if (sacsac == "full")
				{
					_towerHeight = cmbTowerHeight.cmbTowerFull;
				}
				else //support
				{
					_towerHeight = cmbTowerHeight.cmbTowerLastSwap;
				}
			}					    
		}

		/// <summary>
		/// Asks isPurgePartRequired for the first part, or for the modeler's materials with tip
		/// "None" when the pack is empty. Only the reply "true" counts, and _rndOptions must
		/// already be imported because it is read here.
		/// </summary>
		private bool PurgePartRequired()
		{
			string thePurgeFlag;
            string towerCategory;
            if (_pm._cmbList.Count > 0)
            {
                towerCategory = string.Format("isPurgePartRequired {0} {1} {2} {3}",
                    _pm._cmbList[0].machineType.ToString(),
                    _pm._cmbList[0].partMaterial.ToString(),
                    _pm._cmbList[0].supportMaterial.ToString(),
                    _pm._cmbList[0].partTip.ToString());
            }
            else
            {
                towerCategory = String.Format("isPurgePartRequired {0} {{{1}}} {{{2}}} {{{3}}}",
			        _modelerInfo.ModelerType, 
			        _modelerInfo.ModelMaterialName, 
                    _modelerInfo.SupportMaterialName,
                    "None");
            }
            
            StringBuilder ret = new StringBuilder(40);
			Module1.doInsightCmd(towerCategory, ret, ret.Capacity);
			thePurgeFlag = ret.ToString();

			if (string.Equals(thePurgeFlag, "true"))
			{
				// A purge part counts as required only when the options do not allow running
				// without one.
				if (!_rndOptions.AllowNoneRequiredTower)
				{
				   return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Reloads the tower choice from the modeler's sacTowerHeightDefault reply, lets the button
		/// panel setting override it, and then works out the tower type again.
		/// </summary>
		private void SetPurgeTowerHeightDefaults()
		{
			const bool RETAIN_EXISTING = false;

			// Tower defaults are reset only while no locked part is loaded, the force flag is set,
			// and the pack holds at most one part.
			if (_pm._cmbList.Count > 0 && _pm._cmbList[0].cmbLock)
			{
				return;
			}
			
			if (_forceNewTowerDefaults == RETAIN_EXISTING)
			{
				return;
			}
			if (_pm._cmbList.Count > 1)
			{
				return;
			}
			

			string towerCategory;
			StringBuilder ret;
            if (_pm._cmbList.Count > 0)
            {
                // With one part, the engine is first set to that part's machine, materials and
                // slice height, so the default is read for them.
                confirmMaterialConfig(_pm._cmbList[0].machineType.ToString(), 
                    _pm._cmbList[0].partMaterial.ToString(), 
                    _pm._cmbList[0].supportMaterial.ToString(),
                    _pm._cmbList[0].sliceHeight);
                towerCategory = string.Format("sacTowerHeightDefault {0} {1} {2} {3} {4}",
                    _pm._cmbList[0].machineType.ToString(),
                    _pm._cmbList[0].partMaterial.ToString(),
                    _pm._cmbList[0].supportMaterial.ToString(),
                    _pm._cmbList[0].partBuildStyle.ToString(),
                    _pm._cmbList[0].partTip.ToString());
            }
            else
            {
                towerCategory = String.Format("sacTowerHeightDefault {0} {{{1}}} {{{2}}} {{{3}}} {{{4}}}",
                    _modelerInfo.ModelerType, 
			_modelerInfo.ModelMaterialName, 
			_modelerInfo.SupportMaterialName,
			"none",
			"None");
                // With an empty pack the material setup is not confirmed, but the purge-tower
                // support flag is still reloaded.
                setSupportOnEveryLayerOfPurgeTower();
            }
            
			ret = new StringBuilder(100);
			Module1.doInsightCmd(towerCategory, ret, ret.Capacity);
			// "Support Top" gives a tower up to the support, "Full Height" a full tower, and any
			// other reply no tower.
			if (string.Equals(ret.ToString(), "Support Top"))
			{
				_fullHeightSacPart = false;
				_useSacPart = true;
			}
			else if (string.Equals(ret.ToString(), "Full Height"))
			{
				_fullHeightSacPart = true;
				_useSacPart = true;
			}
			else
			{
				_fullHeightSacPart = false;
				_useSacPart = false;
			}

            // A non-empty button-panel tower height setting overrides the default just read.
            string sacsac = ButtonPanelControl._buttons.CL_TowerHeight.ToString();
            if (sacsac != "")
			{
                if (sacsac == "none")
				{
					_fullHeightSacPart = false;
					_useSacPart = false;
				}
                else if (sacsac == "full")
				{
					_fullHeightSacPart = true;
					_useSacPart = true;
				}
				else //support
				{
					_fullHeightSacPart = false;
					_useSacPart = true;
				}
			}					    
			UpdateTowerType();
		}

		private bool IncludeTower()
		{
			// Any tower type other than "no sac part present" counts as having a tower.
			return (_towerType == CmbTowerType.cmbNoSacPartPresent) ? false : true;
		}

		/// <summary>
		/// Get and set the type of tower -- none, sacrificial, or purge.
		/// </summary>
        public PackMethods.CmbTowerType TowerType
		{
			set 
			{
				// The setter only stores the value; no tower is added or removed.
				_towerType = value;
			}
			get
			{
				return _towerType;
			}
		}

		/// <summary>
		/// Get and set the height of the tower to be added to the packing.
		/// </summary>
		public cmbTowerHeight TowerHeight
		{
			set 
			{
				_towerHeight = value;
			}
			get
			{
				return _towerHeight;
			}
		}

		private delegate void ModelerTypeChangeHandlerDelegate(object subj, object owner);

		/// <summary>
		/// Shows the envelope width and height in display units, with two decimals from the "F"
		/// format in the current culture.
		/// </summary>
		private void UpdateEnvelopeSize()
		{
			if (this.InvokeRequired)
			{
				Invoke(new UpdateEnvelopeSizeDelegate(UpdateEnvelopeSize));
				return;
			}

			String value = "";
			StringBuilder ret = new StringBuilder(100);
			
			// Like buildLimit, the reply is a Tcl list whose first two tokens are read as width
			// and height.
			Module1.doInsightCmd("set $::modelerType:envelope", ret, ret.Capacity);

			int next_index,arrayIndex=0;
			String[] splitArray=new String[3];

			StringBuilder token = new StringBuilder(100);
			if ((next_index=InsightUtil.GetNextTclToken(ret.ToString(),0,ref token))>= 0) 
			{
				while (arrayIndex<3) 
				{
					splitArray[arrayIndex++]=token.ToString();
					if ((next_index=InsightUtil.GetNextTclToken(ret.ToString(),next_index,ref token))<0) 
						break;
				}
			}
			
			// Envelope sizes are parsed with the invariant culture because the reply always uses
			// '.' decimals.
			double envelopeWidth = double.Parse(splitArray[0], CultureInfo.InvariantCulture);
			double envelopeHeight = double.Parse(splitArray[1], CultureInfo.InvariantCulture);
			envelopeWidth = _displayUnits.LengthToDisplayUnits(envelopeWidth);
			envelopeHeight = _displayUnits.LengthToDisplayUnits(envelopeHeight);
			// _displayUnits is dereferenced before this null check, so the check only chooses the
			// unit label.
			if (_displayUnits != null)
			{
				if (_displayUnits.Units.Equals("inches"))
					value = _rmStr.GetString("UnitStringIn");
				else
					value = _rmStr.GetString("UnitStringMm");
			}
			xEnvSize.Text = string.Format("{0:F} {1}", envelopeWidth, value);
			yEnvSize.Text = string.Format("{0:F} {1}", envelopeHeight, value);
		}

		private delegate void UpdateEnvelopeSizeDelegate();
		#endregion

		public List<CmbInfo> GetCmbList()
		{
			// Returns _pm's own list, not a copy, so changes made by callers change the pack.
			return _pm._cmbList;
		}

		/// <summary>
		/// Returns the first item whose first column equals sText exactly (ordinal comparison), or
		/// null.
		/// </summary>
		public ListViewItem FindInListView(ListView lv, string sText)
		{
			ListViewItem lvi = null;
			
			foreach (ListViewItem li in lv.Items)
			{
				if (String.Equals(li.SubItems[0].Text, sText))
				{
					lvi = li;
					break;
				}
			}
			return lvi;
		}

		/// <summary>
		/// Passes the name through ValidateFileName.GetValidName, which edits the builder in place,
		/// and returns the edited text.
		/// </summary>
		private string ValidateCmbName(string cmbName)
		{
			StringBuilder cmbFile = new StringBuilder();
			String cmbToValidate = cmbName.ToString();

			try
			{
				_packNameFromProgram = true;
				cmbFile.Append(cmbToValidate);
				// A return of 1 from the name validator means the name was shortened, and the user
				// is warned.
				int cvFilename = (int)ValidateFileName.GetValidName(cmbFile);
				if (cvFilename == 1)
				{
					RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterPacking.TruncatedName"), StatusMsgType.Warning);
				}

			}
			finally
			{
				// The flag is cleared even when validation throws, so later edits are not mistaken
				// for program changes.
				_packNameFromProgram = false;
			}
			return cmbFile.ToString();
		}

		/// <summary>
		/// A non-empty name is validated and saved as _pm's pack name; an empty name leaves
		/// _pm.PackName unchanged.
		/// </summary>
		private void tbPackName_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (tbPackName.Text.Length >= 1)
			{
				tbPackName.Text = ValidateCmbName(tbPackName.Text);
				_pm.PackName = tbPackName.Text;
			}
		}

		private void tbPackName_TextChanged(object sender, System.EventArgs e)
		{
			// A text change made while the flag is clear counts as a user edit and pins the name
			// against program updates.
			if (!_packNameFromProgram)
			{
				_manualPackName = true;
			}
			// The flag covers one text change only and is reset after each change.
			_packNameFromProgram = false;
		}

		/// <summary>
		/// Builds a message for a pack error and shows it in one stop dialog; NO_ERROR shows
		/// nothing. PACKING_INTERSECT, and codes with no case, still show the dialog with only the
		/// title.
		/// </summary>
		private void reportPackErrors(PackCompatInfo packInfo)
		{
			if (packInfo.PackStatus != PackErrorCode.NO_ERROR)
			{
				StringWriter swErrors = new StringWriter();
				string boxTitle = _rmStr.GetString("PrinterPacking.CouldNotAddCMBTitle");
				string units;
				if (_displayUnits.Units.Equals("inches"))
				{
					units = _rmStr.GetString("UnitStringIn");
				}
				else
				{
					units = _rmStr.GetString("UnitStringMm");
				}
				switch (packInfo.PackStatus)
				{
					case PackErrorCode.MISSING_CMB:
						swErrors.WriteLine(_rmStr.GetString("PrinterPacking.MissingCMB"));
						break;
					case PackErrorCode.PRODUCT_TYPE_INCOMPATIBLE:
						swErrors.WriteLine(_rmApp.GetString("PrinterPacking.TypeIncompatible"));
						swErrors.WriteLine();
						swErrors.WriteLine(_rmApp.GetString("PrinterPacking.PrinterType"), 
							Modeler.DisplayTypeFromInternalMType(packInfo.ModelerPrereq));
						swErrors.WriteLine(_rmApp.GetString("PrinterPacking.PrinterTypeCMB"), 
							Modeler.DisplayTypeFromInternalMType(packInfo.CMBActual));
						break;
					case PackErrorCode.PRODUCT_TYPE_MATERIAL_INCOMPATIBLE:
						swErrors.WriteLine(_rmStr.GetString("PrinterPacking.ModelMatlNotAvailable"));
						swErrors.WriteLine();
						swErrors.WriteLine(_rmStr.GetString("PrinterPacking.ModelMatlSystem"), packInfo.ModelerPrereq);
						swErrors.WriteLine(_rmStr.GetString("PrinterPacking.ModelMatlCMB"), packInfo.CMBActual);
						break;
					case PackErrorCode.LAYER_THICKNESS_INCOMPATIBLE:
						// Thicknesses are shown with three decimals in display units, so 0.254 is
						// shown as "0.254".
						const int SIG_DIGITS=3;
						String requiredThick;
						String usedThick;
						double reqVal = double.Parse(packInfo.CMBPrereq, CultureInfo.InvariantCulture);
						double actVal = double.Parse(packInfo.CMBActual, CultureInfo.InvariantCulture);
						swErrors.WriteLine(_rmStr.GetString("PrinterPacking.LayerIncompatible"));
						swErrors.WriteLine();
						{
							double tmp = _displayUnits.LengthToDisplayUnits(reqVal);
							requiredThick = tmp.ToString("f" + SIG_DIGITS);
							swErrors.WriteLine(_rmStr.GetString("PrinterPacking.LayerPack"), requiredThick, units);
						}
						{
							double tmp = _displayUnits.LengthToDisplayUnits(actVal);
							usedThick = tmp.ToString("f" + SIG_DIGITS);
							swErrors.WriteLine(_rmStr.GetString("PrinterPacking.LayerCMB"), usedThick, units);
						}
						break;
					case PackErrorCode.MATERIAL_INCOMPATIBLE:
						swErrors.WriteLine(_rmStr.GetString("PrinterPacking.ModelMatlNotCompatible"));
						swErrors.WriteLine();
						swErrors.WriteLine(_rmStr.GetString("PrinterPacking.ModelMatlPack"), packInfo.CMBPrereq);
						swErrors.WriteLine(_rmStr.GetString("PrinterPacking.ModelMatlCMB"), packInfo.CMBActual);
						break;
					case PackErrorCode.SUPPORT_MATERIAL_INCOMPATIBLE:
						swErrors.WriteLine(_rmStr.GetString("PrinterPacking.SupportMatIncompatible"));
						swErrors.WriteLine();
						swErrors.WriteLine(_rmStr.GetString("PrinterPacking.SupportMatlPack"), packInfo.CMBPrereq);
						swErrors.WriteLine(_rmStr.GetString("PrinterPacking.SupportMatlCMB"), packInfo.CMBActual);
						break;
					case PackErrorCode.PART_TIP_INCOMPATIBLE:
						swErrors.WriteLine(_rmStr.GetString("PrinterPacking.PartTipIncompatible"));
						swErrors.WriteLine();
						swErrors.WriteLine(_rmStr.GetString("PrinterPacking.PartTipPack"), packInfo.CMBPrereq);
						swErrors.WriteLine(_rmStr.GetString("PrinterPacking.PartTipCMB"), packInfo.CMBActual);
						break;
					case PackErrorCode.SUPPORT_TIP_INCOMPATIBLE:
						swErrors.WriteLine(_rmStr.GetString("PrinterPacking.SupportTipIncompatible"));
						swErrors.WriteLine();
						swErrors.WriteLine(_rmStr.GetString("PrinterPacking.SupportTipPack"), packInfo.CMBPrereq);
						swErrors.WriteLine(_rmStr.GetString("PrinterPacking.SupportTipCMB"), packInfo.CMBActual);
						break;
					case PackErrorCode.BUILD_LMODE_INCOMPATIBLE:
						swErrors.WriteLine(_rmStr.GetString("PrinterPacking.BuildModeIncompatible"));
						swErrors.WriteLine();
						String modePackList = mapBuildModeToDisplayString(packInfo.CMBPrereq);
						swErrors.WriteLine(_rmStr.GetString("PrinterPacking.BuildModePack"), modePackList);
						String modeCMBList = mapBuildModeToDisplayString(packInfo.CMBActual);
						swErrors.WriteLine(_rmStr.GetString("PrinterPacking.BuildModeCMB"), modeCMBList);
						break;
					case PackErrorCode.BUILD_STYLE_INCOMPATIBLE:
						swErrors.WriteLine(_rmStr.GetString("PrinterPacking.BuildStyleIncompatible"));
						swErrors.WriteLine();
						swErrors.WriteLine(_rmStr.GetString("PrinterPacking.BuildStylePack"), packInfo.CMBPrereq);
						swErrors.WriteLine(_rmStr.GetString("PrinterPacking.BuildStyleCMB"), packInfo.CMBActual);
						break;

					case PackErrorCode.OVERLAPS_PACKING_AREA:
					case PackErrorCode.OVERLAPS_PACKING_VARIABLE_WIDTH:
						swErrors.WriteLine(_rmStr.GetString("PrinterPacking.CMBNotFitTitle"));
						swErrors.WriteLine();
						{	// If variable width, the reported dimensions are based on default width.
							double userValSize;
							// Part sizes are added to the message only when the status marks a
							// size mismatch.
							if (packInfo.CMBMismatch == true)
							{
								userValSize = _displayUnits.LengthToDisplayUnits(packInfo.CmbXSize);
								swErrors.Write(_rmStr.GetString("PrinterPacking.CMBSizeTitle"));
								swErrors.Write(_rmStr.GetString("PrinterPacking.CMBSizeX"), userValSize.ToString("f3"), units);
								swErrors.Write("   ");
								userValSize = _displayUnits.LengthToDisplayUnits(packInfo.CmbYSize);
								swErrors.WriteLine(_rmStr.GetString("PrinterPacking.CMBSizeY"), userValSize.ToString("f3"), units);
							}
						}
						break;
					case PackErrorCode.OLDER_INCOMPATIBLE:
						swErrors.WriteLine(_rmStr.GetString("PrinterPacking.PriorVersionMsg"), packInfo.CMBActual);
						break;
					case PackErrorCode.SEND_REJECTED:
						boxTitle = _rmApp.GetString("PrinterPacking.PrintFailed");
						swErrors.WriteLine(_rmApp.GetString("PrinterPacking.UnableToConnectMsg"));
						break;
					case PackErrorCode.SEND_FAILED:
						boxTitle = _rmApp.GetString("PrinterPacking.PrintFailed");
						
						swErrors.WriteLine(_rmApp.GetString("PrinterPacking.PrintDownloadFailed"));
						break;
					case PackErrorCode.ABOVE_ENVELOPE:
					case PackErrorCode.BELOW_ENVELOPE:
					case PackErrorCode.LEFT_OF_ENVELOPE:
					case PackErrorCode.RIGHT_OF_ENVELOPE:
					case PackErrorCode.OUTSIDE_ENVELOPE:
						boxTitle = _rmApp.GetString("PrinterPacking.PrintFailed");
						swErrors.WriteLine(_rmApp.GetString("PrinterPacking.CMBOutsideEnvelope"));
						if (packInfo.CMBMismatch == true)
						{
							swErrors.WriteLine();
							{	// If variable width, the reported dimensions are based on default width.
								double userValSize;
								if (packInfo.PackStatus == PackErrorCode.ABOVE_ENVELOPE)
								{
									userValSize = _displayUnits.LengthToDisplayUnits(packInfo.CmbXSize);
									swErrors.Write(_rmStr.GetString("PrinterPacking.CMBSizeTitle"));
									swErrors.Write(_rmStr.GetString("PrinterPacking.CMBSizeX"), userValSize.ToString("f3"), units);
									swErrors.Write("   ");
									userValSize = _displayUnits.LengthToDisplayUnits(packInfo.CmbYSize);
									swErrors.WriteLine(_rmStr.GetString("PrinterPacking.CMBSizeY"), userValSize.ToString("f3"), units);
								}
								else if (packInfo.PackStatus == PackErrorCode.RIGHT_OF_ENVELOPE || packInfo.PackStatus == PackErrorCode.BELOW_ENVELOPE)
								{
									userValSize = _displayUnits.LengthToDisplayUnits(packInfo.CmbXSize);
									swErrors.Write(_rmApp.GetString("PrinterPacking.CMBXOutsideOfEnvelope"), 
										userValSize.ToString("f3"), _displayUnits.Units);
								}
								else if (packInfo.PackStatus == PackErrorCode.OUTSIDE_ENVELOPE || packInfo.PackStatus == PackErrorCode.LEFT_OF_ENVELOPE)
								{
									userValSize = _displayUnits.LengthToDisplayUnits(packInfo.CmbYSize);
									swErrors.Write(_rmApp.GetString("PrinterPacking.CMBYOutsideOfEnvelope"), 
										userValSize.ToString("f3"), _displayUnits.Units);
								}
							}
						}
						break;
					case PackErrorCode.PRINT_CANCELED:
						boxTitle = _rmApp.GetString("PrinterPacking.PrintCanceledTitle");
						swErrors.WriteLine(_rmApp.GetString("PrinterPacking.PrintCanceledMsg"));
						break;
					case PackErrorCode.PACKING_INTERSECT:
						break;
					case PackErrorCode.VARIABLE_HEIGHT_MAX:
						swErrors.WriteLine(_rmStr.GetString("PrinterPacking.MaxCountLimit"), (object)packInfo.ModelerPrereq);
						break;

					case PackErrorCode.COMPATIBLE_VERSION_TOO_OLD:
						swErrors.WriteLine(_rmStr.GetString("PrinterPacking.IncompatibleCMBVersion"));
						break;

					case PackErrorCode.NO_CMB_FILE_OPEN:
						swErrors.WriteLine(_rmStr.GetString("PrinterPacking.ReadCMBFailed"));
						break;
					case PackErrorCode.FILE_MOD_TIME_WRONG:
						boxTitle = _rmApp.GetString("PrinterPacking.PrintFailed");
						swErrors.WriteLine(_rmStr.GetString("PrinterPacking.FileTimeModification"));
						break;
					case PackErrorCode.ADD_LOCK_CMB_TO_PACK:
						swErrors.WriteLine(_rmStr.GetString("PrinterPacking.AddLockCmbToPack"));
						break;
					case PackErrorCode.ADD_CMB_TO_LOCKED_PACK:
						swErrors.WriteLine(_rmStr.GetString("PrinterPacking.AddCmbToLockedPack"));
						break;
					case PackErrorCode.Z_SHRINK_INCOMPATIBLE:
						// Z shrink values are shown with four decimals in display units.
						double zShrinkASValue = double.Parse(packInfo.CMBPrereq, CultureInfo.InvariantCulture);
						double zShrinkPCMBValue = double.Parse(packInfo.CMBActual, CultureInfo.InvariantCulture);
						swErrors.WriteLine(_rmStr.GetString("PrinterPacking.zShrinkIncompatible"));
						swErrors.WriteLine();
						{
							double tmp = _displayUnits.LengthToDisplayUnits(zShrinkASValue);
							string tubeWallThickness = tmp.ToString("f4");
							swErrors.WriteLine(_rmStr.GetString("PrinterPacking.zShrinkPack"), tubeWallThickness, units);
						}
						{
							double tmp = _displayUnits.LengthToDisplayUnits(zShrinkPCMBValue);
							string tubeWallThickness = tmp.ToString("f4");
							swErrors.WriteLine(_rmStr.GetString("PrinterPacking.zShrinkCMB"), tubeWallThickness, units);
						}
						break;
					case PackErrorCode.SLICER_STYLE_INCOMPATIBLE:
						swErrors.WriteLine(_rmStr.GetString("PrinterPacking.SlicerStyleIncompatible"));
						swErrors.WriteLine();
						swErrors.WriteLine(_rmStr.GetString("PrinterPacking.SlicerStylePack"), packInfo.CMBPrereq);
						swErrors.WriteLine(_rmStr.GetString("PrinterPacking.SlicerStyleCMB"), packInfo.CMBActual);
						break;
					case PackErrorCode.SLICER_STYLES_BOTH_ADAPTIVE:
						swErrors.WriteLine(_rmStr.GetString("PrinterPacking.SlicerStylesBothAdaptive"));
						break;
				}				
				String both_msgs = swErrors.ToString();
				commonnet.RaldezaStatusBar.ClearAll();
				MessageBox.Show(both_msgs, boxTitle, MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
		}

		/// <summary>
		/// Maps a build-mode code to display text. "bri" and "brick" share one text, as do "draft"
		/// and "hsdraft", and any unknown code gives the "none" text.
		/// </summary>
		private string mapBuildModeToDisplayString(string buildMode)
		{
			string retMode;
			if(buildMode.Equals("fine"))
				retMode = _rmStr.GetString("PrinterPacking.BuildModeFine");
			else if(buildMode.Equals("bri") || buildMode.Equals("brick"))
				retMode = _rmStr.GetString("PrinterPacking.BuildModeBrick");
			else if(buildMode.Equals("brs"))
				retMode = _rmStr.GetString("PrinterPacking.BuildModeFineBrick");
			else if (buildMode.Equals("draft"))
				retMode = _rmStr.GetString("PrinterPacking.BuildModeDraft");
			else if (buildMode.Equals("hsdraft"))
				retMode = _rmStr.GetString("PrinterPacking.BuildModeDraft");
			else if (buildMode.Equals("normal"))
				retMode = _rmStr.GetString("PrinterPacking.BuildModeNormal");
			else if (buildMode.Equals("thinwall"))
				retMode = _rmStr.GetString("PrinterPacking.BuildModeThinwall");
			else
				retMode = _rmStr.GetString("PrinterPacking.BuildModeNone");

			return retMode;
		}

		/// <summary>
		/// Copies the grid selection into the list, working from the last grid selection to the
		/// first. IDs missing from the list are skipped.
		/// </summary>
		private void selectedPartsChanged(ArrayList gridSelections)
		{
			// While the grid selection is copied into the list, the list's change handler must not
			// push the selection back to the grid.
			_selectionSource = SELECTION_FROM_GRID;
			lvPackList.SelectedItems.Clear();

            int iAry = gridSelections.Count - 1;
			if (iAry >= 0)
			{
				do
				{
					if (ButtonPanelControl._buttons.Context == CommandContext.Pack)
					{
						lvPackList.Focus(); //set the focus to Prepare Page
					}
                    ListViewItem lvwItem = FindInListView(lvPackList, gridSelections[iAry].ToString());
					if (lvwItem != null)
					{
						lvwItem.Selected = true;
					}
					iAry--;
				}
				while (iAry >= 0);
			}
			_selectionSource = SELECTION_FROM_NEITHER;
		}

		/// <summary>
		/// Applies a drag of the selected parts. It sends one MoveCmb command per selected model
		/// with the tray offset, shifts the stored boxes by the same amount, then rechecks overlap
		/// and redraws. For example, a 60-pixel drag in X at factor 20 moves 3.0 units.
		/// </summary>
		private void selectedPartsMoved(PointF displace)
		{
			List<string> selectedModelNumbers = new List<string>();
			float dragX;
			float dragY;

			commonnet.RaldezaStatusBar.ClearAll();
			this.Cursor = Cursors.WaitCursor;
			_pm.Shift = false;
			if (Module1.isModelerHorizontalClassChar(_modelerInfo.ModelerType) == false && (_pm.CmbLockFlag != true))
			{
				double xWorldOffset = displace.X/_sizingFactor;
				dragX = (float)xWorldOffset;
				// Screen Y is inverted to get tray Y, so dragging up moves parts toward higher Y.
				// For example, a -40 pixel drag at a factor of 20 gives +2.0.
				double yWorldOffset = (double)(-displace.Y)/_sizingFactor;
				dragY = (float)yWorldOffset;
			}
			else
			{
				// Horizontal-class and locked packs cannot be moved, so the offsets are zero, but
				// the move commands and redraw still run.
				dragX = 0;
				dragY = 0;
			}

			foreach (ListViewItem lvi in lvPackList.SelectedItems) {
				selectedModelNumbers.Add(lvi.SubItems[0].Text);
			}

			for (int index = 0; index < selectedModelNumbers.Count; index++)
			{
				StringBuilder cmd = new StringBuilder();
				StringBuilder sb = new StringBuilder(200); //LARGEBUF
				cmd.AppendFormat("MoveCmb {0} {1} {2}", selectedModelNumbers[index], 
					dragX.ToString(CultureInfo.InvariantCulture), dragY.ToString(CultureInfo.InvariantCulture));
				Module1.doSpdqCmd(cmd.ToString(),sb,sb.Capacity);
			}

			moveCmbBBoxes(dragX, dragY);
			OverlapAllWithWaitCursor();

			redrawPack();

			selectGridNode();
			_pm.resetListPck();
			this.Cursor = Cursors.Arrow;
			
		}

		/// <summary>
		/// Answers the grid's request for the first list row's model number, or an empty string if
		/// the list is empty. When a tower is present it is at index 0, so this is the tower's ID.
		/// </summary>
		private string firstPartID()
		{
			string firstID = "";
			if (lvPackList.Items.Count > 0)
			{
				firstID = lvPackList.Items[0].SubItems[0].Text;
			}
			return firstID;
		}

		/// <summary>
		/// Every paint pushes the list selection to the grid again.
		/// </summary>
		private void gbcPackPreview_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			const bool FIRST_PAINT = true;
			if (_firstPaint == FIRST_PAINT)
			{
				_firstPaint = false;
				rescalePackWindow(false);
			}
			selectGridNode();
		}

		/// <summary>
		/// Shifts each selected part's XY box by the drag offset and keeps its size and Z range.
		/// For example, (1,1)-(3,2) moved by (0.5, -1) becomes (1.5,0)-(3.5,1).
		/// </summary>
		private void moveCmbBBoxes(float dragX, float dragY)
		{
            double[,] oldbox;
            double[,] newbox;
            double packW,packH;

			foreach (ListViewItem lvi in lvPackList.SelectedItems) 
			{
				int index = lvi.Index;
				oldbox = _pm.BBoxAt(index);
				newbox = new double[2,3];
				packW = oldbox[1,0]-oldbox[0,0];
				packH = oldbox[1,1]-oldbox[0,1];
				newbox[0,0] = oldbox[0,0] + dragX;
				newbox[0,1] = oldbox[0,1] + dragY;
				newbox[1,0] = newbox[0,0] + packW;
				newbox[1,1] = newbox[0,1] + packH; 
				newbox[0,2] = oldbox[0,2];
				newbox[1,2] = oldbox[1,2];
				_pm.SetBBoxAt(index, newbox);
			}
		}
		/// <summary>
		/// Rotates clockwise, so the degree value is negated, with packing unrestricted as for the
		/// other rotate buttons.
		/// </summary>
		private void bcRotateModelCW_Click(object sender, System.EventArgs e)
		{
			_pm.UnrestrictedPack = true;
			RotateModel(false);
		}

		/// <summary>
		/// For example, program text "X" and user text "hello" give "X!!!!!hello".
		/// </summary>
		private String buildCmbComment()
		{
			StringBuilder sb = new StringBuilder();
			// Program comment and user comment are joined with "!!!!!", the separator that
			// parseCmbComment and addModelToGui split on.
			sb.AppendFormat("{0}!!!!!{1}", _prgCmbComment, cmbComment.Text.ToString());
			return sb.ToString();
		}

/* The program's part of the CMB file comment is stored in _prgCmbComment, 
 * and the user's part is stored in _initialUserComment.  The two parts are
 * separated in the CMB file comment by "!!!!!".
 */
		private void parseCmbComment(string cmbFileComment)
		{
			int breaker;
			string commentBreaker = "!!!!!";
			// Only the first separator splits the comment; later separators stay inside the user
			// part.
			breaker = cmbFileComment.IndexOf(commentBreaker);
			if (breaker < 0)
			{
				// With no separator, the whole comment is copied into both parts.
				_prgCmbComment = String.Copy(cmbFileComment);
				_initialUserComment = String.Copy(cmbFileComment);
			}
			else
			{
				_prgCmbComment = cmbFileComment.Substring(0, breaker);
				int newChars = cmbFileComment.Length - breaker - commentBreaker.Length;
				// Everything after the separator is the user comment. For example, "prog!!!!!hi"
				// gives "prog" and "hi".
				_initialUserComment = cmbFileComment.Substring((commentBreaker.Length + breaker), newChars);
			}
		}

		/// <summary>
		/// Compares the user comment with the one loaded from the first part, using a
		/// culture-sensitive comparison.
		/// </summary>
		private bool userCommentChanged()
		{
			bool hasChanged = false;
			// Any change to the user comment also resets the program comment to this application's
			// text, so the merged file records which application wrote it.
			if (String.Compare(_initialUserComment, cmbComment.Text.ToString()) != 0)
			{
                if (RaldezaUtil.GetApplicationID() == ApplicationID.Designjet3DBrowser)
				{
					_prgCmbComment = _rmApp.GetString("PrinterPacking.FileWrittenByDesignjet");
				}
                else if (RaldezaUtil.GetApplicationID() != ApplicationID.Melmedex)
				{
					_prgCmbComment = _rmApp.GetString("PrinterPacking.FileWrittenBy");
				}
				else
				{
					_prgCmbComment = "";
				} 
				hasChanged = true;
			}
			return hasChanged;
		}

		/// <summary>
		/// Edits the user comment in a dialog; cancelling keeps the old text.
		/// </summary>
		private void bcShowCmbComment_Click(object sender, System.EventArgs e)
		{
			PackComment commentForm = new PackComment();
			commentForm.UserComment = cmbComment.Text;
			if (commentForm.ShowDialog() == DialogResult.OK)
			{
				cmbComment.Text = commentForm.UserComment.ToString();
			}
		}

		private void bcRepack_Click(object sender, System.EventArgs e)
		{
            // The status bar is kept only for the automatic repack that bcAddModel_Click starts
            // after a first add, so the "added" message stays visible.
            if (_pm.PartCount() != 1 || _pm.PostAddMergeNeeded != true)
            {
                commonnet.RaldezaStatusBar.ClearAll();
            }

			// Remove the purge tower temporarily while repacking.
			bool overlapsAndHasTab = PurgeOverlapsAndHaveTab();
			// The purge tower is removed only when it overlaps and the printer uses a tab, and is
			// put back after repacking.
			if (overlapsAndHasTab)
			{
				ClearPurgeTower();
			}
						
			this.Cursor = Cursors.WaitCursor;
			autoPackCenter();
			if (_pm.autoPackJob()==false)
			{
				RaldezaStatusBar.SetStatusText(_rmStr.GetString("PrinterPacking.CouldNotRepack"), StatusMsgType.Warning);
				// When auto-pack fails, the bounding boxes are re-read from the current grid
				// positions so the pack data matches what is on screen.
				updateCmbBBoxes();
			}
			
			// Time to replace the purge tower.
			if (overlapsAndHasTab)
			{
				AddPurgeTower();
			}

			// Shift is turned back on after every repack, whether or not auto-pack worked.
			_pm.Shift = true;
			OverlapAllWithWaitCursor();

			redrawPack();

			selectGridNode();
			this.Cursor = Cursors.Arrow;
		}

		/// <summary>
		/// Centers the pack through _pm, then rechecks overlap and redraws. Unlike repack, the
		/// status bar is always cleared first.
		/// </summary>
		private void bcCenterPack_Click(object sender, System.EventArgs e)
		{
			commonnet.RaldezaStatusBar.ClearAll();
			_pm.autoCenterJob();
			OverlapAllWithWaitCursor();
			
			redrawPack();

			selectGridNode();
		}

		/// <summary>
		/// Reports how many copies went in. For example, 3 of 5 requested gives the "not all
		/// copies" warning with 3, and 0 gives the "could not add" warning. A part-count limit is
		/// also shown in a dialog first.
		/// </summary>
		private void reportCopyNumber(int numCopies, int copiesRequested, PackCompatInfo packCompat)
		{
			StringBuilder sb = new StringBuilder();
            if (packCompat.PackStatus == PackErrorCode.VARIABLE_HEIGHT_MAX)
            {
                reportPackErrors(packCompat);
                Application.DoEvents();
            }
			if (numCopies == 0)
			{
				sb.Append(_rmStr.GetString("PrinterPacking.CouldNotAddCopy"));
				commonnet.RaldezaStatusBar.SetStatusText(sb.ToString(), StatusMsgType.Warning);
			}
			else 
			{
				string msg;
				if (numCopies < copiesRequested)
				{
					if (numCopies == 1)
						msg = _rmStr.GetString("PrinterPacking.OnlyOneCopyAddedToPack");
					else
						msg = _rmStr.GetString("PrinterPacking.NotAllCopiesAddedToPack");
					sb.AppendFormat(msg, numCopies);
					commonnet.RaldezaStatusBar.SetStatusText(sb.ToString(), StatusMsgType.Warning);
				}
				else 
				{
					if (numCopies == 1)
						msg = _rmStr.GetString("PrinterPacking.OneCopyAddedToPack");
					else
						msg = _rmStr.GetString("PrinterPacking.CopiesAddedToPack");
					sb.AppendFormat(msg, numCopies);
					commonnet.RaldezaStatusBar.SetStatusText(sb.ToString(), StatusMsgType.Normal);
				}
			}
		}

		/// <summary>
		/// Answers _pm's question about an older-version file; true keeps the file out. With the
		/// dialog switched off, the answer is false and the file goes in without asking.
		/// </summary>
		private bool ExcludePriorVersionCmb(string cmbSWVersion)
		{
			const bool DONT_COPY = false;
			bool retVal = DONT_COPY;
			
			if (_dontShowPriorVersionDlg == false)
			{
				PriorVersionDlg priorVersionDlg = new PriorVersionDlg();
				// Answering No keeps the prior-version file out of the pack (a true return
				// disallows it); the dialog's don't-show choice then applies to later files.
				if (priorVersionDlg.ShowDialog() == DialogResult.No)
				{
					retVal = !DONT_COPY;
				}
				else
				{
					retVal = DONT_COPY;
				}
				_dontShowPriorVersionDlg = priorVersionDlg.getDontShowAgain();
			}
			return retVal;
		}

		/// <summary>
		/// The column widths are trimmed by 5 and 15 pixels when the screen's horizontal DPI is
		/// exactly 96.
		/// </summary>
		private void PrinterPackingControl_Load(object sender, System.EventArgs e)
		{
			/* Locale dependent adjustment of column header width */
			Graphics g = this.CreateGraphics();
			// Column widths are trimmed only at 96 DPI.
			if (g.DpiX == 96.0)
			{
				colNumber.Width -= 5;
				colName.Width -= 15;
			}
		}

		/// <summary>
		/// Handles Delete as "remove selected parts" and reports whether the key was used; other
		/// keys are left for the caller.
		/// </summary>
		public bool ProcessAccelKey(ref Message msg, Keys key)
		{
		   int droppingEvent;
		   bool keyWasProcessed = false;

		   if( RaldezaUtil.IsEntryWidgetKey(key) == true && RaldezaUtil.IsEntryOrGridWidget())
		   {
			   droppingEvent = 1;
		   }
		   else
		   {
			   droppingEvent = 0;
		   }
		   // Delete is left alone while an entry or grid widget has focus, so it edits text
		   // instead of removing parts.
		   if( droppingEvent != 0 ) return false;

		   if (key == Keys.Delete)
		   {
			   removeSelectedModels();
			   keyWasProcessed = true;
		   }
			return keyWasProcessed;
		}

		/// <summary>
		/// Runs the post-download checks for three application IDs only, choosing the P-class or
		/// T-class check by printer type.
		/// </summary>
		private void CheckPMConditions(string cmbName)
		{
			if (RaldezaUtil.GetApplicationID() == ApplicationID.Designjet3D
				|| RaldezaUtil.GetApplicationID() == ApplicationID.Designjet3DBrowser
				|| RaldezaUtil.GetApplicationID() == ApplicationID.CatalystEX)
			{
				if (Module1.isModelerPClassChar(_modelerInfo.ModelerType))
				{
					CheckPMConditionsPClass(cmbName);
				}
				else
				{
					CheckPMConditionsTClass(cmbName);
				}
			}
		}

		#region List View Drag Drop
		/// <summary>
		/// Rejects a null, empty or blank string and anything starting with "error" in any case.
		/// For example, "Error 12" is rejected, and "ab" passes because it is shorter than five
		/// characters.
		/// </summary>
		private bool pvtValidPNString(String pnString)
		{
			bool retVal = !false;
			if (pnString == null)
			{
				return false;
			}

			String localPn = pnString.Trim();

			if (localPn.Length == 0)
			{
				retVal = false;
			}
			else if (localPn.Length >= 5)
			{
				// A string that starts with "error" in any case is not accepted.
				retVal = localPn.Substring(0, 5).ToLower().Equals("error") ? false : retVal;
			}
			return retVal;
		}

		private void lvPackList_ItemDrag(object sender, ItemDragEventArgs e)
		{
			ListViewItem itemDrag = (ListViewItem)e.Item;
			// Only a single selected item can be dragged.
			if (lvPackList.SelectedIndices.Count == 1)
			{
				// The drop target is reset at the start of each drag.
				_insertIndex = -1;
				lvPackList.DoDragDrop(e.Item, DragDropEffects.Move);
			}
		}

		private void lvPackList_DragEnter(object sender, DragEventArgs e)
		{
			// Accepts whatever effect the drag source allows.
			e.Effect = e.AllowedEffect;
		}

		/// <summary>
		/// Highlights the row under the cursor as the drop target and restores the previously
		/// highlighted row. Near the bottom edge it brings the next row into view.
		/// </summary>
		private void lvPackList_DragOver(object sender, DragEventArgs e)
		{
			Point liDetectionPoint = new Point(e.X, e.Y);
			Point pointInLPDControl = lvPackList.PointToClient(liDetectionPoint);

			ListViewItem lviEntryUnderCursor = lvPackList.GetItemAt(pointInLPDControl.X, pointInLPDControl.Y);
			if (lviEntryUnderCursor != null)
			{
				int lastInsertIndex = _insertIndex;
				// The highlight is taken off the previous target before the new target is
				// highlighted.
				if ((lviEntryUnderCursor.Index != lastInsertIndex) && (lastInsertIndex > -1))
				{
					Color oldColors = System.Drawing.SystemColors.ControlLightLight;
					lvPackList.Items[_insertIndex].BackColor = oldColors;
				}
				_insertIndex = lviEntryUnderCursor.Index;
				Color newColors = System.Drawing.SystemColors.Control;
				lviEntryUnderCursor.BackColor = newColors;
				Rectangle rLVLVI = lvPackList.GetItemRect(_insertIndex);
				int itemWid = rLVLVI.Bottom - rLVLVI.Top;
				if ((_insertIndex + 1) < lvPackList.Items.Count)
				{
					Rectangle rLVClient = lvPackList.ClientRectangle;
					// Near the bottom edge, the next item is scrolled into view so the list
					// scrolls during the drag.
					if ((rLVClient.Bottom - pointInLPDControl.Y) < (itemWid / 2))
					{
						(lvPackList.Items[_insertIndex + 1]).EnsureVisible();
					}
					else
					{
						lviEntryUnderCursor.EnsureVisible();
					}
				}
				else
				{
					lviEntryUnderCursor.EnsureVisible();
				}
			}
		}

		private void lvPackList_DragDrop(object sender, DragEventArgs e)
		{
			if (_insertIndex > -1)
			{
				// The first selected row is the one being dragged, because ItemDrag allows only a
				// single selection.
				PackMethods.CmbInfo cmbThatIsBeingMoved = _pm._cmbList[lvPackList.SelectedIndices[0]];
				CmbInfo cmbThatIsInPlaceNow = _pm._cmbList[_insertIndex];
				// Ignore attempts to reorder sacrificial model or drop one on top of the sacrificial model.
				if ((false == cmbThatIsBeingMoved.sacrificePart)
					&& (false == cmbThatIsInPlaceNow.sacrificePart))
				{
					Color newColors = System.Drawing.SystemColors.ControlLightLight;
					lvPackList.Items[_insertIndex].BackColor = newColors;
					MoveSelectedItemTo(lvPackList.SelectedIndices[0], _insertIndex);
					lvPackList.Items[_insertIndex].EnsureVisible();
				}
				else
				{
					_insertIndex = -1;
					return;
				}
			}
			// The target is cleared after every drop, whether or not anything moved.
			_insertIndex = -1;
		}

		/// <summary>
		/// Removes the highlight when the drag leaves the list and clears the target.
		/// </summary>
		private void lvPackList_DragLeave(object sender, EventArgs e)
		{
			if (_insertIndex > -1)
			{
				Color oldColors = System.Drawing.SystemColors.ControlLightLight;
				lvPackList.Items[_insertIndex].BackColor = oldColors;
			}
			_insertIndex = -1;
		}

		/// <summary>
		/// Moves one row and the matching pack entry to a new position and selects the moved row.
		/// For example, moving index 3 to 0 shifts rows 0-2 down to 1-3.
		/// </summary>
		private void MoveSelectedItemTo(int selectedIndex, int insertIndex)
		{
			// The item is cloned before removal, and the pack list is reordered with the same
			// indices, so the list view and _pm._cmbList keep the same order.
			ListViewItem selectedListItem = (ListViewItem)lvPackList.Items[selectedIndex].Clone();
			lvPackList.Items.RemoveAt(selectedIndex);
			lvPackList.Items.Insert(insertIndex, selectedListItem);
			lvPackList.SelectedItems.Clear();
			lvPackList.SelectedIndices.Add(insertIndex);
			_pm.ReorderCmbList(selectedIndex, insertIndex);
		}
		#endregion
	}
}
