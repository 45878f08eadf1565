/*
 * A user control that lists the printers stored in a setup file and lets the user add them from a
 * network search or by hand, edit them, delete them and choose the current one. Each change is
 * made to the file first, through a fresh ModelerSetupCollection read from ModelerSetupPath and
 * saved while an admin lock is held, and then to the matching ListView row. Rows are read back by
 * fixed column positions: 0 name, 1 display type, 10 address, 11 UDN. The current printer is known
 * only by name in _sCurrentModelerName. Flows that would take it away look for a replacement of
 * the same type and ask listeners, through the raise_ events, to confirm a type change. Buttons,
 * the context menu and double-click all set lviEdit before calling the shared edit or delete
 * routine, and each flow ends by refreshing icons and button states.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using commonnet;
using ModelServerTypes;

namespace PrinterSelect
{


    public partial class PrinterList : System.Windows.Forms.UserControl
    {

        //UserControl overrides dispose to clean up the component list.
        [DebuggerNonUserCode()]
        [HandleProcessCorruptedStateExceptions()]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Other managed objects may be touched only when disposing is true, so the components
            // container is released on that path alone.
            if (disposing)
            {
                // The try/finally makes base.Dispose(true) run even if disposing a component
                // throws, so the control itself is still released.
                try
                {
                    // components stays null until InitializeComponent assigns it, so this guards a
                    // control whose setup never reached that point.
                    if ((components != null))
                    {
                        // Disposing the container releases the two image lists and the tooltip,
                        // because they were created with it as their owner.
                        components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // On the finalizer path no managed component is touched; only the base class
                // cleans up what it owns.
                base.Dispose(false);
            }
        }

        //NOTE: The following procedure is required by the Windows Form Designer
        //It can be modified using the Windows Form Designer.  
        //Do not modify it using the code editor.
        [DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrinterList));
            this.gbcPrinterList = new commonnet.ClippedPanel();
            this.btnAddManual = new System.Windows.Forms.Button();
            this.btnAddAuto = new System.Windows.Forms.Button();
            this.btnSetCurrent = new System.Windows.Forms.Button();
            this.btnDelete = new System.Windows.Forms.Button();
            this.btnEdit = new System.Windows.Forms.Button();
            this.lvPrinterList = new System.Windows.Forms.ListView();
            this.colName = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.colType = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.colStatus = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.colElapsedTime = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.colTimeRemain = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.colModelTip = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.colModelMatlName = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.colModelMatlVol = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.colSupportMatlVol = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.colLocation = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.colIPAddress = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.colUDN = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.imlLargeIcons = new System.Windows.Forms.ImageList(this.components);
            this.imlSmallIcons = new System.Windows.Forms.ImageList(this.components);
            this.ctxmenList = new System.Windows.Forms.ContextMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.mnuViewLargeIcons = new System.Windows.Forms.MenuItem();
            this.mnuViewSmallIcons = new System.Windows.Forms.MenuItem();
            this.mnuViewList = new System.Windows.Forms.MenuItem();
            this.mnuViewDetails = new System.Windows.Forms.MenuItem();
            this.ctxmenPrinter = new System.Windows.Forms.ContextMenu();
            this.mnuEdit = new System.Windows.Forms.MenuItem();
            this.mnuSetCurrent = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.mnuDelete = new System.Windows.Forms.MenuItem();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.gbcPrinterList.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbcPrinterList
            // 
            this.gbcPrinterList.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.gbcPrinterList.ClipBottomLeft = false;
            this.gbcPrinterList.ClipBottomRight = false;
            this.gbcPrinterList.ClipTopLeft = false;
            this.gbcPrinterList.ClipTopRight = false;
            this.gbcPrinterList.ColoredBorder = false;
            this.gbcPrinterList.Controls.Add(this.btnAddManual);
            this.gbcPrinterList.Controls.Add(this.btnAddAuto);
            this.gbcPrinterList.Controls.Add(this.btnSetCurrent);
            this.gbcPrinterList.Controls.Add(this.btnDelete);
            this.gbcPrinterList.Controls.Add(this.btnEdit);
            this.gbcPrinterList.Controls.Add(this.lvPrinterList);
            resources.ApplyResources(this.gbcPrinterList, "gbcPrinterList");
            this.gbcPrinterList.Name = "gbcPrinterList";
            // 
            // btnAddManual
            // 
            resources.ApplyResources(this.btnAddManual, "btnAddManual");
            this.btnAddManual.BackColor = System.Drawing.SystemColors.Control;
            this.btnAddManual.Name = "btnAddManual";
            this.toolTip1.SetToolTip(this.btnAddManual, resources.GetString("btnAddManual.ToolTip"));
            this.btnAddManual.UseVisualStyleBackColor = false;
            this.btnAddManual.Click += new System.EventHandler(this.btnAddManual_Click);
            // 
            // btnAddAuto
            // 
            resources.ApplyResources(this.btnAddAuto, "btnAddAuto");
            this.btnAddAuto.BackColor = System.Drawing.SystemColors.Control;
            this.btnAddAuto.Name = "btnAddAuto";
            this.toolTip1.SetToolTip(this.btnAddAuto, resources.GetString("btnAddAuto.ToolTip"));
            this.btnAddAuto.UseVisualStyleBackColor = false;
            this.btnAddAuto.Click += new System.EventHandler(this.btnAddAuto_Click);
            // 
            // btnSetCurrent
            // 
            resources.ApplyResources(this.btnSetCurrent, "btnSetCurrent");
            this.btnSetCurrent.BackColor = System.Drawing.SystemColors.Control;
            this.btnSetCurrent.Name = "btnSetCurrent";
            this.toolTip1.SetToolTip(this.btnSetCurrent, resources.GetString("btnSetCurrent.ToolTip"));
            this.btnSetCurrent.UseVisualStyleBackColor = false;
            this.btnSetCurrent.Click += new System.EventHandler(this.btnSetCurrent_Click);
            // 
            // btnDelete
            // 
            resources.ApplyResources(this.btnDelete, "btnDelete");
            this.btnDelete.BackColor = System.Drawing.SystemColors.Control;
            this.btnDelete.Name = "btnDelete";
            this.toolTip1.SetToolTip(this.btnDelete, resources.GetString("btnDelete.ToolTip"));
            this.btnDelete.UseVisualStyleBackColor = false;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnEdit
            // 
            resources.ApplyResources(this.btnEdit, "btnEdit");
            this.btnEdit.BackColor = System.Drawing.SystemColors.Control;
            this.btnEdit.Name = "btnEdit";
            this.toolTip1.SetToolTip(this.btnEdit, resources.GetString("btnEdit.ToolTip"));
            this.btnEdit.UseVisualStyleBackColor = false;
            this.btnEdit.Click += new System.EventHandler(this.btnEdit_Click);
            // 
            // lvPrinterList
            // 
            this.lvPrinterList.AllowColumnReorder = true;
            this.lvPrinterList.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lvPrinterList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colName,
            this.colType,
            this.colStatus,
            this.colElapsedTime,
            this.colTimeRemain,
            this.colModelTip,
            this.colModelMatlName,
            this.colModelMatlVol,
            this.colSupportMatlVol,
            this.colLocation,
            this.colIPAddress,
            this.colUDN});
            resources.ApplyResources(this.lvPrinterList, "lvPrinterList");
            this.lvPrinterList.FullRowSelect = true;
            this.lvPrinterList.HideSelection = false;
            this.lvPrinterList.LargeImageList = this.imlLargeIcons;
            this.lvPrinterList.MultiSelect = false;
            this.lvPrinterList.Name = "lvPrinterList";
            this.lvPrinterList.SmallImageList = this.imlSmallIcons;
            this.lvPrinterList.UseCompatibleStateImageBehavior = false;
            this.lvPrinterList.View = System.Windows.Forms.View.Details;
            this.lvPrinterList.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvPrinterList_ColumnClick);
            this.lvPrinterList.DoubleClick += new System.EventHandler(this.lvPrinterList_DoubleClick);
            this.lvPrinterList.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lvPrinterList_MouseDown);
            this.lvPrinterList.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lvPrinterList_MouseUp);
            // 
            // colName
            // 
            resources.ApplyResources(this.colName, "colName");
            // 
            // colType
            // 
            resources.ApplyResources(this.colType, "colType");
            // 
            // colStatus
            // 
            resources.ApplyResources(this.colStatus, "colStatus");
            // 
            // colElapsedTime
            // 
            resources.ApplyResources(this.colElapsedTime, "colElapsedTime");
            // 
            // colTimeRemain
            // 
            resources.ApplyResources(this.colTimeRemain, "colTimeRemain");
            // 
            // colModelTip
            // 
            resources.ApplyResources(this.colModelTip, "colModelTip");
            // 
            // colModelMatlName
            // 
            resources.ApplyResources(this.colModelMatlName, "colModelMatlName");
            // 
            // colModelMatlVol
            // 
            resources.ApplyResources(this.colModelMatlVol, "colModelMatlVol");
            // 
            // colSupportMatlVol
            // 
            resources.ApplyResources(this.colSupportMatlVol, "colSupportMatlVol");
            // 
            // colLocation
            // 
            resources.ApplyResources(this.colLocation, "colLocation");
            // 
            // colIPAddress
            // 
            resources.ApplyResources(this.colIPAddress, "colIPAddress");
            // 
            // colUDN
            // 
            resources.ApplyResources(this.colUDN, "colUDN");
            // 
            // imlLargeIcons
            // 
            this.imlLargeIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imlLargeIcons.ImageStream")));
            PrinterIcons.Fill(this.imlLargeIcons, 32, 6, 7, 8, 9, 10, 13, 15, 17, 19, 21, 23, 25, 27, 29);
            this.imlLargeIcons.TransparentColor = System.Drawing.Color.Transparent;
            this.imlLargeIcons.Images.SetKeyName(0, "Prodigy");
            this.imlLargeIcons.Images.SetKeyName(1, "Titan");
            this.imlLargeIcons.Images.SetKeyName(2, "Maxum");
            this.imlLargeIcons.Images.SetKeyName(3, "Dim768");
            this.imlLargeIcons.Images.SetKeyName(4, "Unknown");
            this.imlLargeIcons.Images.SetKeyName(5, "Dim1200");
            this.imlLargeIcons.Images.SetKeyName(6, "ProdigyCheck");
            this.imlLargeIcons.Images.SetKeyName(7, "TitanCheck");
            this.imlLargeIcons.Images.SetKeyName(8, "MaxumCheck");
            this.imlLargeIcons.Images.SetKeyName(9, "Dim768Check");
            this.imlLargeIcons.Images.SetKeyName(10, "Dim1200Check");
            this.imlLargeIcons.Images.SetKeyName(11, "UPnPInUse");
            this.imlLargeIcons.Images.SetKeyName(12, "vantage");
            this.imlLargeIcons.Images.SetKeyName(13, "vantageCheck");
            this.imlLargeIcons.Images.SetKeyName(14, "FDM400mc");
            this.imlLargeIcons.Images.SetKeyName(15, "FDM400mcCheck");
            this.imlLargeIcons.Images.SetKeyName(16, "FDM200mc");
            this.imlLargeIcons.Images.SetKeyName(17, "FDM200mcCheck");
            this.imlLargeIcons.Images.SetKeyName(18, "FDM360mc");
            this.imlLargeIcons.Images.SetKeyName(19, "FDM360mcCheck");
            this.imlLargeIcons.Images.SetKeyName(20, "FDM900mc");
            this.imlLargeIcons.Images.SetKeyName(21, "FDM900mcCheck");
            this.imlLargeIcons.Images.SetKeyName(22, "Dim 1200es");
            this.imlLargeIcons.Images.SetKeyName(23, "Dim 1200esCheck");
            this.imlLargeIcons.Images.SetKeyName(24, "uPrint");
            this.imlLargeIcons.Images.SetKeyName(25, "uPrintCheck");
            this.imlLargeIcons.Images.SetKeyName(26, "450mc32.png");
            this.imlLargeIcons.Images.SetKeyName(27, "450mcCheck32.png");
            this.imlLargeIcons.Images.SetKeyName(28, "Dorado32");
            this.imlLargeIcons.Images.SetKeyName(29, "DoradoCheck32");
            // 
            // imlSmallIcons
            // 
            this.imlSmallIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imlSmallIcons.ImageStream")));
            PrinterIcons.Fill(this.imlSmallIcons, 16, 6, 7, 8, 9, 10, 13, 15, 17, 19, 21, 23, 25, 27, 29);
            this.imlSmallIcons.TransparentColor = System.Drawing.Color.Transparent;
            this.imlSmallIcons.Images.SetKeyName(0, "Prodigy");
            this.imlSmallIcons.Images.SetKeyName(1, "Titan");
            this.imlSmallIcons.Images.SetKeyName(2, "Maxum");
            this.imlSmallIcons.Images.SetKeyName(3, "Dim768");
            this.imlSmallIcons.Images.SetKeyName(4, "Unknown");
            this.imlSmallIcons.Images.SetKeyName(5, "Dim1200");
            this.imlSmallIcons.Images.SetKeyName(6, "ProdigyCheck");
            this.imlSmallIcons.Images.SetKeyName(7, "TitanCheck");
            this.imlSmallIcons.Images.SetKeyName(8, "MaxumCheck");
            this.imlSmallIcons.Images.SetKeyName(9, "Dim768Check");
            this.imlSmallIcons.Images.SetKeyName(10, "Dim1200Check");
            this.imlSmallIcons.Images.SetKeyName(11, "UPnPInUse");
            this.imlSmallIcons.Images.SetKeyName(12, "vantage");
            this.imlSmallIcons.Images.SetKeyName(13, "vantageCheck");
            this.imlSmallIcons.Images.SetKeyName(14, "FDM400mc");
            this.imlSmallIcons.Images.SetKeyName(15, "FDM400mcCheck");
            this.imlSmallIcons.Images.SetKeyName(16, "FDM200mc");
            this.imlSmallIcons.Images.SetKeyName(17, "FDM200mcCheck");
            this.imlSmallIcons.Images.SetKeyName(18, "FDM360mc");
            this.imlSmallIcons.Images.SetKeyName(19, "FDM360mcCheck");
            this.imlSmallIcons.Images.SetKeyName(20, "FDM900mc");
            this.imlSmallIcons.Images.SetKeyName(21, "FDM900mcCheck");
            this.imlSmallIcons.Images.SetKeyName(22, "Dim 1200es");
            this.imlSmallIcons.Images.SetKeyName(23, "Dim 1200esCheck");
            this.imlSmallIcons.Images.SetKeyName(24, "uPrint");
            this.imlSmallIcons.Images.SetKeyName(25, "uPrintCheck");
            this.imlSmallIcons.Images.SetKeyName(26, "450mc16.png");
            this.imlSmallIcons.Images.SetKeyName(27, "450mcCheck16.png");
            this.imlSmallIcons.Images.SetKeyName(28, "Dorado16");
            this.imlSmallIcons.Images.SetKeyName(29, "DoradoCheck16");
            // 
            // ctxmenList
            // 
            this.ctxmenList.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1});
            this.ctxmenList.Popup += new System.EventHandler(this.ctxmenList_Popup);
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 0;
            this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuViewLargeIcons,
            this.mnuViewSmallIcons,
            this.mnuViewList,
            this.mnuViewDetails});
            resources.ApplyResources(this.menuItem1, "menuItem1");
            // 
            // mnuViewLargeIcons
            // 
            this.mnuViewLargeIcons.Index = 0;
            resources.ApplyResources(this.mnuViewLargeIcons, "mnuViewLargeIcons");
            this.mnuViewLargeIcons.Click += new System.EventHandler(this.mnuViewLargeIcons_Click);
            // 
            // mnuViewSmallIcons
            // 
            this.mnuViewSmallIcons.Index = 1;
            resources.ApplyResources(this.mnuViewSmallIcons, "mnuViewSmallIcons");
            this.mnuViewSmallIcons.Click += new System.EventHandler(this.mnuViewSmallIcons_Click);
            // 
            // mnuViewList
            // 
            this.mnuViewList.Index = 2;
            resources.ApplyResources(this.mnuViewList, "mnuViewList");
            this.mnuViewList.Click += new System.EventHandler(this.mnuViewList_Click);
            // 
            // mnuViewDetails
            // 
            this.mnuViewDetails.Index = 3;
            resources.ApplyResources(this.mnuViewDetails, "mnuViewDetails");
            this.mnuViewDetails.Click += new System.EventHandler(this.mnuViewDetails_Click);
            // 
            // ctxmenPrinter
            // 
            this.ctxmenPrinter.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuEdit,
            this.mnuSetCurrent,
            this.menuItem3,
            this.mnuDelete});
            this.ctxmenPrinter.Popup += new System.EventHandler(this.ctxmenPrinter_Popup);
            // 
            // mnuEdit
            // 
            this.mnuEdit.DefaultItem = true;
            this.mnuEdit.Index = 0;
            resources.ApplyResources(this.mnuEdit, "mnuEdit");
            this.mnuEdit.Click += new System.EventHandler(this.mnuEdit_Click);
            // 
            // mnuSetCurrent
            // 
            this.mnuSetCurrent.Index = 1;
            resources.ApplyResources(this.mnuSetCurrent, "mnuSetCurrent");
            this.mnuSetCurrent.Click += new System.EventHandler(this.btnSetCurrent_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 2;
            resources.ApplyResources(this.menuItem3, "menuItem3");
            // 
            // mnuDelete
            // 
            this.mnuDelete.Index = 3;
            resources.ApplyResources(this.mnuDelete, "mnuDelete");
            this.mnuDelete.Click += new System.EventHandler(this.mnuDelete_Click);
            // 
            // PrinterList
            // 
            this.Controls.Add(this.gbcPrinterList);
            this.Name = "PrinterList";
            resources.ApplyResources(this, "$this");
            this.Load += new System.EventHandler(this.PrinterList_Load);
            this.gbcPrinterList.ResumeLayout(false);
            this.gbcPrinterList.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Flows read the ListView's twelve columns by position: 0 name, 1 display type, 2 status,
        /// 3 elapsed, 4 remaining, 5 model tip, 6 material name, 7 model volume, 8 support volume,
        /// 9 location, 10 address, 11 UDN. That order must stay as InitializeComponent builds it.
        /// </summary>
        private commonnet.ClippedPanel gbcPrinterList;
        /// <summary>
        /// A single-select, full-row ListView that every flow in this class reads and edits through
        /// sub-item indices.
        /// </summary>
        private ListView lvPrinterList;
        private ColumnHeader colName;
        private ColumnHeader colIPAddress;
        private ColumnHeader colType;
        private ColumnHeader colLocation;
        /// <summary>
        /// Both image lists receive keys in the same slot order, so an index from
        /// pvtImageIndexFromInternalName picks the matching icon in the small and the large views.
        /// </summary>
        private ImageList imlSmallIcons;
        private ImageList imlLargeIcons;
        /// <summary>
        /// Opened by a right click on a row; its items act on the row that lvPrinterList_MouseUp
        /// stored in lviEdit.
        /// </summary>
        private ContextMenu ctxmenPrinter;
        private MenuItem menuItem3;
        //Required by the Windows Form Designer
        private IContainer components;
        /// <summary>
        /// Offers the four view modes; ctxmenList_Popup ticks the mode currently in use.
        /// </summary>
        private ContextMenu ctxmenList;
        private MenuItem menuItem1;
        private MenuItem mnuViewLargeIcons;
        private MenuItem mnuViewSmallIcons;
        private MenuItem mnuViewList;
        private MenuItem mnuViewDetails;
        private MenuItem mnuEdit;
        /// <summary>
        /// mnuSetCurrent is wired to btnSetCurrent_Click, so it acts on the selected row, which the
        /// right click has already selected.
        /// </summary>
        private MenuItem mnuSetCurrent;
        private MenuItem mnuDelete;
        private ColumnHeader colStatus;
        private Button btnEdit;
        private Button btnDelete;
        private Button btnSetCurrent;
        private Button btnAddAuto;
        private Button btnAddManual;
        /// <summary>
        /// The tooltip texts the designer set from the control's resources are overwritten in the
        /// constructor with texts from the application resources.
        /// </summary>
        private ToolTip toolTip1;

        /// <summary>
        /// The row that edit and delete act on. It is set by the Edit and Delete buttons, by
        /// double-click, by a right click and by Set Current before the work starts, and pvtDoEdit
        /// and pvtDoDelete read its columns by position.
        /// </summary>
        private ListViewItem lviEdit;
        private ColumnHeader colUDN;
        private ColumnHeader colModelMatlVol;
        private ColumnHeader colSupportMatlVol;
        private ColumnHeader colElapsedTime;
        private ColumnHeader colTimeRemain;
        private ColumnHeader colModelTip;
        private ColumnHeader colModelMatlName;
        /// <summary>
        /// The button of the most recent MouseDown, checked by lvPrinterList_DoubleClick.
        /// </summary>
        private MouseButtons _mButton;

        /// <summary>
        /// The setup file path. Every lookup, delete and add builds a new ModelerSetupCollection
        /// from it, so it must be set before any flow that touches the file runs.
        /// </summary>
        private string m_ModelerSetupPath;

        /// <summary>
        /// The getter returns the stored path as is, which is null after a clear or before any set.
        /// </summary>
        public string ModelerSetupPath
        {
            get
            {
                return m_ModelerSetupPath;
            }
            set
            {
                // null or "0" clears the path, after which LoadModelerSetup does nothing; any
                // other value must name a file that exists, or an ArgumentException is thrown and
                // the old path is kept.
                if (!((value == null) || value.Equals("0")))
                {
                    // Only existence is checked here; the file is neither opened nor parsed until
                    // a lookup or save builds a collection from it.
                    FileInfo fi = new FileInfo(value);
                    if (fi.Exists)
                    {
                        m_ModelerSetupPath = value;
                    }
                    else
                    {
                        StringBuilder sb = new StringBuilder();
                        // The message comes from _rmStr with the rejected path in place of {0}.
                        sb.AppendFormat(_rmStr.GetString("PrinterList.FileDoesNotExist"), value);
                        throw new System.ArgumentException(sb.ToString());
                    }
                }
                else
                {
                    // Both null and "0" are stored as null, so the getter never returns "0".
                    m_ModelerSetupPath = null;
                }
            }
        }

        /// <summary>
        /// The name of the current printer. It is compared exactly with column 0 to choose checked
        /// icons and to find the current row. pvtDoEdit, pvtDoDelete, both add flows and Set
        /// Current update it.
        /// </summary>
        private string _sCurrentModelerName;
        /// <summary>
        /// While true, double-click does not edit and the printer menu items are disabled. The
        /// constructor sets it to false.
        /// </summary>
        private bool _busyProcessing;
        /// <summary>
        /// While true, PrinterList_Load leaves the column widths as they are.
        /// </summary>
        private bool _settingsRestored;
        /// <summary>
        /// Created once in the constructor and bound to SendStatusToPrinterList.
        /// </summary>
        private SendStatusDelegate _sendStatusDelegate;
        /// <summary>
        /// Holds most of the UI text: tooltips, prompts and message titles.
        /// </summary>
        private ResourceManager _rmApp;
        /// <summary>
        /// Used for the missing-file message and the title of the network error box.
        /// </summary>
        private ResourceManager _rmStr;
        /// <summary>
        /// Starts at 0. Sorting is not set in InitializeComponent, so a first click on column 0
        /// takes the reverse branch, finds the order not Ascending, and sorts ascending, as a first
        /// click on any other column does.
        /// </summary>
        private int _sortColumn;
        /// <summary>
        /// Builds the controls, fetches both resource managers, sets the tooltips, hides columns
        /// when needed and resets the state fields. If any step throws, it disposes the base
        /// control and passes the exception on.
        /// </summary>
        public PrinterList()
            : base()
        {
            try
            {
                //
                // initialization, per Windows Form Designer
                InitializeComponent();

                //
                // initialize our resource manager
                _rmApp = RaldezaUtil.GetApplicationResources();
                // Both managers must be set before any flow runs, because nearly every prompt and
                // message reads from them.
                _rmStr = RaldezaUtil.GetStringResources();
                // These calls replace the tooltips the designer set from the control's own
                // resources with entries keyed "PrinterList.*" in the application resources.
                this.toolTip1.SetToolTip(btnAddManual, _rmApp.GetString("PrinterList.btnAddManual.ToolTip"));
                this.toolTip1.SetToolTip(btnAddAuto, _rmApp.GetString("PrinterList.btnAddAuto.ToolTip"));
                this.toolTip1.SetToolTip(btnSetCurrent, _rmApp.GetString("PrinterList.btnSetCurrent.ToolTip"));
                this.toolTip1.SetToolTip(btnDelete, _rmApp.GetString("PrinterList.btnDelete.ToolTip"));
                this.toolTip1.SetToolTip(btnEdit, _rmApp.GetString("PrinterList.btnEdit.ToolTip"));

                // Width 0 hides the model tip and material columns for these products;
                // PrinterList_Load leaves them at 0 as well.
                if (RaldezaUtil.IsCatalystEX() || RaldezaUtil.IsDesignjet3D())
                {
                    this.colModelTip.Width = 0;
                    this.colModelMatlName.Width = 0;
                }

                // With an empty current name, no row with a non-empty name counts as current, so
                // every row shows its plain icon until a name is set.
                m_ModelerSetupPath = null;
                _sCurrentModelerName = "";
                _busyProcessing = false;
                // The delegate wraps SendStatusToPrinterList.
                _sendStatusDelegate = new SendStatusDelegate(SendStatusToPrinterList);
            }
            catch
            {
                // If setup fails partway, dispose what InitializeComponent created before passing
                // the exception on.
                base.Dispose(true);
                // A bare throw keeps the original exception and its stack trace for the caller.
                throw;
            }
        } // PrinterList.New
        /// <summary>
        /// The parameters follow a different order from the columns: status, model tip, material
        /// name and both volumes come first, while the elapsed and remaining times, shown in
        /// columns 3 and 4, come last.
        /// </summary>
        public delegate void SendStatusDelegate(string sModelerName,
                                                 string sStatus,
                                                 string sModelTip,
                                                 string sModelMaterialName,
                                                 string sModelMaterialVolume,
                                                 string sSupportMaterialVolume,
                                                  string sElapsedTime,
                                                  string sTimeRemaining);
        /// <summary>
        /// Handles the Load event and adjusts the column widths at most once, before any saved
        /// widths apply.
        /// </summary>
        private void PrinterList_Load(object sender, EventArgs e)
        {
            //
            // To avoid adding a gratuitous scaling factor to the assembly,
            //   let's monkey with the column widths in Demo Mode, which is
            //   1920x1080 in HD Fonts, and 1024x620 in Demo Mode
            if ((this.CreateGraphics().DpiX == 120) && !_settingsRestored)
            {
                // Fixed pixel counts are added to the widths the resources set. For example, a
                // name column of 100 pixels becomes 110 and the status column grows by 20.
                colName.Width += 10;
                colType.Width += 15;
                colLocation.Width += 8;
                colUDN.Width += 5;
                colStatus.Width += 20;
                colElapsedTime.Width += 20;
                colTimeRemain.Width += 20;
                colModelMatlVol.Width += 6;
                colSupportMatlVol.Width += 16;

                // The model tip and material name columns grow only when the constructor did not
                // set them to width 0, so hidden columns stay hidden.
                if (!RaldezaUtil.IsCatalystEX() && !RaldezaUtil.IsDesignjet3D())
                {
                    colModelTip.Width += 5;
                    colModelMatlName.Width += 10;
                }
            }
        }
        /// <summary>
        /// Maps an internal type to an icon slot with a chain of exact, case-sensitive string
        /// tests, and picks the checked icon of a pair when sModelerName equals
        /// _sCurrentModelerName. For example, with the current printer named "A", type "quantum"
        /// gives 8 for "A" and 2 for any other name. Several types share one pair: "lffs", "f900",
        /// "mercury" and "tarpon1" all give 20 or 21. The add dialog receives this method as its
        /// icon callback.
        /// </summary>
        private int pvtImageIndexFromInternalName(string sInternal, string sModelerName)
        {
            // 4 is the "Unknown" icon, used for any type not listed; each pair is plain icon and
            // checked icon, the checked one used only for the current printer.
            int b = 4;
            // sInternal must not be null, or this throws.
            if (sInternal.Equals("spinnaker") || sInternal.Equals("mariner"))
            {
                // The static string.Equals returns false instead of throwing when either name is
                // null.
                b = string.Equals(sModelerName, _sCurrentModelerName) ? 6 : 0;
            }
            else if (sInternal.Equals("200mc"))
            {
                b = string.Equals(sModelerName, _sCurrentModelerName) ? 17 : 16;
            }
            else if (sInternal.Equals("lffs"))
            {
                b = string.Equals(sModelerName, _sCurrentModelerName) ? 21 : 20;
            }
            else if (sInternal.Equals("f900"))
            {
                b = string.Equals(sModelerName, _sCurrentModelerName) ? 21 : 20;
            }
            else if (sInternal.Equals("mercury"))
            {
                b = string.Equals(sModelerName, _sCurrentModelerName) ? 21 : 20;
            }
            else if (sInternal.Equals("fox") || sInternal.Equals("titanti"))
            {
                b = string.Equals(sModelerName, _sCurrentModelerName) ? 7 : 1;
            }
            else if (sInternal.Equals("caesara") || sInternal.Equals("caesarb") || sInternal.Equals("caesarc") || sInternal.Equals("caesarx"))
            {
                b = string.Equals(sModelerName, _sCurrentModelerName) ? 13 : 12;
            }
            else if (sInternal.Equals("mc360") || sInternal.Equals("mc360l"))
            {
                b = string.Equals(sModelerName, _sCurrentModelerName) ? 19 : 18;
            }
            else if (sInternal.Equals("vt2l") || sInternal.Equals("vt2s"))
            {
                b = string.Equals(sModelerName, _sCurrentModelerName) ? 15 : 14;
            }
            else if (sInternal.Equals("quantum"))
            {
                b = string.Equals(sModelerName, _sCurrentModelerName) ? 8 : 2;
            }
            else if (sInternal.Equals("dimension") || sInternal.Equals("schooner"))
            {
                b = string.Equals(sModelerName, _sCurrentModelerName) ? 9 : 3;
            }
            else if (sInternal.Equals("oahu") || sInternal.Equals("kona"))
            {
                b = string.Equals(sModelerName, _sCurrentModelerName) ? 10 : 5;
            }
            else if (sInternal.Equals("bst1230") || sInternal.Equals("sst1230"))
            {
                b = string.Equals(sModelerName, _sCurrentModelerName) ? 23 : 22;
            }
            else if (sInternal.Equals("kapaa"))
            {
                b = string.Equals(sModelerName, _sCurrentModelerName) ? 23 : 22;
            }
            else if (sInternal.Equals("dorado1"))
            {
                b = string.Equals(sModelerName, _sCurrentModelerName) ? 29 : 28;
            }
            else if (sInternal.Equals("dorado2"))
            {
                b = string.Equals(sModelerName, _sCurrentModelerName) ? 29 : 28;
            }
            else if (sInternal.Equals("dorado3"))
            {
                b = string.Equals(sModelerName, _sCurrentModelerName) ? 29 : 28;
            }
            else if (sInternal.Equals("dorado4"))
            {
                b = string.Equals(sModelerName, _sCurrentModelerName) ? 29 : 28;
            }
            else if (sInternal.Equals("dorado5"))
            {
                b = string.Equals(sModelerName, _sCurrentModelerName) ? 29 : 28;
            }
            else if (sInternal.Equals("dorado6"))
            {
                b = string.Equals(sModelerName, _sCurrentModelerName) ? 29 : 28;
            }
            else if (sInternal.Equals("kahuku"))
            {
                b = string.Equals(sModelerName, _sCurrentModelerName) ? 27 : 26;
            }
            else if (sInternal.Equals("kula"))
            {
                b = string.Equals(sModelerName, _sCurrentModelerName) ? 27 : 26;
            }
            else if (sInternal.Equals("waikiki"))
            {
                b = string.Equals(sModelerName, _sCurrentModelerName) ? 27 : 26;
            }
            else if (sInternal.Equals("lanai"))
            {
                b = string.Equals(sModelerName, _sCurrentModelerName) ? 10 : 5;
            }
            else if (sInternal.Equals("hana"))
            {
                b = string.Equals(sModelerName, _sCurrentModelerName) ? 25 : 24;
            }
            else if (sInternal.Equals("paia"))
            {
                b = string.Equals(sModelerName, _sCurrentModelerName) ? 25 : 24;
            }
            else if (sInternal.Equals("kaila"))
            {
                b = string.Equals(sModelerName, _sCurrentModelerName) ? 25 : 24;
            }
            else if (sInternal.Equals("molokai"))
            {
                b = string.Equals(sModelerName, _sCurrentModelerName) ? 25 : 24;
            }
            else if (sInternal.Equals("lahaina"))
            {
                b = string.Equals(sModelerName, _sCurrentModelerName) ? 25 : 24;
            }
            else if (sInternal.Equals("kapalua"))
            {
                b = string.Equals(sModelerName, _sCurrentModelerName) ? 25 : 24;
            }
            else if (sInternal.Equals("tarpon1"))
            {
                b = string.Equals(sModelerName, _sCurrentModelerName) ? 21 : 20;
            }
            // The result is always a valid slot of both image lists, because the default of 4
            // covers unmatched types.
            return b;
        }
        /// <summary>
        /// The type argument is ignored. The method fits ClientExistingUDNIndexHandler, so
        /// pvtDoAddAuto can pass it to the add dialog.
        /// </summary>
        private int pvtExistingUDNImageIndex(string sInternal)
        {
            // Every printer already in the list gets the same "in use" icon, whatever its type.
            return 11;
        }
        /// <summary>
        /// Recomputes every row's icon. Each flow that changes _sCurrentModelerName calls it, so
        /// the checked icon moves to the new current row and leaves the old one.
        /// </summary>
        private void pvtRefreshLVImageIndex()
        {
            ListViewItem lvi;
            foreach (ListViewItem lvi_loopVariable in lvPrinterList.Items)
            {
                lvi = lvi_loopVariable;
                // The type is read back from the display text in column 1, so it depends on
                // InternalTypeFromDisplayMType undoing the mapping used when the row was built.
                lvi.ImageIndex = pvtImageIndexFromInternalName(ModelServerTypes.Modeler.InternalTypeFromDisplayMType(lvi.SubItems[1].Text), lvi.SubItems[0].Text);
            }
        }
        /// <summary>
        /// Used after each add to select the newly added row by its name.
        /// </summary>
        private void pvtListViewSelectByName(string sItemName)
        {
            ListViewItem lvi = pvtListViewGetByName(sItemName);
            if (lvi != null)
            {
                // MultiSelect is off, so selecting this row clears any other selection.
                lvi.Selected = true;
            }
            else
            {
                if (lvPrinterList.Items.Count > 0)
                {
                    // An unknown name falls back to the first visible row.
                    lvPrinterList.TopItem.Selected = true;
                }
            }
        }
        /// <summary>
        /// Returns the first row whose column 0 text equals sItemName exactly, or null. When two
        /// rows share a name, the earlier one in list order wins.
        /// </summary>
        private ListViewItem pvtListViewGetByName(string sItemName)
        {
            ListViewItem lviResult = null;
            foreach (ListViewItem lvi in lvPrinterList.Items)
            {
                if (string.Equals(lvi.Text, sItemName))
                {
                    lviResult = lvi;
                    break;
                }
            }
            return lviResult;
        }
        /// <summary>
        /// Rebuilds a Modeler from a row's fixed columns, leaving status and material fields at
        /// their defaults. For a null row no field is copied, so the add flows compare a new
        /// printer against an empty Modeler when no current row exists.
        /// </summary>
        private Modeler pvtModelerFromLVItem(ListViewItem lvi)
        {
            Modeler mod = new Modeler();
            if (lvi != null)
            {
                // Model receives the display text from column 1, and InternalModel is derived back
                // from it, so both forms agree.
                mod.Name = lvi.SubItems[0].Text;
                mod.Model = lvi.SubItems[1].Text;
                mod.InternalModel = Modeler.InternalTypeFromDisplayMType(mod.Model);
                mod.Location = lvi.SubItems[9].Text;
                mod.IPAddress = lvi.SubItems[10].Text;
                mod.UDN = lvi.SubItems[11].Text;
            }

            return mod;
        }
        /// <summary>
        /// Searches the setup file for the first entry whose name, address or UDN, as chosen by
        /// eKey, equals sKey. It returns true and fills the ref argument on a match. On any
        /// exception, such as an unset path, it writes a debug line and returns false.
        /// </summary>
        private bool pvtLookupInModelerSetup(string sKey, SearchKey eKey, ref Modeler Modeler)
        {
            bool bfound = false;

            // NONE searches nothing; the setup file is not opened and the ref argument is left
            // unchanged.
            if (eKey == SearchKey.NONE)
                return bfound;

            try
            {
                // Each call reads the file again, so a lookup sees what earlier deletes in the
                // same flow have saved.
                ModelerSetupCollection mdlSetup = new ModelerSetupCollection(m_ModelerSetupPath);
                ModelersByName mdls = mdlSetup.ModelerList;
                for (int n = 0; n < mdls.Count; n++)
                {
                    Modeler mod = mdls.GetByIndex(n);
                    switch (eKey)
                    {
                        case SearchKey.Name:
                            // Comparisons are exact and case-sensitive. If a stored entry has a
                            // null field, Equals throws, and the catch below reports not found.
                            if (mod.Name.Equals(sKey))
                            {
                                bfound = true;
                            }
                            break;
                        case SearchKey.IP:
                            if (mod.IPAddress.Equals(sKey))
                            {
                                bfound = true;
                            }
                            break;
                        case SearchKey.UDN:
                            if (mod.UDN.Equals(sKey))
                            {
                                bfound = true;
                            }
                            break;
                    }
                    // The first match wins; with several rows for one key, only the earliest in
                    // the collection's order is returned.
                    if (bfound)
                    {
                        // The ref argument changes only on a match. Callers reuse one Modeler
                        // variable across several lookups, so after a miss it still holds the
                        // previous match.
                        Modeler = mod;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors go only to debug output; the caller sees the same false it gets for a
                // miss.
                System.Diagnostics.Debug.WriteLine(string.Format("CATEX: ** Excep in PrinterList.pvtLookupInModelerSetup, [{0}]", ex.ToString()));
            }

            return bfound;
        }
        /// <summary>
        /// Confirms that a row still exists in the file before edit or delete changes it, and
        /// returns the entry's display type, location and UDN through the ref arguments. The ref
        /// strings are set only on a match. If the file cannot be read, nLines keeps the caller's
        /// value, which is 0 in both callers.
        /// </summary>
        private bool pvtExistsInModelerSetup(string sName, string sIPAddress, ref string sType, ref string sLocation, ref string sUDN, ref int nLines)
        {
            bool bfound = false;
            try
            {
                // The file is read again here, so changes made by another process since the list
                // was loaded are seen.
                ModelerSetupCollection mdlSetup = new ModelerSetupCollection(m_ModelerSetupPath);
                ModelersByName mdls = mdlSetup.ModelerList;
                // nLines is the total number of entries, not the number of matches, and it is set
                // even when nothing matches; the delete flow uses it to refuse removing the last
                // printer.
                nLines = mdls.Count;
                for (int n = 0; n < mdls.Count; n++)
                {
                    Modeler mod = mdls.GetByIndex(n);
                    // An entry matches only when both name and address agree, so a renamed or
                    // re-addressed printer counts as absent and the callers reload the list
                    // instead.
                    if (mod.Name.Equals(sName) && mod.IPAddress.Equals(sIPAddress))
                    {
                        // sType receives DisplayType, the same form shown in column 1, so
                        // pvtDoDelete can pass it straight to pvtFindCompatibleType.
                        sType = mod.DisplayType;
                        sLocation = mod.Location;
                        sUDN = mod.UDN;
                        bfound = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any read failure reports not found, and the callers then reload the whole list.
                System.Diagnostics.Debug.WriteLine(string.Format("CATEX: ** Excep in PrinterList.pvtExistsInModelerSetup, [{0}]", ex.ToString()));
            }

            return bfound;
        }
        /// <summary>
        /// Removes the entries that match one or two keys and saves the file under the admin lock.
        /// It returns true once the save has run, even if no entry matched. Exceptions from
        /// reading, locking or saving reach the caller after the lock release is sent.
        /// </summary>
        private bool pvtDeleteFromModelerSetup(string sKey1, SearchKey eKey1, string sKey2, SearchKey eKey2)
        {
            //
            // if both keys are NONE, then we can't do anything
            if ((eKey1 == SearchKey.NONE) && (eKey2 == SearchKey.NONE))
                return false;

            bool bfound1;
            bool bfound2;
            // The lock command writes its reply into this 32-character buffer, and the capacity is
            // passed along with it.
            StringBuilder sTemp = new StringBuilder(32);

            bool bResult = false;

            //
            // wrap an atomic set around the settings update 
            //  to keep the background process from saving its stale settings
            //  while we are removing an entry
            try
            {
                // The file is read and edited in memory before the lock is taken; only the save
                // runs under it.
                ModelerSetupCollection mdlSetup = new ModelerSetupCollection(m_ModelerSetupPath);
                ModelersByName mdls = mdlSetup.ModelerList;

                for (int n = 0; n < mdls.Count; n++)
                {
                    bfound1 = false;
                    bfound2 = false;
                    bool dodelete = false;
                    Modeler mod = mdls.GetByIndex(n);
                    // Each key selects which stored field it is compared with. A NONE key sets no
                    // flag, so that flag stays false.
                    if (eKey1 == SearchKey.IP)
                    {
                        bfound1 = mod.IPAddress.Equals(sKey1);
                    }
                    else if (eKey1 == SearchKey.Name)
                    {
                        bfound1 = mod.Name.Equals(sKey1);
                    }
                    else if (eKey1 == SearchKey.UDN)
                    {
                        bfound1 = mod.UDN.Equals(sKey1);
                    }
                    if (eKey2 == SearchKey.IP)
                    {
                        bfound2 = mod.IPAddress.Equals(sKey2);
                    }
                    else if (eKey2 == SearchKey.Name)
                    {
                        bfound2 = mod.Name.Equals(sKey2);
                    }
                    else if (eKey2 == SearchKey.UDN)
                    {
                        bfound2 = mod.UDN.Equals(sKey2);
                    }
                    // OR behavior if one param is NONE
                    if ((eKey1 != SearchKey.NONE) && (eKey2 != SearchKey.NONE))
                    {
                        // With two keys, for example a name and an address, an entry is removed
                        // only when it has both; an entry with the same name but another address
                        // stays.
                        dodelete = (bfound1 && bfound2) ? true : false;
                    }
                    else
                    {
                        // When one key is NONE, its flag is always false, so the other key alone
                        // decides.
                        dodelete = (bfound1 || bfound2) ? true : false;
                    }
                    if (dodelete)
                    {
                        // Removing at n shifts the next entry down into slot n, and the loop then
                        // moves past it, so of two matches next to each other only the first is
                        // removed.
                        mdls.RemoveAt(n);
                    }
                }

                // Take the lock only after the in-memory list is edited and just before saving, so
                // it is held for the write alone; the finally block always sends adminDeleteLock,
                // even when the lock was never taken or an exception escapes.
                Module1.doSpdqCmd("adminCreateLock", sTemp, sTemp.Capacity);
                // A reply of "-1" means the lock was refused; throwing here skips the save, so the
                // file on disk stays as it was.
                if (string.Equals(sTemp.ToString(), "-1"))
                {
                    throw new Exception("Unable to acquire lock file");
                }

                // The whole list is written back to m_ModelerSetupPath, whether or not anything
                // was removed.
                mdlSetup.SaveModelerList(m_ModelerSetupPath);
                // Callers take true as leave to remove the matching ListView row, so the list
                // changes only after the file was saved.
                bResult = true;
            }
            finally
            {
                Module1.doSpdqCmd("adminDeleteLock", null, 0);
            }

            return bResult;
        }
        /// <summary>
        /// Appends one entry and saves it under the same lock protocol as
        /// pvtDeleteFromModelerSetup. It checks nothing for duplicates, so each caller first
        /// deletes entries that share the new name, address or UDN. Exceptions reach the caller
        /// after the lock release is sent.
        /// </summary>
        private void pvtAddToModelerSetup(ModelServerTypes.Modeler mod)
        {
            // wrap an atomic set around the settings update 
            //  to keep the background process from saving its stale settings
            //  while we are adding an entry
            try
            {
                // A fresh read means the new entry joins whatever the preceding deletes left in
                // the file.
                ModelerSetupCollection mdlSetup = new ModelerSetupCollection(m_ModelerSetupPath);
                mdlSetup.ModelerList.Add(mod);
                StringBuilder sTemp = new StringBuilder(32);
                // A "-1" reply throws before saving, so a refused lock leaves the file without the
                // new entry.
                Module1.doSpdqCmd("adminCreateLock", sTemp, sTemp.Capacity);
                if (string.Equals(sTemp.ToString(), "-1"))
                {
                    throw new Exception("Unable to acquire lock file");
                }
                // If the save fails, the exception passes through, and the caller never reaches
                // its own ListView update.
                mdlSetup.SaveModelerList(m_ModelerSetupPath);
            }
            finally
            {
                // The release is sent in every case, including when the lock was refused or never
                // requested.
                Module1.doSpdqCmd("adminDeleteLock", null, 0);
            }
        }
        /// <summary>
        /// Adds, removes or rewrites one ListView row. The three cases are chosen by sOldName and
        /// mod.Name, as the inner comment describes. The status strings fill their columns only
        /// when a row is added or rewritten.
        /// </summary>
        private ListViewItem pvtUpdateListViewModeler(string sOldName, string sOldIPAddress, ModelServerTypes.Modeler mod, string sStatus, string sModelTip, string sModelmaterialName, string sModelVol, string sSupportVol, string sElapsedTime, string sTimeRemaining)
        {
            ListViewItem lviResult = null;

            // An empty old name means add a new row; otherwise an empty new name means remove the
            // row named sOldName, and anything else updates the row matching both old name and old
            // address.
            if (sOldName.Equals(""))
            {
                // The array order must match the column order: name, display type, status,
                // elapsed, remaining, tip, material name, model volume, support volume, location,
                // address, UDN.
                string[] sItems = { mod.Name, ModelServerTypes.Modeler.DisplayTypeFromInternalMType(mod.InternalModel), sStatus, sElapsedTime, sTimeRemaining, sModelTip, sModelmaterialName, sModelVol, sSupportVol, mod.Location, mod.IPAddress, mod.UDN };
                lviResult = new ListViewItem(sItems);
                // The icon is picked by internal type and name, so a new row that is the current
                // printer gets its checked icon at once.
                lviResult.ImageIndex = pvtImageIndexFromInternalName(mod.InternalModel, mod.Name);
                lvPrinterList.Items.Add(lviResult);
                // Update repaints the list at once, so the new row is visible before any prompt
                // that follows.
                lvPrinterList.Update();
            }
            else
            {
                // An empty new name removes a row by sOldName alone; sOldIPAddress is not checked
                // in this branch.
                if (string.Equals(mod.Name, ""))
                {
                    //
                    // delete the "old" record
                    lviResult = pvtListViewGetByName(sOldName);

                    if (lviResult != null)
                    {
                        int nIndex = lvPrinterList.Items.IndexOf(lviResult);
                        if (nIndex >= 0)
                        {
                            // Only the first row with that name is removed.
                            lvPrinterList.Items.RemoveAt(nIndex);
                            lvPrinterList.Update();
                        }
                    }
                }
                else
                {
                    foreach (ListViewItem lvi in lvPrinterList.Items)
                    {
                        lviResult = lvi;
                        // Both the old name and the old address must match, so a row whose name or
                        // address has already changed is left as it is.
                        if (string.Equals(lviResult.Text, sOldName) && string.Equals(lviResult.SubItems[10].Text, sOldIPAddress))
                        {
                            lviResult.SubItems[0].Text = mod.Name;
                            lviResult.SubItems[1].Text = ModelServerTypes.Modeler.DisplayTypeFromInternalMType(mod.InternalModel);
                            // Columns 3 and 4 are not rewritten here, so the elapsed and remaining
                            // time arguments only take effect when a row is added.
                            lviResult.SubItems[2].Text = sStatus;
                            lviResult.SubItems[5].Text = sModelTip;
                            lviResult.SubItems[6].Text = sModelmaterialName;
                            lviResult.SubItems[7].Text = sModelVol;
                            lviResult.SubItems[8].Text = sSupportVol;
                            lviResult.SubItems[9].Text = mod.Location;
                            lviResult.SubItems[10].Text = mod.IPAddress;
                            lviResult.SubItems[11].Text = mod.UDN;
                            // The icon is recomputed because the type or name may have changed,
                            // and either one can change which icon of the pair applies.
                            lviResult.ImageIndex = pvtImageIndexFromInternalName(mod.InternalModel, mod.Name);
                            lvPrinterList.Update();
                            // Only the first row that matches is rewritten.
                            break;
                        }
                    } // lvi
                }
            }
            // When nothing matched in the update branch, this returns the last row looked at
            // rather than null.
            return lviResult;
        }
        /// <summary>
        /// Removes the first ListView row that matches one or two keys, read from the columns given
        /// by the key types. It mirrors a delete already saved by pvtDeleteFromModelerSetup.
        /// </summary>
        private void pvtDeleteFromListView(string sKey1, SearchKey eKey1, string sKey2, SearchKey eKey2)
        {
            // Key to column: Name is column 0, IP is column 10, UDN is column 11, and -1 means not
            // used; this is the same layout LoadModelerSetup builds.
            int nSubI2 = (eKey2 == SearchKey.Name) ? 0 : ((eKey2 == SearchKey.IP) ? 10 : ((eKey2 == SearchKey.UDN) ? 11 : -1));
            int nSubI1 = (eKey1 == SearchKey.Name) ? 0 : ((eKey1 == SearchKey.IP) ? 10 : ((eKey1 == SearchKey.UDN) ? 11 : -1));

            foreach (ListViewItem lvi in lvPrinterList.Items)
            {
                // A key string is read only when its column is in use, because of the
                // short-circuit test, so a NONE key may come with an empty string.
                bool b1 = ((nSubI1 >= 0) && sKey1.Equals(lvi.SubItems[nSubI1].Text)) ? true : false;
                bool b2 = ((nSubI2 >= 0) && sKey2.Equals(lvi.SubItems[nSubI2].Text)) ? true : false;
                // Same AND/OR rule as pvtDeleteFromModelerSetup, but only the first matching row
                // is removed, and the loop stops before the collection change could upset
                // enumeration.
                bool bFinalResult = ((nSubI1 >= 0) && (nSubI2 >= 0)) ? (b1 && b2) : (b1 || b2);
                // For example, a name and an address as keys remove a row only when both columns
                // match; with the address key NONE, the name alone decides.
                if (bFinalResult)
                {
                    int nIndex = lvPrinterList.Items.IndexOf(lvi);
                    if (nIndex >= 0)
                    {
                        lvPrinterList.Items.RemoveAt(nIndex);
                        lvPrinterList.Update();
                    }
                    break;
                }
            }
        }
        /// <summary>
        /// Collects the non-empty UDNs from column 11 in list order; duplicates are kept.
        /// pvtDoAddAuto gives them to the add dialog.
        /// </summary>
        private string[] pvtGetUDNModelers()
        {
            int i;
            ArrayList al = new ArrayList();
            foreach (ListViewItem lvi in lvPrinterList.Items)
            {
                string sUDN = lvi.SubItems[11].Text;
                // Rows added by address with no UDN found have an empty column 11 and are left
                // out.
                if (!sUDN.Equals(""))
                {
                    al.Add(sUDN);
                }
            }
            // The ArrayList is copied into a typed array of the same length, so an empty list
            // gives a zero-length array, not null.
            string[] sUDNs = new string[al.Count];
            for (i = 0; i < al.Count; i += 1)
            {
                sUDNs[i] = al[i] as string;
            }
            return sUDNs;
        }
        /// <summary>
        /// Looks up the UDN for an address in AllUdnModelers of a new AddPrinterAutoDialog, without
        /// showing the dialog. It returns the UDN of the first entry whose address matches exactly.
        /// It returns an empty string when nothing matches or when creating or reading the dialog
        /// throws.
        /// </summary>
        private string pvtFetchUDNforIP(string sIPAddress)
        {
            string sUDN = "";
            try
            {
                // Building the dialog is what yields the list of UDN printers; if that fails, the
                // empty result sends pvtConfirmModelerType down its address-only path during an
                // edit.
                AddPrinterAutoDialog dlg = new AddPrinterAutoDialog();
                ModelServerTypes.Modelers mdls = dlg.AllUdnModelers;
                for (int i = 0; i < mdls.Count; i += 1)
                {
                    ModelServerTypes.Modeler mod = mdls.GetByIndex(i);
                    // The match is exact text, so the same address written differently does not
                    // match.
                    if (string.Equals(mod.IPAddress, sIPAddress))
                    {
                        sUDN = mod.UDN;
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
            return sUDN;
        }
        /// <summary>
        /// Every edit, delete and add flow calls this at its end, so the buttons follow the new row
        /// count.
        /// </summary>
        private void pvtSetEditDeleteSensitivity()
        {
            // Edit and Delete need at least one row; Set Current needs two, since with one row it
            // is already the only choice.
            bool b = (lvPrinterList.Items.Count > 0) ? true : false;
            // With one row, Delete stays enabled, and pvtDoDelete answers with the cannot-delete
            // message instead of removing it.
            btnEdit.Enabled = b;
            btnDelete.Enabled = b;
            b = (lvPrinterList.Items.Count > 1) ? true : false;
            // For example, two rows enable all three buttons, one row disables only Set Current,
            // and an empty list disables all three.
            btnSetCurrent.Enabled = b;
        }
        /// <summary>
        /// Edits the printer in lviEdit. It confirms the entry is still in the file, shows the edit
        /// dialog, and checks the printer's real type and address. It then removes entries that
        /// would clash with the edited name or address, removes the original entry, adds the edited
        /// one and rebuilds its row, and finally decides which printer is current. If the entry is
        /// gone from the file, the list is reloaded instead.
        /// </summary>
        private void pvtDoEdit()
        {
            // Listeners are told a modal dialog is up for the whole flow. ModalDialogDown is
            // raised at the end, even when lviEdit is null.
            raise_ModalDialogUp();
            // lviOrigClone is the row itself, not a copy. The Clone taken below keeps the old
            // status values after this row is removed from the list.
            ListViewItem lviOrigClone = this.lviEdit;
            if (lviOrigClone != null)
            {
                // mod starts from the row's columns and is later replaced by the stored entry, if
                // the file has one by that name.
                Modeler mod = pvtModelerFromLVItem(lviOrigClone);

                string sType = null;
                string sLocation = null;
                string sUDN = null;
                // The candidate for the current printer, committed to _sCurrentModelerName only
                // after all file and list changes succeed.
                string sCurrentModelerName = _sCurrentModelerName;
                Modeler oldModel = new Modeler();
                // Passed to OnPrinterListChanged as the refresh flag; it turns true when the
                // current printer's address or type changes, or when the edit takes its name or
                // address.
                bool bRenamedType = false;
                // A false answer from any confirm handler skips every file and list change, and
                // the dialog's input is dropped.
                bool bDoQuery = true;
                // Keep a copy of the original row so its live status columns can be put back if
                // the edit changes nothing but location.
                ListViewItem lviOrigClone1 = (ListViewItem)lviOrigClone.Clone();
                // Only needed by pvtExistsInModelerSetup's signature; edit ignores the count.
                int nLines = 0;
                // The row's name and address must both match an entry in the file, or the list is
                // reloaded below.
                if (pvtExistsInModelerSetup(mod.Name, mod.IPAddress, ref sType, ref sLocation, ref sUDN, ref nLines))
                {
                    int nIndex = lvPrinterList.Items.IndexOf(lviEdit);
                    EditPrinterDialog dlg = new EditPrinterDialog();
                    // The dialog opens with the row's current values, including the display type
                    // from column 1.
                    dlg.SetFields(mod.Name, mod.Model, mod.IPAddress, mod.Location, mod.UDN);
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                    {
                        // A fresh Modeler gets the dialog's values. Only Materials is carried over
                        // from the stored entry, and it is replaced again further down.
                        Modeler edMod = new Modeler(); //[bug 14436]
                        // since we are editing, there should be a match somewhere in the modelersetup.
                        if (pvtLookupInModelerSetup(mod.Name, SearchKey.Name, ref oldModel))
                        {
                            // From here on, mod holds the file's entry, with its stored type and
                            // materials, instead of values read from the row.
                            mod = oldModel;
                        }
                        // Name, location, address and type come from the dialog, and the type is
                        // in internal form.
                        edMod.Name = dlg.ModelerName;
                        edMod.Location = dlg.ModelerLocation;
                        edMod.IPAddress = dlg.ModelerIPAddress;
                        edMod.InternalModel = dlg.ModelerType;
                        // The UDN is looked up again for the new address rather than kept from the
                        // old row, so a changed address can find a different UDN, or none.
                        edMod.UDN = pvtFetchUDNforIP(dlg.ModelerIPAddress);
                        edMod.Materials = mod.Materials;
                        string sFinalIPAddress = null;
                        string sFinalType = null;
                        // May replace the address and type with what the printer reports, showing
                        // a message when it does. On failure the dialog values are kept.
                        pvtConfirmModelerType(edMod.UDN, edMod.IPAddress, edMod.InternalModel, ref sFinalIPAddress, ref sFinalType);
                        edMod.IPAddress = sFinalIPAddress;
                        edMod.InternalModel = sFinalType;
                        // The display type is derived from the confirmed internal type, so column
                        // 1 and the internal type agree.
                        edMod.Model = Modeler.DisplayTypeFromInternalMType(edMod.InternalModel);
                        // the materials we send with pvtConfirmModelerType are hardcoded and not accurate, so we'll overwrite
                        // them here.[bug 15571]
                        StringBuilder sbMaterials = new StringBuilder(200);
                        // The material list is asked for with the confirmed type, so a type
                        // corrected by the check gets the materials of that type.
                        Module1.doSpdqCmd(string.Format("listModelMaterialTypes {0}", sFinalType), sbMaterials, sbMaterials.Capacity);
                        edMod.Materials = sbMaterials.ToString();
                        // This branch is taken when the printer being edited is the current
                        // printer, so it stays current under its new name.
                        if (string.Equals(_sCurrentModelerName, mod.Name))
                        {
                            sCurrentModelerName = edMod.Name;
                            // The stored and edited internal types go to the handler with no
                            // message text.
                            bDoQuery = raise_ConfirmCurrentModelerChange(mod.InternalModel, edMod.InternalModel, "");
                            // A change of address or type on the current printer counts as a
                            // rename of its type, and listeners are told to refresh.
                            bRenamedType = (string.Equals(edMod.IPAddress, mod.IPAddress) && string.Equals(edMod.InternalModel, mod.InternalModel)) ? false : true;
                        }
                        else
                        {
                            // If _sCurrentModelerName names no row, lviCurrent is null here and
                            // the current address, type and UDN are taken as empty.
                            ListViewItem lviCurrent = pvtListViewGetByName(_sCurrentModelerName);
                            // Reading the current row's address, type and UDN lets the checks
                            // below tell whether the edit takes over the current printer's name or
                            // address.
                            string sCurrentIPAddress = (lviCurrent != null) ? lviCurrent.SubItems[10].Text : "";
                            string sCurrentType = (lviCurrent != null) ? lviCurrent.SubItems[1].Text : "";
                            string sCurrentUDN = (lviCurrent != null) ? lviCurrent.SubItems[11].Text : "";
                            if (_sCurrentModelerName.Equals(edMod.Name) || sCurrentIPAddress.Equals(edMod.IPAddress))
                            {
                                // When the edit takes over the current printer's name or address,
                                // look for another printer of the same type to stay current, so
                                // the user is not asked to confirm a type change.
                                ListViewItem lvi = pvtFindCompatibleType(sCurrentType, mod.Name, sCurrentIPAddress, sCurrentUDN);
                                // With no compatible replacement, the edited printer itself
                                // becomes current.
                                if (lvi == null)
                                {
                                    sCurrentModelerName = edMod.Name;
                                    // The type-change prompt runs only when listeners report that
                                    // a type change clears something.
                                    if (raise_QueryTypeChangeCausesClear())
                                    {
                                        // The current row's display type is compared with the
                                        // edited display type, so when they are equal no prompt
                                        // appears and bDoQuery stays true.
                                        if (!string.Equals(sCurrentType, edMod.Model))
                                        {
                                            string sMsg = _rmApp.GetString("PrinterList.EditPrinterWillCause");
                                            string sOldInternalType = ModelServerTypes.Modeler.InternalTypeFromDisplayMType(sCurrentType);
                                            // The old type is turned back into internal form so
                                            // both arguments are internal types.
                                            bDoQuery = raise_ConfirmCurrentModelerChange(sOldInternalType, edMod.InternalModel, sMsg);
                                        }
                                    }
                                }
                                else
                                {
                                    // A same-type replacement becomes current and no prompt is
                                    // needed.
                                    sCurrentModelerName = lvi.Text;
                                }
                                // This flag is set whether or not a replacement was found, so
                                // listeners are always told to refresh here.
                                bRenamedType = true;
                            }
                        }
                        // The steps run in a set order: the entry with the edited name and the
                        // address found for it is deleted, then entries with the edited address,
                        // then the original entry by its old name. Each lookup reads the file
                        // after the previous save. When name and address are unchanged, the first
                        // step already removes the original, and the last delete just saves an
                        // unchanged file.
                        if (bDoQuery)
                        {
                            //
                            // now we want to enforce the following (see [bug 16455])
                            // remove any entries with the same name
                            if (pvtLookupInModelerSetup(edMod.Name, SearchKey.Name, ref oldModel) && pvtDeleteFromModelerSetup(edMod.Name, SearchKey.Name, oldModel.IPAddress, SearchKey.IP))
                            {
                                // remove ListViewItem (by name)
                                pvtDeleteFromListView(edMod.Name, SearchKey.Name, oldModel.IPAddress, SearchKey.IP);
                            }
                            //
                            // remove any entries with the same netaddr
                            if (pvtLookupInModelerSetup(edMod.IPAddress, SearchKey.IP, ref oldModel) && pvtDeleteFromModelerSetup(edMod.IPAddress, SearchKey.IP, "", SearchKey.NONE))
                            {
                                // remove ListViewItem (by netaddr )
                                pvtDeleteFromListView(edMod.IPAddress, SearchKey.IP, "", SearchKey.NONE);
                            }
                            //
                            // remove the original entry
                            //
                            if (pvtDeleteFromModelerSetup(mod.Name, SearchKey.Name, "", SearchKey.NONE))
                            {
                                // remove ListViewItem (by name)
                                pvtDeleteFromListView(mod.Name, SearchKey.Name, "", SearchKey.NONE);
                            }
                            // If only the location changed, the row keeps its status values;
                            // otherwise the columns start empty until the next status update.
                            bool bNameOrIPTypeOrNetAddrChange = (string.Equals(mod.Name, edMod.Name) && string.Equals(mod.IPAddress, edMod.IPAddress) && string.Equals(mod.InternalModel, edMod.InternalModel)) ? false : true;
                            //
                            // add the new entry
                            //
                            pvtAddToModelerSetup(edMod);
                            //
                            // update the visual list
                            //
                            string s = "";
                            // The edited entry is in the file at this point, and the original row
                            // has already left the list.
                            ListViewItem lvi;
                            if (bNameOrIPTypeOrNetAddrChange)
                            {
                                // With an empty old name, pvtUpdateListViewModeler appends a new
                                // row, and its status columns stay empty.
                                lvi = pvtUpdateListViewModeler(s, s, edMod, s, s, s, s, s, s, s);
                            }
                            else
                            {
                                // The arguments follow pvtUpdateListViewModeler's parameter order,
                                // not the column order: status from column 2, tip 5, material 6,
                                // model volume 7, support volume 8, then elapsed 3 and remaining
                                // 4.
                                lvi = pvtUpdateListViewModeler(s, s, edMod, lviOrigClone1.SubItems[2].Text, lviOrigClone1.SubItems[5].Text, lviOrigClone1.SubItems[6].Text, lviOrigClone1.SubItems[7].Text, lviOrigClone1.SubItems[8].Text, lviOrigClone1.SubItems[3].Text, lviOrigClone1.SubItems[4].Text);
                            }
                            // When the update path is not taken, lvi is a newly added row, because
                            // the original was deleted above; it is selected only if nothing else
                            // is.
                            if (lvPrinterList.Items.Count > 0 && lvPrinterList.SelectedItems.Count == 0)
                            {
                                lvi.Selected = true;
                            }
                            //
                            // raise sink
                            //
                            if (bNameOrIPTypeOrNetAddrChange)
                            {
                                // _sCurrentModelerName still holds the name from before this edit
                                // when it is passed here; the new value is committed two steps
                                // later.
                                raise_OnPrinterListChanged(mod.Name, edMod.Name, _sCurrentModelerName, bRenamedType);
                            }
                            // Compare against the old field before it is overwritten, so
                            // CurrentModelerChanged fires only on a real change.
                            if (!_sCurrentModelerName.Equals(sCurrentModelerName))
                            {
                                raise_CurrentModelerChanged(sCurrentModelerName);
                            }
                            // Committed only after the file and list changes above, so a declined
                            // prompt leaves the current printer unchanged.
                            _sCurrentModelerName = sCurrentModelerName;
                            // Runs after the commit, so the checked icon follows the new current
                            // name.
                            pvtRefreshLVImageIndex();
                        }
                    }
                }
                else
                {
                    // When the row is no longer in the file, the list is rebuilt from the file
                    // rather than edited.
                    LoadModelerSetup();
                }
                // Focus returns to the list in every outcome, including a cancelled dialog.
                lvPrinterList.Focus();
                pvtSetEditDeleteSensitivity();
            } // If Not (lviEdit Is Nothing) Then

            // Raised even when lviEdit was null, which pairs it with the ModalDialogUp at the top.
            raise_ModalDialogDown();
        }
        /// <summary>
        /// Deletes the printer in lviEdit after checking that it is still in the file and is not
        /// the last entry. If it is the current printer, a same-type replacement is chosen, or else
        /// any other row, and confirmed before anything is removed. The entry leaves the file
        /// first, then the list, and then the current name, the icons and the listeners are
        /// updated.
        /// </summary>
        private void pvtDoDelete()
        {
            if (this.lviEdit != null)
            {
                // The row is matched in the file by both name and address, taken from columns 0
                // and 10.
                string sNameToDelete = this.lviEdit.SubItems[0].Text;
                string sNetAddrToDelete = this.lviEdit.SubItems[10].Text;
                string sTypeToDelete = null;
                string sLocation = null;
                string sUDN = null;
                string sCurrentModelerName = _sCurrentModelerName;
                // Becomes true only when the current printer is deleted, and is passed to
                // OnPrinterListChanged as the refresh flag.
                bool bDoQuery = false;
                // Cleared only when the type-change prompt is shown, so the user is never asked
                // twice.
                bool bAskUser = true;
                bool bRenamedTypeCaesar = false;
                int nLines = 0;
                // The ref outputs provide the display type and UDN used to search for a
                // replacement; nLines is checked next.
                if (pvtExistsInModelerSetup(sNameToDelete, sNetAddrToDelete, ref sTypeToDelete, ref sLocation, ref sUDN, ref nLines))
                {
                    // The last remaining printer can never be deleted; with one entry the user
                    // gets a message instead.
                    if (nLines > 1)
                    {
                        ListViewItem lviReplacement;
                        // The position of the row being deleted, used only to choose a fallback
                        // row.
                        int nIndex = lvPrinterList.Items.IndexOf(lviEdit);
                        //
                        // if we are deleting the Current Modeler,
                        // we must find a replacement
                        if (string.Equals(sNameToDelete, _sCurrentModelerName))
                        {
                            // The replacement must match the deleted printer's display type and
                            // differ from it by name, address and UDN.
                            lviReplacement = pvtFindCompatibleType(sTypeToDelete, sNameToDelete, sNetAddrToDelete, sUDN);
                            if (lviReplacement == null)
                            {
                                //
                                // just grab any item in the list that is not the one to be deleted
                                if (nIndex == 0)
                                {
                                    // Row 1 is taken when the deleted row is first, otherwise row
                                    // 0. With three rows, deleting row 0 picks row 1 and deleting
                                    // row 2 picks row 0.
                                    lviReplacement = lvPrinterList.Items[1];
                                }
                                else
                                {
                                    lviReplacement = lvPrinterList.Items[0];
                                }
                                // Inform the user of the type change
                                if (raise_QueryTypeChangeCausesClear())
                                {
                                    // The prompt text comes from the application resources under a
                                    // key specific to delete.
                                    string sMsg = _rmApp.GetString("PrinterList.DeletePrinterWillCause");
                                    string sOldType = ModelServerTypes.Modeler.InternalTypeFromDisplayMType(sTypeToDelete);
                                    // Both types are given to the handler in internal form,
                                    // converted from column 1 display text.
                                    string sNewType = ModelServerTypes.Modeler.InternalTypeFromDisplayMType(lviReplacement.SubItems[1].Text);
                                    // The type-change prompt stands in for the yes/no removal
                                    // prompt, and its answer decides whether the delete goes
                                    // ahead.
                                    bAskUser = false;
                                    bRenamedTypeCaesar = raise_ConfirmCurrentModelerChange(sOldType, sNewType, sMsg);
                                }
                            }
                            // The replacement becomes current only if the user agrees and the
                            // delete goes ahead.
                            sCurrentModelerName = lviReplacement.Text;
                            bDoQuery = true;
                        }
                        // The plain yes/no prompt appears when the deleted printer is not current,
                        // when a compatible replacement exists, or when listeners report that no
                        // type change clears anything.
                        if (bAskUser)
                        {
                            StringBuilder sMsg = new StringBuilder();
                            sMsg.AppendFormat(_rmApp.GetString("PrinterList.RemoveConnectionQuery"), sNameToDelete);
                            // Yes is the default button, so pressing Enter confirms the delete.
                            bRenamedTypeCaesar = (MessageBox.Show(sMsg.ToString(),
                                                                  _rmApp.GetString("ProductLineFullPlural"),
                                                                  MessageBoxButtons.YesNo,
                                                                  MessageBoxIcon.Question,
                                                                  MessageBoxDefaultButton.Button1) == DialogResult.Yes);
                        }
                        // Despite the name, this flag holds the user's consent to delete, from
                        // either prompt.
                        if (bRenamedTypeCaesar)
                        {
                            // Both keys are used, so only the entry with this name and address
                            // leaves the file, and the row follows only if the save completed.
                            if (pvtDeleteFromModelerSetup(sNameToDelete, SearchKey.Name, sNetAddrToDelete, SearchKey.IP))
                            {
                                pvtDeleteFromListView(sNameToDelete, SearchKey.Name, sNetAddrToDelete, SearchKey.IP);
                            }
                            //
                            // post-process pvtDeleteFromModelerSetupNameNetAddr : Set the _sCurrentModelerName
                            _sCurrentModelerName = sCurrentModelerName;
                            // Selects the new current row if it is present; otherwise the
                            // selection is left as the list has it after the removal.
                            ListViewItem lvi = pvtListViewGetByName(sCurrentModelerName);
                            if (lvi != null)
                            {
                                lvi.Selected = true;
                            }
                            // Runs after the name is committed, so the replacement row gets its
                            // checked icon.
                            pvtRefreshLVImageIndex();
                            // The new name is passed empty. This flow raises no
                            // CurrentModelerChanged, so listeners learn of a replacement current
                            // printer through this event and its flag.
                            raise_OnPrinterListChanged(sNameToDelete, "", _sCurrentModelerName, bDoQuery);
                        }
                    }
                    else
                    {
                        // Reached when the file holds one entry or fewer, and nothing is removed.
                        MessageBox.Show(_rmApp.GetString("PrinterList.CannotDeleteLastModeler"),
                                        _rmApp.GetString("ProductLineFullPlural"),
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Exclamation);
                    }
                }
                else
                {
                    // When the entry cannot be found in the file, the list is rebuilt from the
                    // file.
                    LoadModelerSetup();
                }
                lvPrinterList.Focus();
                pvtSetEditDeleteSensitivity();
            } // If Not (lviEdit Is Nothing) Then
        }
        /// <summary>
        /// Shows the network add dialog and adds each printer the user picked. For each one it
        /// checks for a collision with the current printer, asks for confirmation if needed,
        /// removes entries that share the name, UDN or address, adds the printer to the file and
        /// the list, and settles the current name. OnPrinterListChanged is raised once at the end
        /// of the batch.
        /// </summary>
        private void pvtDoAddAuto()
        {
            // Reused by each lookup, and reset for each printer in the loop.
            Modeler oldModel = null;
            raise_ModalDialogUp();
            AddPrinterAutoDialog dlg = null;
            try
            {
                // Creating the dialog can throw, and the catch treats that as the printer service
                // being unreachable.
                dlg = new AddPrinterAutoDialog();
            }
            catch (Exception)
            {
                // After the error box, focus and the modal flag are restored before the early
                // return, which matches the normal exit.
                MessageBox.Show(_rmApp.GetString("AddPrinterAutoDialog.3DPrinterServiceErrorText"),
                                _rmStr.GetString("PrinterList.AddFromNetworkErrorTitle"),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Hand);
                lvPrinterList.Focus();
                raise_ModalDialogDown();
                return;
            }
            // The dialog receives the UDNs already listed, this list's small icons and two icon
            // callbacks, so it draws printers with the same image slots.
            dlg.ExistingUDNModelers = pvtGetUDNModelers();
            dlg.ModelerSmallImageList = lvPrinterList.SmallImageList;
            // pvtImageIndexFromInternalName reads _sCurrentModelerName, so icons in the dialog
            // mark the current printer as this list does.
            dlg.ClientImageIndexDelegate = new AddPrinterAutoDialog.ClientImageIndexHandler(pvtImageIndexFromInternalName);
            dlg.ClientExistingUDNIndexDelegate = new AddPrinterAutoDialog.ClientExistingUDNIndexHandler(pvtExistingUDNImageIndex);
            // A cancel skips everything up to the focus and button refresh.
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                // The printers are handled in the dialog's order, and each one sees the file and
                // list as the earlier ones left them.
                ModelServerTypes.Modelers mdlsToAdd = dlg.ModelersToAdd;
                bool bCurrNeedsRefresh = false;
                for (int i = 0; i < mdlsToAdd.Count; i += 1)
                {
                    Modeler mod = mdlsToAdd.GetByIndex(i);
                    // A fresh Modeler for each printer keeps one printer's matches from leaking
                    // into the next.
                    oldModel = new Modeler();
                    bool bProceed = true;
                    // Reset from the field each time, because the field may have been changed by
                    // the previous printer.
                    string sCurrentModelerName = _sCurrentModelerName;
                    ListViewItem lviCurrent = pvtListViewGetByName(_sCurrentModelerName);
                    // If no current row exists, curMod is a default Modeler built from a null row.
                    Modeler curMod = pvtModelerFromLVItem(lviCurrent);
                    //
                    // does the new entry collide with the Current Modeler?
                    if (string.Equals(mod.Name, curMod.Name) || string.Equals(mod.IPAddress, curMod.IPAddress) || string.Equals(mod.UDN, curMod.UDN))
                    {
                        // The search uses the current printer's display type and the new printer's
                        // name, address and UDN, so the chosen replacement is neither of them.
                        ListViewItem lvi = pvtFindCompatibleType(curMod.Model, mod.Name, mod.IPAddress, mod.UDN);
                        if (lvi == null)
                        {
                            // With no replacement, the newly added printer becomes current.
                            sCurrentModelerName = mod.Name;
                            // The prompt appears only when listeners report that a type change
                            // clears something and the internal types really differ.
                            if (raise_QueryTypeChangeCausesClear() && !string.Equals(mod.InternalModel, curMod.InternalModel))
                            {
                                string sMsg = _rmApp.GetString("PrinterList.AddPrinterWillCause");
                                bProceed = raise_ConfirmCurrentModelerChange(curMod.InternalModel, mod.InternalModel, sMsg);
                            }
                        }
                        else
                        {
                            // A same-type replacement becomes current without a prompt.
                            sCurrentModelerName = lvi.Text;
                        }
                        // Once any printer collides, the flag stays true for the rest of the batch
                        // and is passed to the single change event.
                        bCurrNeedsRefresh = true;
                        // Declining skips only this printer; the others picked in the dialog are
                        // still processed.
                        if (!bProceed)
                        {
                            continue;
                        }
                    }
                    //
                    // remove any entries with the same name, keeping a known location
                    if (pvtLookupInModelerSetup(mod.Name, SearchKey.Name, ref oldModel))
                    {
                        // A blank location on the new printer takes the stored one. For example, a
                        // stored "Lab" with a new "" gives "Lab", but a new "Shop" is kept.
                        if (!string.Equals(oldModel.Location, "") && string.Equals(mod.Location, ""))
                        {
                            mod.Location = oldModel.Location;
                        }
                        // The stored entry's address is used, so only the entry with this name and
                        // that address is deleted.
                        if (pvtDeleteFromModelerSetup(mod.Name, SearchKey.Name, oldModel.IPAddress, SearchKey.IP))
                        {
                            pvtDeleteFromListView(mod.Name, SearchKey.Name, oldModel.IPAddress, SearchKey.IP);
                        }
                    }
                    //
                    // remove any entries with the same UDN
                    if (pvtLookupInModelerSetup(mod.UDN, SearchKey.UDN, ref oldModel))
                    {
                        if (!string.Equals(oldModel.Location, "") && string.Equals(mod.Location, ""))
                        {
                            mod.Location = oldModel.Location;
                        }
                        // Every entry with this UDN is removed, whatever its name or address.
                        if (pvtDeleteFromModelerSetup(mod.UDN, SearchKey.UDN, "", SearchKey.NONE))
                        {
                            pvtDeleteFromListView(mod.UDN, SearchKey.UDN, "", SearchKey.NONE);
                        }
                    }
                    //
                    // remove any entries with the same netaddr
                    if (pvtLookupInModelerSetup(mod.IPAddress, SearchKey.IP, ref oldModel))
                    {
                        if (!string.Equals(oldModel.Location, "") && string.Equals(mod.Location, ""))
                        {
                            mod.Location = oldModel.Location;
                        }
                        // Every entry with this address is removed, so an address moved to the new
                        // printer leaves no stale entry behind.
                        if (pvtDeleteFromModelerSetup(mod.IPAddress, SearchKey.IP, "", SearchKey.NONE))
                        {
                            pvtDeleteFromListView(mod.IPAddress, SearchKey.IP, "", SearchKey.NONE);
                        }
                    }
                    // By now no stored entry shares the new printer's name, UDN or address,
                    // provided each delete saved.
                    pvtAddToModelerSetup(mod);
                    string s = "";
                    // With an empty old name, a new row is appended with empty status columns.
                    pvtUpdateListViewModeler(s, s, mod, s, s, s, s, s, s, s);
                    pvtListViewSelectByName(mod.Name);
                    // Committed for each printer, so the next printer's collision check runs
                    // against the current printer this one chose.
                    _sCurrentModelerName = sCurrentModelerName;
                    // Moves the checked icon to match the name just committed.
                    pvtRefreshLVImageIndex();
                }
                // Raised once after the whole batch, with empty names, even if every printer was
                // skipped.
                raise_OnPrinterListChanged("", "", _sCurrentModelerName, bCurrNeedsRefresh);
            }
            lvPrinterList.Focus();
            pvtSetEditDeleteSensitivity();
            raise_ModalDialogDown();
        }
        /// <summary>
        /// Shows the manual add dialog and adds one printer by address. It checks the type with the
        /// printer, fetches its materials, handles a collision with the current printer, removes
        /// entries that share the name or address, adds the printer to the file and the list, and
        /// raises OnPrinterListChanged.
        /// </summary>
        private void pvtDoAddManual()
        {
            Modeler oldModel = null;
            bool bProceed = true;
            raise_ModalDialogUp();
            // Unlike the network dialog, this one is built without a try, because building it does
            // not contact the printer service.
            AddPrinterManualDialog dlg = new AddPrinterManualDialog();
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                Modeler mod = new Modeler();
                mod.Name = dlg.ModelerName;
                mod.Location = dlg.ModelerLocation;
                mod.IPAddress = dlg.ModelerIPAddress;
                mod.InternalModel = dlg.ModelerType;
                // The UDN found here is stored with the entry, although the type check below
                // ignores it.
                mod.UDN = pvtFetchUDNforIP(dlg.ModelerIPAddress);
                oldModel = new Modeler();
                bool bCurrNeedsRefresh = false;
                string sFinalIPAddress = null;
                string sFinalType = null;
                // An empty UDN makes the check go by address only, even when pvtFetchUDNforIP
                // found a UDN for it.
                pvtConfirmModelerType("", mod.IPAddress, mod.InternalModel, ref sFinalIPAddress, ref sFinalType);
                // The check's address and type replace the dialog's; on failure the dialog values
                // come back unchanged.
                mod.IPAddress = sFinalIPAddress;
                mod.InternalModel = sFinalType;
                mod.Model = Modeler.DisplayTypeFromInternalMType(mod.InternalModel);
                StringBuilder sbMaterials = new StringBuilder(200);
                // The materials are fetched for the confirmed type, as in pvtDoEdit.
                Module1.doSpdqCmd(string.Format("listModelMaterialTypes {0}", sFinalType), sbMaterials, sbMaterials.Capacity);
                mod.Materials = sbMaterials.ToString();
                // The candidate current name, committed only if the add goes ahead.
                string sCurrentModelerName = _sCurrentModelerName;
                ListViewItem lviCurrent = pvtListViewGetByName(_sCurrentModelerName);
                // If no current row exists, curMod is a default Modeler built from a null row.
                Modeler curMod = pvtModelerFromLVItem(lviCurrent);
                //
                // does the new entry collide with the Current Modeler?
                if (string.Equals(mod.Name, curMod.Name) || string.Equals(mod.IPAddress, curMod.IPAddress))
                {
                    // An empty UDN makes pvtFindCompatibleType ignore UDNs and compare only name
                    // and address.
                    ListViewItem lvi = pvtFindCompatibleType(curMod.Model, mod.Name, mod.IPAddress, "");
                    if (lvi == null)
                    {
                        sCurrentModelerName = mod.Name;
                        // The prompt needs both a report from listeners that type changes clear
                        // something and a real difference in internal type.
                        if (raise_QueryTypeChangeCausesClear() && !string.Equals(mod.InternalModel, curMod.InternalModel))
                        {
                            string sMsg = _rmApp.GetString("PrinterList.AddPrinterWillCause");
                            bProceed = raise_ConfirmCurrentModelerChange(curMod.InternalModel, mod.InternalModel, sMsg);
                        }
                    }
                    else
                    {
                        sCurrentModelerName = lvi.Text;
                    }
                    // Passed as the refresh flag so listeners know the current printer may have
                    // changed.
                    bCurrNeedsRefresh = true;
                }
                // If the user declines the type change, nothing is removed or added and no change
                // event is raised.
                if (bProceed)
                {
                    //
                    // remove any entries with the same name
                    if (pvtLookupInModelerSetup(mod.Name, SearchKey.Name, ref oldModel) && pvtDeleteFromModelerSetup(mod.Name, SearchKey.Name, oldModel.IPAddress, SearchKey.IP))
                    {
                        // Only the entry with this name and the stored address is deleted, in the
                        // file and then in the list.
                        pvtDeleteFromListView(mod.Name, SearchKey.Name, oldModel.IPAddress, SearchKey.IP);
                    }
                    //
                    // remove any entries with the same netaddr
                    if (pvtLookupInModelerSetup(mod.IPAddress, SearchKey.IP, ref oldModel) && pvtDeleteFromModelerSetup(mod.IPAddress, SearchKey.IP, "", SearchKey.NONE))
                    {
                        pvtDeleteFromListView(mod.IPAddress, SearchKey.IP, "", SearchKey.NONE);
                    }
                    // The new entry goes in after both clash deletes have been saved.
                    pvtAddToModelerSetup(mod);
                    string s = "";
                    // With an empty old name, a new row is appended with empty status columns.
                    pvtUpdateListViewModeler(s, s, mod, s, s, s, s, s, s, s);
                    pvtListViewSelectByName(mod.Name);
                    // Committed after the row exists, so the icon refresh below can mark it.
                    _sCurrentModelerName = sCurrentModelerName;
                    pvtRefreshLVImageIndex();
                    // The old name is passed empty and the new name is that of the added printer.
                    raise_OnPrinterListChanged("", mod.Name, _sCurrentModelerName, bCurrNeedsRefresh);
                }
            }
            lvPrinterList.Focus();
            pvtSetEditDeleteSensitivity();
            raise_ModalDialogDown();
        }
        /// <summary>
        /// The new values start as the old ones and are replaced only when the check reports a
        /// different type or, for UPnP printers, a different address; errors leave the inputs
        /// unchanged.
        /// </summary>
        private void pvtConfirmModelerType(string sUDN, string sIPOld, string sTypeOld, ref string sIPNew, ref string sTypeNew)
        {
            // The outputs are preset to the inputs, so every early failure returns the caller's
            // own values.
            sIPNew = sIPOld;
            sTypeNew = sTypeOld;
            string sFoundIPAddress = null;
            string sFoundType = null;
            string sError = "";
            // The wait box and any message boxes below run inside this ModalDialogUp/Down pair, on
            // top of the caller's own pair.
            raise_ModalDialogUp();
            ModalBox box = new ModalBox(_rmApp.GetString("PrinterList.PrinterVerificationTitle"), _rmApp.GetString("PrinterList.PrinterVerificationText"));
            try
            {
                // The box is shown without blocking and then painted, together with this control,
                // before the verification call, which runs on this thread.
                box.Show();
                this.Update();
                box.Update();
                // An empty UDN means a printer added by address; otherwise the UPnP path may also
                // report a new address.
                if (sUDN.Equals(""))
                {
                    // The address path fills only the type; sFoundIPAddress stays null here.
                    sError = raise_ConfirmOldModelerInfo(sIPOld, ref sFoundType);
                }
                else
                {
                    // The UDN path may report both a type and the printer's present address.
                    sError = raise_ConfirmUPnPModelerInfo(sUDN, ref sFoundIPAddress, ref sFoundType);
                }
            }
            finally
            {
                // The box closes even if a verification handler throws.
                box.Close();
            }
            // Repaints the area the box covered before any message box opens.
            this.Update();
            raise_ModalDialogDown();
            // With no handler attached, the raise methods return null and the Equals calls here
            // throw.
            if (!sError.Equals(""))
            {
                // A non-empty error text means the printer could not be reached. Type and address
                // stay as given.
                MessageBox.Show(this,
                                _rmApp.GetString("PrinterList.PrinterVerificationDisconnected"),
                                _rmApp.GetString("PrinterList.PrinterVerificationTitle"),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Asterisk);
            }
            else if (sFoundType.Equals(""))
            {
                // The printer answered but reported no type, so the given type is kept.
                MessageBox.Show(this,
                                _rmApp.GetString("PrinterList.InvalidPrinterType"),
                                _rmApp.GetString("PrinterList.PrinterVerificationTitle"),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Asterisk);
            }
            else if (!sFoundType.Equals(sTypeOld))
            {
                // The message shows the found type in display form. For example, entering "kona"
                // when the printer reports "lanai" shows the display name for "lanai".
                string sMsg = string.Format(_rmApp.GetString("PrinterList.PrinterTypeChanged"), ModelServerTypes.Modeler.DisplayTypeFromInternalMType(sFoundType));
                MessageBox.Show(this,
                                sMsg,
                                _rmApp.GetString("PrinterList.PrinterVerificationTitle"),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Asterisk);
                // Only the type is replaced here; whether the address changes is decided
                // separately below.
                sTypeNew = sFoundType;
            }
            // The address is compared only for UPnP printers, and only when the check succeeded
            // and returned a non-empty address.
            if (sError.Equals("") && !sUDN.Equals("") && !sFoundIPAddress.Equals("") && !sFoundIPAddress.Equals(sIPOld))
            {
                // The message names the address the printer reported.
                string sMsg = string.Format(_rmApp.GetString("PrinterList.PrinterIPChanged"), sFoundIPAddress);
                MessageBox.Show(this,
                                sMsg,
                                _rmApp.GetString("PrinterList.PrinterVerificationTitle"),
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Asterisk);
                // The UPnP result wins, so the caller stores the address the printer reported, not
                // the one the user typed.
                sIPNew = sFoundIPAddress;
            }
        }
        /// <summary>
        /// Returns the first row, in list order, whose column 1 display text equals sType and which
        /// differs from the given printer, or null. Callers pass display types: curMod.Model, the
        /// stored DisplayType, or column 1 text.
        /// </summary>
        private ListViewItem pvtFindCompatibleType(string sType, string sName, string sIPAddress, string sUDN)
        {
            ListViewItem lviResult;

            foreach (ListViewItem lvi in lvPrinterList.Items)
            {
                lviResult = lvi;
                // The type test is exact text, so an internal type name passed here would match no
                // row.
                if (lviResult.SubItems[1].Text.Equals(sType))
                {
                    string sFoundName = lviResult.SubItems[0].Text;
                    string sFoundIPAddress = lviResult.SubItems[10].Text;
                    string sFoundUDN = lviResult.SubItems[11].Text;
                    // A replacement must be of the same type and differ from the candidate by name
                    // and address; UDN is compared only when one is given, so it can never be the
                    // printer being replaced.
                    if (!sFoundName.Equals(sName) && !sFoundIPAddress.Equals(sIPAddress) && (sUDN.Equals("") || !sFoundUDN.Equals(sUDN)))
                    {
                        // The first suitable row wins, so which replacement is picked depends on
                        // the list's current sort order.
                        return lviResult;
                    }
                }
            }
            // Null tells callers that no same-type printer can take over.
            return null;
        }

        private void lvPrinterList_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Columns other than the volume and time columns compare as plain text.
            NumType eNT = NumType.NotNumber;

            //
            // update the sort order
            if (e.Column != _sortColumn)
            {
                // New column, start with Ascending
                _sortColumn = e.Column;
                // A new column always starts ascending, whatever order the previous column used.
                lvPrinterList.Sorting = SortOrder.Ascending;
            }
            else
            {
                // Reverse sort order; 
                if (lvPrinterList.Sorting == SortOrder.Ascending)
                {
                    // Clicking the same column again flips the order. From None, which the list
                    // has before any sort, the order becomes Ascending.
                    lvPrinterList.Sorting = SortOrder.Descending;
                }
                else
                {
                    lvPrinterList.Sorting = SortOrder.Ascending;
                }
            }
            //
            // see if this column needs Special attention
            if ((_sortColumn == this.colModelMatlVol.Index) || (_sortColumn == this.colSupportMatlVol.Index))
            {
                //
                // ModelerState.SizeAndMaterialEstimate() handles formats like
                //
                //      "20.004 x 20.112 x 35.891 in (121.001, 6.015 cu in)"
                //
                // by retaining just the third number (6.015) and the units (cu, in)
                eNT = NumType.Volume;
            }
            else if ((_sortColumn == this.colTimeRemain.Index) || (_sortColumn == this.colElapsedTime.Index))
            {
                //
                // ModelerState.TimeRemainingEstimate() handles format like
                //
                //     "12 hour(s) 31 minutes"
                eNT = NumType.Duration;
            }
            // Volume and time columns use their own kind of number so they sort by value, not as
            // text.
            lvPrinterList.ListViewItemSorter = new ListViewItemComparer(e.Column, lvPrinterList.Sorting, eNT);
        }

        /// <summary>
        /// On a single right click, stores the row under the pointer in lviEdit and opens the
        /// printer menu at the click point.
        /// </summary>
        private void lvPrinterList_MouseUp(object sender, MouseEventArgs e)
        {
            MouseButtons mbtn = e.Button;
            int nclicks = e.Clicks;
            // Every mouse-up is written to debug output with its button and click count.
            System.Diagnostics.Debug.WriteLine(string.Format("MouseUp: Button:{0}, Clicks:{1}", 
                                                             mbtn.ToString(), 
                                                             nclicks.ToString()));
            // A right click takes the row under the pointer as the edit target, even if it differs
            // from the selection; clicking empty space clears lviEdit, so the menu does not open.
            if ((e.Button == MouseButtons.Right) && (e.Clicks == 1))
            {
                // The point is in list coordinates, which is what ctxmenPrinter.Show expects when
                // given lvPrinterList.
                Point pt = new Point();
                pt.X = e.X;
                pt.Y = e.Y;
                // GetItemAt returns null over empty space, and that null replaces any earlier
                // lviEdit.
                ListViewItem lvi = lvPrinterList.GetItemAt(e.X, e.Y);
                this.lviEdit = lvi;
                if (lvi != null)
                {
                    lvi.Selected = true;
                    // The row is selected before the menu opens, so Set Current, which reads the
                    // selection, acts on the same row as Edit and Delete.
                    ctxmenPrinter.Show(lvPrinterList, pt);
                }
            }
        }

        /// <summary>
        /// MouseDown fires for each click of a double-click, so the stored button belongs to the
        /// second click.
        /// </summary>
        private void lvPrinterList_MouseDown(object sender, MouseEventArgs e)
        {
            // DoubleClick carries no button, so the button from the last MouseDown is kept to let
            // only a left double-click open the editor.
            _mButton = e.Button;
        }

        /// <summary>
        /// Opens the editor only for a left double-click, when processing is not busy and a row is
        /// selected.
        /// </summary>
        private void lvPrinterList_DoubleClick(object sender, EventArgs e)
        {
            if (((_mButton == MouseButtons.Left) && (!_busyProcessing)) && lvPrinterList.SelectedItems.Count > 0)
            {
                // With MultiSelect off, SelectedItems holds at most one row.
                this.lviEdit = lvPrinterList.SelectedItems[0];
                pvtDoEdit();
            }
        }

        /// <summary>
        /// Relies on lviEdit having been set by the right click that opened this menu.
        /// </summary>
        private void mnuEdit_Click(object sender, EventArgs e)
        {
            pvtDoEdit();
        }

        /// <summary>
        /// Acts on the row the right click stored, not on a fresh read of the selection.
        /// </summary>
        private void mnuDelete_Click(object sender, EventArgs e)
        {
            pvtDoDelete();
        }

        /// <summary>
        /// Switching views keeps the items and both image lists; only the layout changes.
        /// </summary>
        private void mnuViewLargeIcons_Click(object sender, EventArgs e)
        {
            lvPrinterList.View = View.LargeIcon;
        }

        private void mnuViewSmallIcons_Click(object sender, EventArgs e)
        {
            lvPrinterList.View = View.SmallIcon;
        }

        private void mnuViewList_Click(object sender, EventArgs e)
        {
            lvPrinterList.View = View.List;
        }

        private void mnuViewDetails_Click(object sender, EventArgs e)
        {
            lvPrinterList.View = View.Details;
        }

        /// <summary>
        /// Ticks the menu item of the current view before the menu opens.
        /// </summary>
        private void ctxmenList_Popup(object sender, EventArgs e)
        {
            // All four ticks are cleared first, so only one item is ticked at a time.
            mnuViewLargeIcons.Checked = false;
            mnuViewSmallIcons.Checked = false;
            mnuViewList.Checked = false;
            mnuViewDetails.Checked = false;

            if (lvPrinterList.View == View.LargeIcon)
            {
                mnuViewLargeIcons.Checked = true;
            }
            else if (lvPrinterList.View == View.SmallIcon)
            {
                mnuViewSmallIcons.Checked = true;
            }
            else if (lvPrinterList.View == View.List)
            {
                mnuViewList.Checked = true;
            }
            else
            {
                // Any view not listed above, Tile included, ticks Details.
                mnuViewDetails.Checked = true;
            }
        }


        private void ctxmenPrinter_Popup(object sender, EventArgs e)
        {
            // Edit stays available with one printer; Set Current and Delete need two, in line with
            // pvtSetEditDeleteSensitivity.
            mnuEdit.Enabled = true;
            // While busy, all three items are disabled, Edit included.
            if (_busyProcessing)
            {
                mnuEdit.Enabled = false;
                mnuSetCurrent.Enabled = false;
                mnuDelete.Enabled = false;
            }
            else
            {
                if (lvPrinterList.Items.Count > 1)
                {
                    mnuSetCurrent.Enabled = true;
                    mnuDelete.Enabled = true;
                }
                else
                {
                    mnuSetCurrent.Enabled = false;
                    mnuDelete.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Both add buttons start their flows with no selection, because neither needs an existing
        /// row.
        /// </summary>
        private void btnAddAuto_Click(object sender, EventArgs e)
        {
            pvtDoAddAuto();
        }

        private void btnAddManual_Click(object sender, EventArgs e)
        {
            pvtDoAddManual();
        }

        /// <summary>
        /// Ignored when nothing is selected; otherwise the selected row becomes the edit target.
        /// </summary>
        private void btnEdit_Click(object sender, EventArgs e)
        {
            if (lvPrinterList.SelectedItems.Count > 0)
            {
                this.lviEdit = lvPrinterList.SelectedItems[0];
                pvtDoEdit();
            }
        }

        /// <summary>
        /// Ignored when nothing is selected; the last-printer check happens inside pvtDoDelete.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (lvPrinterList.SelectedItems.Count > 0)
            {
                this.lviEdit = lvPrinterList.SelectedItems[0];
                pvtDoDelete();
            }
        }

        /// <summary>
        /// Makes the selected row the current printer once a confirm handler agrees. The button and
        /// mnuSetCurrent both come here.
        /// </summary>
        private void btnSetCurrent_Click(object sender, EventArgs e)
        {
            if (lvPrinterList.SelectedItems.Count > 0)
            {
                ListViewItem lvCand = lvPrinterList.SelectedItems[0];
                this.lviEdit = lvCand;
                // Types go to the handler in internal form, converted from column 1 display text.
                string sCandType = ModelServerTypes.Modeler.InternalTypeFromDisplayMType(lvCand.SubItems[1].Text);
                // Null when the current name matches no row, for example when no current printer
                // is set yet.
                ListViewItem lvCurr = pvtListViewGetByName(_sCurrentModelerName);
                // With no current row, both types are the same, so the confirm handler sees no
                // type change.
                string sCurrType = sCandType;
                // Only a current row that exists supplies the old type for the comparison.
                if (null != lvCurr)
                {
                    sCurrType = ModelServerTypes.Modeler.InternalTypeFromDisplayMType(lvCurr.SubItems[1].Text);
                }
                // Nothing changes unless a handler approves; with no handler the raise returns
                // false, so Set Current does nothing.
                if (raise_ConfirmCurrentModelerChange(sCurrType, sCandType, ""))
                {
                    // lviEdit was set to lvCand above, so this is the selected row's name.
                    string sAppChange = lviEdit.SubItems[0].Text;
                    // The name is stored before the icon refresh, so the checked icon moves to
                    // this row.
                    _sCurrentModelerName = sAppChange;
                    pvtRefreshLVImageIndex();
                    // Listeners hear of the change after the icons are updated; no
                    // OnPrinterListChanged is raised, because the list itself has not changed.
                    raise_CurrentModelerChanged(sAppChange);
                }
            }
        }
    }
}
