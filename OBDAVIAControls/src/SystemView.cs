/*
 * Shows a schedule chart whose table has one row per modeler and whose sheet draws job,
 * reservation, maintenance and status bars, and adds zoom, sort, filter, group and print commands
 * around it. The constructor sets up bar styles, tooltips and the splitter binding, and builds the
 * Sort By, Filter By and Group By submenus from the table columns. The Load handler then restores
 * the saved column order, widths and zoom, subscribes to the modeler, job and model managers,
 * binds the shared Gantt model, and applies filtering and grouping. Manager events are moved onto
 * the UI thread and end in a model update, sometimes followed by a re-sort that the reduced-sort
 * counter can hold back. Zoom is kept as a ZoomUnit, turned into a timeline scale over a fixed
 * reference width, and read back by measuring that same width. Menu choices live in
 * ScheduleSettings and the filters list, and the context menu can be copied into classic MenuItems
 * that forward their clicks back to it.
 */
namespace OBDAVIA.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Text;
    using System.Windows.Forms;

    using ILOG.Views;
    using ILOG.Views.Gantt;
    using ILOG.Views.Gantt.Data;
    using ILOG.Views.Gantt.Windows.Forms;
    using ILOG.Views.Gantt.Windows.Forms.Printing;
    using ILOG.Views.Windows.Forms;
    using ILOG.Views.Windows.Forms.Printing;
    using OBDAVIA.Library;
    using OBDAVIA.UI.ILog;
    using OBDAVIA.Utilities;
    using OBDAVIA.Utilities.ErrorHandling;
    using OBDAVIA.Utilities.Logging;
    using ModelServerTypes;
    using BaseActivity = OBDAVIA.UI.ILog.BaseActivity;
    using Modeler = OBDAVIA.Library.Modeler;

    /// <summary>
    /// A user control that shows one chart row per modeler. It saves column order and widths,
    /// splitter position, zoom, sort and grouping to ScheduleSettings, and refreshes when the
    /// modeler, job and model managers raise events.
    /// </summary>
    public partial class SystemView : UserControl
    {
        //
        // Fields
        //

        private GanttPrintDocument printDocument = null;
        /// <summary>
        /// The info column. UpdateModelerStatus swaps its header image to summarise every modeler,
        /// and the constructor hands it the chart's table.
        /// </summary>
        private OBDAVIA.UI.ILog.ModelerInfoColumn colInfo;
        /// <summary>
        /// The tree column that holds system names. The cell drawing handler reads its Indent to
        /// place the material line under the name.
        /// </summary>
        private TreeColumn colName;
        /// <summary>
        /// These two are only the starting header rows. AdjustTimeScaleRows replaces the chart's
        /// rows with a new pair chosen for the current zoom unit.
        /// </summary>
        private TimeScaleRow timeScaleRow2;    // for days
        private TimeScaleRow timeScaleRow3;    // for hours
 	    private TableColumn colIPAddress;
        private TableColumn colLocation;
        private TableColumn colType;
        private TableColumn colUDN;
        private TableColumn colStatus;
        private TableColumn colModelMaterialPart;
        private TableColumn colSupportMaterialSpool;
        /// <summary>
        /// The page setup dialog is given the shared PrintDocument each time it opens, so the page
        /// settings chosen in it carry over to preview and print.
        /// </summary>
        private GanttPageSetupDialog pageSetupDialog;
        private PrintDialog printDialog;
        private FontDialog fontDialog;
        /// <summary>
        /// ComputeZoomValue, SetTimeInterval and GetZoomUnit all measure against this same pixel
        /// width. If one of them used another value, the zoom unit read back would not match the
        /// one that was set.
        /// </summary>
        private const int referenceWidth = 1000;
        /// <summary>
        /// Set only by CheckForReducedSorts. When true, SortRows goes through the sortCount counter
        /// instead of sorting on each call.
        /// </summary>
        private bool reduceSorts = false;
        /// <summary>
        /// The number of SortRows calls that are skipped before one is let through. It stays 0 when
        /// throttling is off or no interval is configured.
        /// </summary>
        private int reducedSortInterval = 0;
        /// <summary>
        /// Counts SortRows calls since the last sort that actually ran in reduced mode. Only a
        /// completed sort sets it back to 0.
        /// </summary>
        private int sortCount = 0;

        // Comparer for sorts.
        private SortRowComparer sortRowComparer = new SortRowComparer(OBDAVIA.Controls.Properties.ScheduleSettings.Default.SortBy);

        // List of filters
        private System.Collections.IList filters = new System.Collections.ArrayList();

        /// <summary>
        /// Start Time, like the other job and time columns, can be chosen in Sort By but is left
        /// out of Group By by AllowGroupBy.
        /// </summary>
        private TableColumn colStartTime;

        private TableColumn colElapsedTime;
        private TableColumn colTimeRemaining;
        private TableColumn colLayer;

        private ToolStripMenuItem halfDayToolStripMenuItem;
        private ToolStripMenuItem dayToolStripMenuItem;
        private ToolStripMenuItem twoDaysToolStripMenuItem;
        private ToolStripMenuItem fourDaysToolStripMenuItem;
        private ToolStripMenuItem weekToolStripMenuItem;
        private ToolStripMenuItem twoWeeksToolStripMenuItem;
        private ToolStripMenuItem monthToolStripMenuItem;
        private ToolStripMenuItem pageSetupToolStripMenuItem;
        private ToolStripMenuItem printPreviewToolStripMenuItem;
        private ToolStripMenuItem printToolStripMenuItem1;
        private ToolStripMenuItem nowToolStripMenuItem;
        /// <summary>
        /// Shared by the bar text in GanttSheet_DrawBarStyle and the material line in
        /// scheduleChart1_DrawGanttTableCell, so a change to its flags affects both.
        /// </summary>
        private StringFormat barTextFormat = new StringFormat();
        private PrintPreviewDialog printPreviewDialog1;
        /// <summary>
        /// Its dropdown is filled at run time by PopulateContextMenus, one item per groupable
        /// column. Its check marks are recomputed each time it opens.
        /// </summary>
        private ToolStripMenuItem groupByToolStripMenuItem;
        /// <summary>
        /// Its dropdown is filled in the constructor with one item per table column after the info
        /// column. Each item's Tag is that column's MappingName.
        /// </summary>
        private ToolStripMenuItem sortByToolStripMenuItem;
        private TableColumn colModelMaterialName;
        private TableColumn colPartTip;
        private TableColumn colJobName;
        private TableColumn colJobOwner;
        private TableColumn colModelMaterialSpool;
        private TableColumn colModelMaterialPartRemaining;
        /// <summary>
        /// The modeler name that SetSelectedModeler pins as selected. While it is empty,
        /// OnSelectionChanged returns at once and leaves the user's selection alone.
        /// </summary>
        private string selectedModeler = string.Empty;

        /// <summary>
        /// Protected, so derived views can reach the chart and the menu items below directly,
        /// including from the virtual handlers they override.
        /// </summary>
        protected ScheduleChart scheduleChart1;
        /// <summary>
        /// The single menu that the sheet, table and time-scale handlers show. AddMenus also copies
        /// it into classic menus.
        /// </summary>
        protected ContextMenuStrip contextMenuMain;
        /// <summary>
        /// InitializeComponent makes Snap disabled and hidden, so AddMenus leaves it and its Minute
        /// and Hour items out of any copied menu.
        /// </summary>
        protected ToolStripMenuItem snapToolStripMenuItem;
        protected ToolStripMenuItem minuteToolStripMenuItem;
        protected ToolStripMenuItem hourToolStripMenuItem;
        /// <summary>
        /// Its items are built at run time as All plus one item per printer type. Clicking them
        /// changes the filters list rather than a single setting.
        /// </summary>
        private ToolStripMenuItem filterByToolStripMenuItem;
        /// <summary>
        /// The image order fixed by SetKeyName in InitializeComponent is what the numeric indexes
        /// in UpdateModelerStatus and getStatusIconImageIndex depend on.
        /// </summary>
        private ImageList imageList1;
        protected ToolStripMenuItem printToolStripMenuItem;
        protected ToolStripMenuItem zoomToolStripMenuItem;
        protected ToolStripMenuItem viewToolStripMenuItem;
        /// <summary>
        /// Hour grid lines drawn behind the bars. It is added to the chart's time grids together
        /// with the working-times grid.
        /// </summary>
        protected DefaultTimeGrid defaultTimeGrid1;
        protected WorkingTimesGrid workingTimesGrid1;

        private TableColumn colSupportMaterialPart;
        private TableColumn colSupportMaterialPartRemaining;
        private TableColumn colEndTime;

        private TableColumn colSupportMaterialName;
        private TableColumn colSupportTip;
        /// <summary>
        /// Owns imageList1 and contextMenuMain. Dispose releases it when the control is disposed.
        /// </summary>
        private System.ComponentModel.IContainer components;

        //
        // Constructor
        //

        public SystemView()
        {
            // The rest of the constructor uses the chart and its columns, so this call must come
            // first.
            this.InitializeComponent();

            this.colInfo.ResourceTable = this.scheduleChart1.GanttTable;
            this.scheduleChart1.InstantEditing = false;
            // Every style first gets "Type" as its tooltip. The loop below replaces it for
            // Activity, turns tooltips off for Selection, and leaves it on the rest, such as
            // Status.
            foreach (ActivityBarStyle style in this.scheduleChart1.ActivityBarStyles)
            {
                style.ToolTip = "Type";
            }

            foreach (ActivityBarStyle style in this.scheduleChart1.ActivityBarStyles)
            {
                // Styles 2 to 6 in InitializeComponent are all named "Activity". Each of them gets
                // this tooltip, owner drawing and the hit-test handler.
                if (style.Name == "Activity")
                {
                    // The try only wraps building the tooltip text, so owner drawing and both
                    // handlers below are still attached to the style if that part fails.
                    try
                    {
                        // This is an expression in the chart's own language, evaluated against
                        // each activity. Single quotes are its string literals, and '\\n' puts a
                        // backslash and n into the text, not a newline character. The Note ternary
                        // is split across the last two appends, so its parentheses only balance
                        // once both are added.
                        StringBuilder sBuilder = new StringBuilder("'Job : ' + ((Name != '') ? Name : '') + '\\n' + ");
                        sBuilder.Append("'JobID : ' + JobIDStr + '\\n' + ");
                        sBuilder.Append("'Status : ' + Status + '\\n' + ");
                        sBuilder.Append("'Owner : ' + OwnerName + '\\n' + ");
                        // The Submitted line appears only when Created is later than the DATE
                        // cutoff in the expression.
                        sBuilder.Append("((Created > DATE(2000,1,1) ? 'Submitted : ' + Created + '\\n' : '') + ");
                        sBuilder.Append("$duration + ' : ' + Duration + '\\n' + ");
                        sBuilder.Append("$startTime + ' : ' + StartTime + '\\n' + ");
                        sBuilder.Append("$endTime + ' : ' + EndTime + '\\n' + ");
                        // Each optional field is wrapped in its own ternary, so an empty value
                        // drops the whole line, label included, instead of showing a bare label.
                        sBuilder.Append("((PartTip != '') ? 'Model Tip: ' + PartTip + '\\n' : '') + ");
                        sBuilder.Append("((PartMaterial != '') ? 'Model Material: ' + PartMaterial + '\\n' : '') + ");
                        sBuilder.Append("((SupportTip != '') ? 'Support Tip: ' + SupportTip + '\\n' : '') + ");
                        sBuilder.Append("((SupportMaterial != '') ? 'Support Material: ' + SupportMaterial + '\\n' : '') + ");
                        sBuilder.Append("((SystemType != '') ? 'System Type: ' + SystemType + '\\n' : '') + ");
                        sBuilder.Append("((PackString != '') ? 'Part List: ' + PackString + '\\n' : '') + ");
                        sBuilder.Append("((Note != '') ? 'Note  : ' + '\\n' + ");
                        sBuilder.Append("Note : '')");

                        // The finished expression replaces the plain "Type" tooltip that the first
                        // loop gave this style.
                        style.ToolTip = sBuilder.ToString();
                    }

                    catch (Exception e)
                    {
                        // The fallback is a fixed literal rather than an expression, so the
                        // tooltip still shows readable text after a failure, and the exception is
                        // logged next.
                        style.ToolTip = "Exception 1st catch trying to form tooltip";
                        Log.Write(LogLevel.EXCEPTION, "Exception trying to form ToolTip, message: [{0}]; source: [{1}]; stacktrace: [{2}]", e.Message, e.Source, e.StackTrace);
                    }
                    // With OwnerDraw set, the chart raises DrawBarStyle for these bars. The
                    // handler draws the normal bar and then writes the activity description over
                    // it.
                    style.OwnerDraw = true;
                    style.DrawBarStyle += new DrawBarStyleEventHandler(GanttSheet_DrawBarStyle);
                    // The hit-test handler only calls the default test, so owner-drawn Activity
                    // bars respond to clicks over the same area as ordinary ones.
                    style.HitTestBarStyle += new HitTestBarStyleEventHandler(GanttSheet_HitTestBarStyle);
                }
                else if (style.Name == "Queue")
                {
                    // Queued jobs get a shorter tooltip with elapsed and remaining time instead of
                    // the start, end and material lines. This branch leaves owner drawing off.
                    style.ToolTip = "'Queued Job : ' + ((Name != '') ? Name : '') + '\\n' + 'Owner : ' + OwnerName + '\\n' + ((Created > DATE(2000,1,1) ? 'Submitted : ' + Created + '\\n' : '') + 'Elapsed Time : ' + ElapsedTime + '\\n' + 'Time Remaining : ' + TimeRemaining + '\\n' + ((Note != '') ? 'Note  : ' + '\\n' + Note : '')";
                }
                else if (style.Name == "Selection")
                {
                    // Selected bars are drawn with the Selection style, so hovering over a
                    // selected bar shows no tooltip at all.
                    style.ShowToolTip = false;
                }
            }

            // bind Splitter Position
            this.scheduleChart1.DataBindings.Add("SplitterPosition", OBDAVIA.Controls.Properties.ScheduleSettings.Default, "SplitterPosition", true, DataSourceUpdateMode.OnPropertyChanged);

            // The binding is added first, so resetting a small stored position to 250 is carried
            // to the chart through the binding.
            this.scheduleChart1.SplitterPosition = OBDAVIA.Controls.Properties.ScheduleSettings.Default.SplitterPosition;
            // A stored value of 49 or less counts as collapsed. For example, 10 becomes 250, while
            // exactly 50 is kept as it is.
            if (this.scheduleChart1.SplitterPosition < 50)
            {
                OBDAVIA.Controls.Properties.ScheduleSettings.Default.SplitterPosition = 250;
            }

            // NoWrap keeps bar text and the material line on a single clipped line.
            this.barTextFormat.FormatFlags = StringFormatFlags.NoWrap;

            // This reads the GanttTable columns created by InitializeComponent.
            PopulateContextMenus();
            AddAdminMenuItem();

            // The throttling settings are read here, once per view. A later change to the
            // configuration only affects views created after it.
            CheckForReducedSorts();
        }
        
        /// <summary>
        /// The order of the steps matters: columns are restored, then handlers attached, zoom
        /// applied, manager events subscribed, the model bound, rows filtered and grouped, and only
        /// then the controller initialised.
        /// </summary>
        private void ScheduleView_Load(Object sender, EventArgs e)
        {
            // In the designer, none of the run-time setup runs, so no settings are read and no
            // manager events are subscribed.
            if (this.DesignMode)
            {
                return;
            }

            // Get the modeler columns from the settings file.
            System.Collections.Specialized.StringCollection references = OBDAVIA.Controls.Properties.ScheduleSettings.Default.ModelerColumns;
            // A null collection means nothing has been saved yet, so the order and widths from
            // InitializeComponent stay as they are.
            if (references != null)
            {
                // Each saved entry is "MappingName:Width". Entry i moves its column to position i,
                // which rebuilds the saved left-to-right order. The width part is optional, and
                // int.Parse throws on a non-numeric width.
                for (int i = 0; i < references.Count; i++)
                {
                    string s = references[i];
                    string[] a = s == null ? null : s.Split(':');
                    string name1 = a == null ? null : a[0];

                    // Only the first column with the given mapping name is moved and resized; any
                    // other column sharing that name keeps its place.
                    TableColumn[] tableColumns = this.scheduleChart1.TableColumns.FindColumnsByMappingName(string.IsNullOrEmpty(name1) ? null : name1);
                    if (tableColumns != null)
                    {
                        int pos1 = this.scheduleChart1.TableColumns.IndexOf(tableColumns[0]);
                        // Moves are applied for increasing i, so slots 0 to i−1 are already
                        // settled before entry i is placed. For example, saved entries "Status",
                        // "Name" put Status at 0 and then Name at 1.
                        this.scheduleChart1.TableColumns.Move(pos1, i);
                        if (a != null && a.Length > 1)
                        {
                            tableColumns[0].Width = int.Parse(a[1]);
                        }
                    }
                }
            }

            // Width handlers are attached only after the saved widths are applied, so restoring
            // does not write the settings back once per column.
            foreach (TableColumn column in this.scheduleChart1.TableColumns)
            {
                column.WidthChanged += new EventHandler(this.TableColumn_WidthChanged);
            }

            // Copies the control's size onto the chart, which InitializeComponent also docks to
            // fill the control.
            this.scheduleChart1.Size = this.Size;
            // The chart font becomes bold and the table font regular. GanttSheet_DrawBarStyle
            // builds its bar-text font from this bold chart font with FontStyle.Regular.
            this.scheduleChart1.Font = new Font(this.scheduleChart1.Font, FontStyle.Bold);
            this.scheduleChart1.GanttTable.Font = new Font(this.scheduleChart1.Font, FontStyle.Regular);
            // All of the zoom code, here and in the helper methods, requires the chart's timeline
            // to be a LinearTimeLine.
            LinearTimeLine timeLine = this.scheduleChart1.TimeLine as LinearTimeLine;
            // Zoom is inversely proportional to duration, so the longest span (Month) gives the
            // minimum and the shortest (HalfDay) gives the maximum.
            timeLine.MinZoom = this.ComputeZoomValue(this.GetDuration(ZoomUnit.Month));
            timeLine.MaxZoom = this.ComputeZoomValue(this.GetDuration(ZoomUnit.HalfDay));
            // The saved zoom is applied only after the limits are set. ShowCurrentTime below reads
            // ZoomLevel back from the timeline, so it must come after this line.
            this.ZoomLevel = OBDAVIA.Controls.Properties.ScheduleSettings.Default.ZoomLevel;

            // Runs after the saved zoom is applied, so the left edge is placed using the offset
            // for that zoom unit.
            this.ShowCurrentTime();

            // drag-n-drop
            ScheduleSheetDragDropManager manager = new ScheduleSheetDragDropManager();
            // Index 1 is the scheduled-job style (margins 0.2), so drag feedback uses its margins.
            // Reordering the styles in InitializeComponent changes this.
            manager.TopMargin = this.scheduleChart1.ActivityBarStyles[1].Bar.TopMargin;
            manager.BottomMargin = this.scheduleChart1.ActivityBarStyles[1].Bar.BottomMargin;
            // The sheet is both the only source and the only target, so bars can be dragged only
            // within this chart.
            manager.AddSource(this.scheduleChart1.GanttSheet);
            manager.AddTarget(this.scheduleChart1.GanttSheet);

            // catch the table column changed events for column settings
            this.scheduleChart1.TableColumns.CollectionChanged += new TableColumnsChangeEventHandler(TableColumns_CollectionChanged);

            // Status, list and job events go through InvokeRequired checks in their handlers,
            // while the resource handler repaints its row directly.
            GanttModelMgr.Instance.ModelerResourceUpdatedEvent += new ModelerResourceUpdatedEventHandeler(this.ScheduleView_ModelerResourceUpdatedEvent);
            ModelerMgr.Instance.ModelerStatusUpdatedEvent += new ModelerEventHandeler(this.ScheduleView_ModelerStatusUpdatedEvent);
            ModelerMgr.Instance.ModelerListUpdatedEvent += new EventHandler(this.ScheduleView_ModelerListUpdatedEvent);
            JobMgr.Instance.JobListUpdatedEvent += new EventHandler(this.ScheduleView_JobListUpdatedEvent);

            // The model is bound before filtering and grouping so that both apply to the populated
            // table.
            this.scheduleChart1.GanttModel = GanttModelMgr.Instance.GanttModel;
            // Filtering starts from the filters list, which is empty when the view is created, so
            // a newly loaded view shows every printer type.
            this.FilterRows();
            // Grouping reads the saved GroupBy setting and ends with a SortRows(false) call, so
            // the first automatic sort happens here.
            this.GroupRows();

            // now the view is loaded so sync up with the controller and model
            SystemController.Instance.InitSystem();
        }

        public void InitModelStatus(ModelServerTypes.IStatus modelServerStatus)
        {
            ModelerMgr.Instance.UseExistingModelStatus(modelServerStatus, false);
        }

        public void ResetModelerList()
        {
            ModelerMgr.Instance.ResetModelerList();
        }

        /// <summary>
        /// Copies the whole context menu under an existing classic menu item. A second call adds a
        /// second set of copies.
        /// </summary>
        public void AddSystemViewMenuItems(MenuItem menuItem)
        {
            AddMenus(menuItem, contextMenuMain.Items);
        }

        /// <summary>
        /// The units go into the shared user options rather than into this view, and only then does
        /// the model manager update its modelers.
        /// </summary>
        public void SetDisplayUnits(string displayUnits)
        {
            OBDAVIA.UI.Properties.UserOptions.Default.Units = displayUnits;
            GanttModelMgr.Instance.UpdateModelers();
        }

        /// <summary>
        /// Inserts a new top-level "Systems View" menu at the given position, which must be a valid
        /// index in the main menu, and fills it from the context menu.
        /// </summary>
        public void InsertSystemViewMenu(MainMenu mainMenu, int position)
        {
            MenuItem systemViewMenu = new MenuItem("Systems View");
            mainMenu.MenuItems.Add(position, systemViewMenu);
            AddMenus(systemViewMenu, contextMenuMain.Items);
        }

        /// <summary>
        /// This copies the context menu into classic MenuItems, recursing into dropdowns. Disabled
        /// items and all their children are skipped, for example Snap. Every item in the collection
        /// must be a ToolStripMenuItem, or the foreach cast throws. Tag holds the source item so
        /// that clicks and popups can be forwarded.
        /// </summary>
        private void AddMenus(MenuItem menuItem, ToolStripItemCollection toolStripItems)
        {
            foreach (ToolStripMenuItem item in toolStripItems)
            {
                if (item.Enabled)
                {
                    // Every copy uses the same two handlers. Which item was clicked is recovered
                    // from Tag, so no handler has to be made per item.
                    MenuItem menuItem2 = new MenuItem(item.Text, new EventHandler(AddedMenuItem_Click));
                    // Classic MenuItem raises Popup just before its submenu is shown, which gives
                    // the check marks a chance to be refreshed at that moment.
                    menuItem2.Popup += new EventHandler(AddedMenuItem_Popup);
                    menuItem2.Tag = item;
                    // The check state is copied only once here; AddedMenuItem_Popup refreshes it
                    // each time the submenu opens.
                    menuItem2.Checked = item.Checked;
                    menuItem.MenuItems.Add(menuItem2);

                    // Recursing into DropDownItems copies submenus at any depth. A leaf item's
                    // empty collection ends the recursion.
                    AddMenus(menuItem2, item.DropDownItems);
                }
            }
        }

        private void AddedMenuItem_Popup(object sender, EventArgs e)
        {
            // The sender is a MenuItem built by AddMenus, so Tag is the ToolStripMenuItem it
            // copies.
            MenuItem menuItem = (MenuItem)sender;
            ToolStripMenuItem toolStripItem = (ToolStripMenuItem)menuItem.Tag;
            // This runs the matching DropDownOpening to recompute the checks, then copies them to
            // the submenu items. Menus without check marks return without doing anything.
            if (toolStripItem == this.zoomToolStripMenuItem)
            {
                // The sender passed on here is the classic MenuItem. The DropDownOpening handlers
                // ignore both arguments, so this does not matter.
                this.zoomToolStripMenuItem_DropDownOpening(sender, e);
            }
            else if (toolStripItem == this.sortByToolStripMenuItem)
            {
                this.sortByToolStripMenuItem_DropDownOpening(sender, e);
            }
            else if (toolStripItem == this.filterByToolStripMenuItem)
            {
                this.filterByToolStripMenuItem_DropDownOpening(sender, e);
            }
            else if (toolStripItem == this.groupByToolStripMenuItem)
            {
                this.groupByToolStripMenuItem_DropDownOpening(sender, e);
            }
            else
            {
                return;
            }

            // Each child's Tag is the ToolStripMenuItem it copies, so its check mark is copied
            // from the item that was just updated.
            foreach (MenuItem item in menuItem.MenuItems)
            {
                ToolStripMenuItem toolStripItem2 = (ToolStripMenuItem)item.Tag;
                item.Checked = toolStripItem2.Checked;
            }
        }

        private void AddedMenuItem_Click(object sender, EventArgs e)
        {
            // PerformClick runs the original item's Click handlers, so the classic menu gets the
            // same zoom, sort, filter, group and print behaviour without duplicate code.
            ToolStripMenuItem toolStripItem = (ToolStripMenuItem)((MenuItem)sender).Tag;
            toolStripItem.PerformClick();
        }

        public void SetSelectedModeler(string modelerName)
        {
            // The name is cleared first. It stays empty when the modeler has no resource or its
            // row index is negative, which disables the selection pinning in OnSelectionChanged.
            selectedModeler = string.Empty;
            // The lookup is by modeler name, so the name must match the one GanttModelMgr uses for
            // the resource.
            ModelerResource modelerResource = GanttModelMgr.Instance.GetModelerResource(modelerName);
            if (modelerResource != null)
            {
                int index = this.scheduleChart1.GanttSheet.GetRowIndex(modelerResource);
                if (index >= 0)
                {
                    // Clearing first leaves only this row selected. InitializeComponent also turns
                    // MultiSelect off on the chart.
                    this.scheduleChart1.ClearSelection();
                    // The name is stored before SetSelected, so if that call raises
                    // SelectionChanged, OnSelectionChanged already sees the pinned modeler.
                    selectedModeler = modelerName;
                    this.scheduleChart1.SetSelected(index, true);
                }
            }
        }

        public Modeler SelectedModeler
        {
            get
            {
                // With nothing selected, this falls back to the first modeler in the ModelerMgr
                // list. Otherwise only the first selected resource counts.
                Modeler modeler = ModelerMgr.Instance.Modelers[0];
                IResource[] resources = this.scheduleChart1.GetSelectedResources();
                if (resources.Length > 0)
                {
                    // The cast requires every selected resource in the table to be a
                    // ModelerResource.
                    modeler = ((ModelerResource)resources[0]).Modeler;
                }

                return modeler;
            }
        }

        /// <summary>
        /// Returns the same instance that the mouse handlers show, so items added through it also
        /// appear there and in later AddMenus copies.
        /// </summary>
        public ContextMenuStrip MainContextMenu
        {
            get
            {
                return this.contextMenuMain;
            }
        }

        private void GanttSheet_HitTestBarStyle(object sender, HitTestBarStyleEventArgs e)
        {
            e.DefaultHitTesting();
        }

        /// <summary>
        /// Draws the normal bar, then writes the activity description in black inside the band
        /// between the bar's top and bottom margins.
        /// </summary>
        private void GanttSheet_DrawBarStyle(Object sender, DrawBarStyleEventArgs e)
        {
            // Draw the predefined activity bar
            e.DrawBar();

            float barLeftMargin = e.BarBounds.X;
            // Margins are fractions of the bar height. For a 30 px bar with 0.2 margins, that is 6
            // px top and bottom, leaving a text height of 30 − 6 − 6 − 2 = 16 px, inset 1 px on
            // each side.
            float barTopMargin = e.BarBounds.Height * e.ActivityBarStyle.Bar.TopMargin;
            float barBottomMargin = e.BarBounds.Height * e.ActivityBarStyle.Bar.BottomMargin;

            // The text box starts below the top margin, not at the bar's top edge, so the text
            // sits over the coloured band and not over the empty margin.
            float top = e.BarBounds.Y + barTopMargin;
            RectangleF textBounds = new RectangleF(barLeftMargin + 1,
                top + 1,
                e.BarBounds.Width - 2,
                e.BarBounds.Height - barTopMargin - barBottomMargin - 2);
            // For bars 2 px wide or less, the text rectangle has no width, so only the bar is
            // drawn.
            if (textBounds.Width <= 0)
            {
                return;
            }

            // this part writes the activity description inside the bar
            using (SolidBrush brush = new SolidBrush(Color.Black))
            {
                // A fresh regular-weight font is made for each bar and disposed right away,
                // because the chart's own font was made bold in Load.
                using (Font font = new Font(this.scheduleChart1.Font, FontStyle.Regular))
                {
                    // Every activity drawn with an Activity style must derive from BaseActivity,
                    // or this cast throws.
                    e.Graphics.DrawString(((BaseActivity)e.Context.Activity).Description, font, brush, textBounds, this.barTextFormat);
                }
            }
        }

        /// <summary>
        /// Reordering columns and resizing them both rewrite the whole stored list, not just the
        /// entry that changed.
        /// </summary>
        private void TableColumns_CollectionChanged(object sender, TableColumnsChangeEventArgs e)
        {
            SaveModelerColumns();
        }

        private void TableColumn_WidthChanged(object sender, EventArgs e)
        {
            SaveModelerColumns();
        }

        private void SaveModelerColumns()
        {
            // A new collection replaces the stored one on every save, so entries for columns that
            // are no longer present drop out.
            System.Collections.Specialized.StringCollection references = new System.Collections.Specialized.StringCollection();
            // The entries follow the current left-to-right order. With the default layout the list
            // starts ":24", "Name:120", "Status:110".
            foreach (TableColumn column in this.scheduleChart1.TableColumns)
            {
                // This writes the format that ScheduleView_Load reads back. A column with no
                // MappingName is saved with an empty name, for example ":24", and on load that
                // empty name is passed on as null.
                references.Add(column.MappingName + ":" + column.Width.ToString());
            }
            OBDAVIA.Controls.Properties.ScheduleSettings.Default.ModelerColumns = references;
        }

        /// <summary>
        /// The getter derives the unit from the current timeline scale, not from the setting. The
        /// setter saves the setting and then rescales.
        /// </summary>
        public ZoomUnit ZoomLevel
        {
            get
            {
                return this.GetZoomUnit();
            }

            set
            {
                // The setting is written only when it differs, so choosing the current zoom again
                // changes no setting, but the interval below is still reapplied.
                if (value != OBDAVIA.Controls.Properties.ScheduleSettings.Default.ZoomLevel)
                {
                    OBDAVIA.Controls.Properties.ScheduleSettings.Default.ZoomLevel = value;
                }

                // For example, Week maps 7 days onto the 1000 px reference width, starting from
                // the current first visible time.
                this.SetTimeInterval(this.GetDuration(value));
            }
        }

        public void ShowCurrentTime()
        {
            // ZoomLevel measures the timeline itself, so the offset matches the scale now on
            // screen, even if the setting says otherwise.
            ZoomUnit zoomUnit = this.ZoomLevel;
            // The lead-in grows with the span: 1, 2, 4 and 8 hours for the hour-based units, and
            // 1, 2 and 4 days for the longer ones.
            switch (zoomUnit)
            {
                case ZoomUnit.HalfDay:
                    // This puts the current hour near the left edge. For example, at 14:30 with
                    // Day zoom the view starts at 12:00 today. Just after midnight at HalfDay
                    // zoom, it starts at 23:00 yesterday.
                    this.scheduleChart1.FirstVisibleTime = DateTime.Today.AddHours(DateTime.Now.Hour - 1);
                    break;
                case ZoomUnit.Day:
                    this.scheduleChart1.FirstVisibleTime = DateTime.Today.AddHours(DateTime.Now.Hour - 2);
                    break;
                case ZoomUnit.TwoDays:
                    this.scheduleChart1.FirstVisibleTime = DateTime.Today.AddHours(DateTime.Now.Hour - 4);
                    break;
                case ZoomUnit.FourDays:
                    // At 03:00 with FourDays, Hour − 8 is −5, so the view starts at 19:00 the day
                    // before.
                    this.scheduleChart1.FirstVisibleTime = DateTime.Today.AddHours(DateTime.Now.Hour - 8);
                    break;
                case ZoomUnit.Week:
                    // From Week upward the view starts at midnight a whole number of days back,
                    // whatever the current hour.
                    this.scheduleChart1.FirstVisibleTime = DateTime.Today.AddDays(-1);
                    break;
                case ZoomUnit.TwoWeeks:
                    this.scheduleChart1.FirstVisibleTime = DateTime.Today.AddDays(-2);
                    break;
                case ZoomUnit.Month:
                    this.scheduleChart1.FirstVisibleTime = DateTime.Today.AddDays(-4);
                    break;
                // This is not reached from ZoomLevel, since GetZoomUnit always returns one of the
                // seven units.
                default:
                    return;
            }
        }

        public void PageSetup()
        {
            try
            {
                // Reading PrintDocument creates the shared document on first use, so settings
                // chosen here are kept for later preview and print.
                this.pageSetupDialog.Document = this.PrintDocument;
                this.pageSetupDialog.ShowDialog(this);
            }
            catch (Exception e)
            {
                // Errors are published and not rethrown, so a failing dialog leaves the view open
                // and working.
                ExceptionManager.Publish(e);
            }
        }

        public void PrintPreview()
        {
            try
            {
                this.PrintDocument.Chart = this.scheduleChart1;
                this.printPreviewDialog1.Document = this.PrintDocument;
                // Preview sets AllPages, replacing any page range chosen in an earlier Print
                // dialog on the same shared document.
                this.PrintDocument.PrinterSettings.PrintRange = System.Drawing.Printing.PrintRange.AllPages;
                this.printPreviewDialog1.ShowDialog(this);
            }
            catch (Exception e)
            {
                ExceptionManager.Publish(e);
            }
        }

        public void Print()
        {
            try
            {
                this.PrintDocument.Chart = this.scheduleChart1;
                this.printDialog.Document = this.PrintDocument;
                // Pages must be computed before the dialog opens so that it can offer the range 1
                // to Pages.
                this.PrintDocument.ComputeNumberOfPages();
                // For example, a chart that needs 3 pages offers 1 to 3 in the dialog and starts
                // with all 3 selected.
                this.PrintDocument.PrinterSettings.MaximumPage = this.PrintDocument.PageCount;
                this.PrintDocument.PrinterSettings.MinimumPage = 1;
                this.PrintDocument.PrinterSettings.FromPage = 1;
                this.PrintDocument.PrinterSettings.ToPage = this.PrintDocument.PageCount;
                this.PrintDocument.PrinterSettings.PrintRange = System.Drawing.Printing.PrintRange.AllPages;
                // AllowSomePages turns on the From and To page fields in the print dialog.
                this.printDialog.AllowSomePages = true;
                // Nothing is sent to the printer unless the user confirms with OK. Cancelling
                // keeps the range settings written above.
                if (this.printDialog.ShowDialog(this) == DialogResult.OK)
                {
                    this.PrintDocument.Print();
                }
            }
            catch (Exception e)
            {
                ExceptionManager.Publish(e);
                // Only printing tells the user about a failure; page setup and preview only
                // publish the exception.
                MessageBox.Show(this, OBDAVIA.Controls.Properties.Resources.CannotPrintMessage);
            }
        }

        private GanttPrintDocument PrintDocument
        {
            get
            {
                // The document is created once. FirstDate and LastDate capture the visible range
                // at that first creation only.
                if (this.printDocument == null)
                {
                    this.printDocument = new GanttPrintDocument(this.scheduleChart1);
                    // Pages are landscape by default. The page setup dialog can change this on the
                    // shared document.
                    this.printDocument.DefaultPageSettings.Landscape = true;
                    this.printDocument.Header = new Header(string.Empty, HeaderFooter.DocumentPattern, string.Empty);
                    this.printDocument.Footer = new Footer(string.Empty,
                        string.Format(OBDAVIA.Controls.Properties.Resources.Footer, HeaderFooter.PagePattern, HeaderFooter.PagesPattern), string.Empty);
                    this.printDocument.FirstDate = this.scheduleChart1.FirstVisibleTime;
                    this.printDocument.LastDate = this.scheduleChart1.LastVisibleTime;
                    this.printDocument.Author = SystemInformation.UserName;
                    // The document name comes from this control's Text at the moment of first
                    // creation.
                    this.printDocument.DocumentName = this.Text;
                }

                return this.printDocument;
            }

            set
            {
                // Assigning null makes the next read build a new document, which captures the
                // visible range and user name again.
                this.printDocument = value;
            }
        }

        private double ComputeZoomValue(TimeSpan duration)
        {
            // Zoom is the width in pixels of one timeline unit when duration spans referenceWidth
            // pixels. For example, if UnitDuration were one hour, a Day duration would give 1000 /
            // 24 ≈ 41.7. Because the division is done in double, a zero duration gives infinity,
            // not an exception.
            return referenceWidth * ((LinearTimeLine)this.scheduleChart1.TimeLine).UnitDuration.Ticks / (double)duration.Ticks;
        }

        /// <summary>
        /// Turns each zoom unit into its span in days. These same values are the upper bounds that
        /// GetZoomUnit compares against, so both stay in step.
        /// </summary>
        private TimeSpan GetDuration(ZoomUnit zoomUnit)
        {
            TimeSpan result;
            switch (zoomUnit)
            {
                case ZoomUnit.HalfDay:
                    {
                        result = TimeSpan.FromDays(0.5);
                        break;
                    }
                case ZoomUnit.Day:
                    {
                        result = TimeSpan.FromDays(1.0);
                        break;
                    }
                case ZoomUnit.TwoDays:
                    {
                        result = TimeSpan.FromDays(2.0);
                        break;
                    }
                case ZoomUnit.FourDays:
                    {
                        result = TimeSpan.FromDays(4.0);
                        break;
                    }
                case ZoomUnit.Week:
                    {
                        result = TimeSpan.FromDays(7.0);
                        break;
                    }
                case ZoomUnit.TwoWeeks:
                    {
                        result = TimeSpan.FromDays(14.0);
                        break;
                    }
                case ZoomUnit.Month:
                    {
                        // Month is a fixed 31 days whatever the calendar month.
                        result = TimeSpan.FromDays(31.0);
                        break;
                    }
                default:
                    {
                        // Any value not listed gives zero, which ComputeZoomValue turns into
                        // infinity and SetTimeInterval into an interval whose end equals its
                        // start.
                        result = TimeSpan.Zero;
                        break;
                    }
            }
            return result;
        }

        private void SetTimeInterval(TimeSpan duration)
        {
            // The as-cast gives null for any other timeline type, so this method, like the other
            // zoom code, requires a LinearTimeLine.
            LinearTimeLine lTimeLine = this.scheduleChart1.TimeLine as LinearTimeLine;
            float width = referenceWidth;
            DateTime begin = lTimeLine.FirstVisibleTime;
            // The left edge stays where it is; only the span mapped onto referenceWidth pixels
            // changes.
            DateTime end = begin + duration;
            // For example, Day zoom maps 24 hours onto 1000 px, which is about 41.7 px per hour.
            lTimeLine.SetTimeInterval(begin, end, width);
        }

        /// <summary>
        /// Works as the inverse of SetTimeInterval: after Week is set, the time 1000 px to the
        /// right of the first visible time is 7 days later, which maps back to Week.
        /// </summary>
        private ZoomUnit GetZoomUnit()
        {
            LinearTimeLine lTimeLine = this.scheduleChart1.TimeLine as LinearTimeLine;
            double width = referenceWidth;
            // This reads the time that sits referenceWidth pixels from the first visible time; the
            // span between the two decides the unit.
            DateTime time = lTimeLine.GetTime(lTimeLine.FirstVisibleTime, width);
            TimeSpan duration = time.Subtract(lTimeLine.FirstVisibleTime);
            return this.GetZoomUnit(duration);
        }

        private ZoomUnit GetZoomUnit(TimeSpan duration)
        {
            ZoomUnit result;
            // A span maps to the smallest unit that still covers it. For example, 30 hours gives
            // TwoDays, and anything over 14 days gives Month.
            if (duration <= this.GetDuration(ZoomUnit.HalfDay))
            {
                result = ZoomUnit.HalfDay;
            }
            else
            {
                // Each test uses <=, so a span of exactly one day maps to Day, not TwoDays.
                if (duration <= this.GetDuration(ZoomUnit.Day))
                {
                    result = ZoomUnit.Day;
                }
                else
                {
                    if (duration <= this.GetDuration(ZoomUnit.TwoDays))
                    {
                        result = ZoomUnit.TwoDays;
                    }
                    else
                    {
                        if (duration <= this.GetDuration(ZoomUnit.FourDays))
                        {
                            result = ZoomUnit.FourDays;
                        }
                        else
                        {
                            if (duration <= this.GetDuration(ZoomUnit.Week))
                            {
                                result = ZoomUnit.Week;
                            }
                            else
                            {
                                if (duration <= this.GetDuration(ZoomUnit.TwoWeeks))
                                {
                                    result = ZoomUnit.TwoWeeks;
                                }
                                else
                                {
                                    result = ZoomUnit.Month;
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the upper, coarser header row and the lower, finer one. Up to Week, the full
        /// date sits above hour ticks spaced 1, 2, 3, 6 or 12 hours apart.
        /// </summary>
        private TimeScaleRow[] GetTimeScaleRows(ZoomUnit unit)
        {
            TimeScaleRow[] tmp = new TimeScaleRow[2];
            switch (unit)
            {
                case ZoomUnit.HalfDay:
                    {
                        tmp[0] = new TimeScaleRow(TimeUnit.Day, "dddd, MMMM dd, yyyy");
                        tmp[1] = new TimeScaleRow(TimeUnit.Hour, 1, "h tt");
                        break;
                    }
                case ZoomUnit.Day:
                    {
                        tmp[0] = new TimeScaleRow(TimeUnit.Day, "dddd, MMMM dd, yyyy");
                        tmp[1] = new TimeScaleRow(TimeUnit.Hour, 2, "h tt");
                        break;
                    }
                case ZoomUnit.TwoDays:
                    {
                        tmp[0] = new TimeScaleRow(TimeUnit.Day, "dddd, MMMM dd, yyyy");
                        tmp[1] = new TimeScaleRow(TimeUnit.Hour, 3, "h tt");
                        break;
                    }
                case ZoomUnit.FourDays:
                    {
                        tmp[0] = new TimeScaleRow(TimeUnit.Day, "dddd, MMMM dd, yyyy");
                        tmp[1] = new TimeScaleRow(TimeUnit.Hour, 6, "h tt");
                        break;
                    }
                case ZoomUnit.Week:
                    {
                        tmp[0] = new TimeScaleRow(TimeUnit.Day, "ddd, M/d");
                        tmp[1] = new TimeScaleRow(TimeUnit.Hour, 12, "h tt");
                        break;
                    }
                case ZoomUnit.TwoWeeks:
                    {
                        // TwoWeeks uses two day-based rows, weekday names above month/day labels,
                        // because hour ticks would be too close together.
                        tmp[0] = new TimeScaleRow(TimeUnit.Day, "ddd");
                        tmp[1] = new TimeScaleRow(TimeUnit.Day, "M/d");
                        break;
                    }
                default:
                    {
                        // Month and any unlisted unit land here, showing month names above weekly
                        // ticks.
                        tmp[0] = new TimeScaleRow(TimeUnit.Month, "MMMM yyyy");
                        tmp[1] = new TimeScaleRow(TimeUnit.Week, "M/d");
                        break;
                    }
            }

            // Both rows are left-aligned, so each label starts at the beginning of its time slot.
            tmp[0].TextAlign = StringAlignment.Near;
            tmp[1].TextAlign = StringAlignment.Near;

            return tmp;
        }

        /// <summary>
        /// Runs when the chart raises AdjustTimeScaleRows. The rows follow the unit measured on the
        /// timeline, not the saved setting.
        /// </summary>
        private void AdjustTimeScaleRows()
        {
            ZoomUnit unit = this.GetZoomUnit();
            TimeScaleRow[] rows = this.GetTimeScaleRows(unit);
            // Set replaces both existing rows with the new pair.
            this.scheduleChart1.TimeScaleRows.Set(rows);
        }

        /// <summary>
        /// Only the table row is repainted. Bars on the sheet and the sort order are left as they
        /// are.
        /// </summary>
        private void ScheduleView_ModelerResourceUpdatedEvent(object sender, ModelerResourceUpdatedEventArgs e)
        {
            Modeler modeler = e.Modeler;
            OBDAVIA.UI.ILog.ModelerResource resource = GanttModelMgr.Instance.GetModelerResource(modeler.Name);
            if (resource != null)
            {
                int index = this.scheduleChart1.GanttSheet.GetRowIndex(resource);
                // A negative index means the resource is not currently a row in the sheet, so
                // there is nothing to repaint.
                if (index >= 0)
                {
                    this.scheduleChart1.GanttTable.InvalidateRow(index);
                }
            }
        }

        private void ScheduleView_ModelerStatusUpdatedEvent(object sender, ModelerEventArgs e)
        {
            Modeler modeler = e.Modeler;

            // Manager events may arrive on other threads, so the update is marshalled to the UI
            // thread with BeginInvoke and does not block the sender.
            if (this.InvokeRequired)
            {
                UpdateModelerStatusDelegate dg = new UpdateModelerStatusDelegate(this.UpdateModelerStatus);
                // BeginInvoke passes the modeler as the single delegate argument and returns
                // without waiting for the update.
                this.BeginInvoke(dg, modeler);
            }
            else
            {
                this.UpdateModelerStatus(modeler);
            }
        }

        /// <summary>
        /// The signature matches UpdateModelerStatus so that it can be queued through BeginInvoke.
        /// </summary>
        private delegate void UpdateModelerStatusDelegate(Modeler modeler);

        /// <summary>
        /// Runs on the UI thread. It updates the model row, recomputes the header icon from every
        /// modeler, then offers a sort.
        /// </summary>
        private void UpdateModelerStatus(Modeler modeler)
        {
            GanttModelMgr.Instance.UpdateModelerStatus(modeler);

            bool needsAttention, hasWarnings, needsAlert;
            // CheckStatuses looks across all modelers, while getStatusIconImageIndex looks at one.
            // The header icon therefore sums up the whole list.
            ModelerMgr.Instance.CheckStatuses(out needsAttention, out hasWarnings, out needsAlert);
            if (needsAttention)
            {
                // Header icon priority is attention, then warnings, then alert, then plain info.
                // The indexes must stay in step with the image list order.
                this.colInfo.HeaderImage = this.imageList1.Images[2]; // error.gif
            }
            else if (hasWarnings)
            {
                this.colInfo.HeaderImage = this.imageList1.Images[1]; // warning.gif
            }
            else if (needsAlert)
            {
                this.colInfo.HeaderImage = this.imageList1.Images[3]; // running.bmp
            }
            else
            {
                this.colInfo.HeaderImage = this.imageList1.Images[0]; // info.gif
            }

            // Status changes re-sort only when a non-default sort is chosen or when the
            // reduced-sort counter allows it.
            this.SortRows(false);
        }

        private delegate void UpdateModelerListDelegate();

        private void ScheduleView_ModelerListUpdatedEvent(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                UpdateModelerListDelegate dg = new UpdateModelerListDelegate(this.UpdateModelerList);
                // The list update is queued without arguments and runs later on the UI thread.
                this.BeginInvoke(dg);
            }
            else
            {
                this.UpdateModelerList();
            }
        }

        /// <summary>
        /// The sort is offered after the model update, so it works on the rows that the update
        /// leaves.
        /// </summary>
        private void UpdateModelerList()
        {
            GanttModelMgr.Instance.UpdateModelers();
            this.SortRows(false);
        }

        /// <summary>
        /// A parameterless delegate, protected so derived views can use it with BeginInvoke too.
        /// </summary>
        protected delegate void SimpleDelegate();

        private void ScheduleView_JobListUpdatedEvent(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                // Job list updates go straight to the model and never re-sort the rows.
                SimpleDelegate dg = new SimpleDelegate(GanttModelMgr.Instance.UpdateJobs);
                // The delegate points straight at the manager's UpdateJobs. The null argument
                // array means it is called with no parameters.
                this.BeginInvoke(dg, (object[])null);
            }
            else
            {
                GanttModelMgr.Instance.UpdateJobs();
            }
        }

        //////////////////////////////////////////////////////////////////
        // Hard Coded Context Menu Methods
        //////////////////////////////////////////////////////////////////

        private void PopulateContextMenus()
        {
            // Sort items cover every column after the info column, including the job and time
            // columns that Group By leaves out.
            List<ToolStripItem> sortItems = new List<ToolStripItem>();
            // The loop starts at 1 to skip the info column at index 0. Tag holds the MappingName
            // that is compared against the SortBy and GroupBy settings.
            for (int i = 1; i < this.scheduleChart1.GanttTable.Columns.Count; i++)
            {
                ToolStripMenuItem item = new ToolStripMenuItem();
                item.Text = this.scheduleChart1.GanttTable.Columns[i].HeaderText;
                item.Tag = this.scheduleChart1.GanttTable.Columns[i].MappingName;
                item.Click += new System.EventHandler(this.sortByMenuItem_Click);

                sortItems.Add(item);
            }
            // The items are appended after whatever the dropdown already holds, so calling this
            // twice would list each column twice.
            this.sortByToolStripMenuItem.DropDownItems.AddRange(sortItems.ToArray());

            List<ToolStripItem> filterItems = new List<ToolStripItem>();
            // The "All" tag is matched case-insensitively after trimming in
            // filterByMenuItem_Click, and it empties the filter list.
            ToolStripMenuItem allItem = new ToolStripMenuItem();
            allItem.Text = "All";
            allItem.Tag = "All";
            allItem.Click += new System.EventHandler(this.filterByMenuItem_Click);
            filterItems.Add(allItem);
            // Items follow the enumeration order of ModelerUtils.PrinterTypes. Only the values are
            // used; the keys are ignored.
            System.Collections.IDictionaryEnumerator filterEnum = ModelerUtils.PrinterTypes.GetEnumerator();
            while (filterEnum.MoveNext())
            {
                ToolStripMenuItem filterItem = new ToolStripMenuItem();
                filterItem.Text = (string)filterEnum.Value;
                // The Tag is the printer type text itself, which FilterRows matches against the
                // Type column.
                filterItem.Tag = filterEnum.Value;
                filterItem.Click += new System.EventHandler(this.filterByMenuItem_Click);

                filterItems.Add(filterItem);
            }
            this.filterByToolStripMenuItem.DropDownItems.AddRange(filterItems.ToArray());

            List<ToolStripItem> groupItems = new List<ToolStripItem>();
            // This walks the same columns as the sort menu, but keeps only those that AllowGroupBy
            // accepts.
            for (int i = 1; i < this.scheduleChart1.GanttTable.Columns.Count; i++)
            {
                if (this.AllowGroupBy(this.scheduleChart1.GanttTable.Columns[i].HeaderText))
                {
                    ToolStripMenuItem item = new ToolStripMenuItem();
                    item.Text = this.scheduleChart1.GanttTable.Columns[i].HeaderText;
                    // Choosing System Name stores "Name", which GroupRows treats as no grouping,
                    // so that item is also how grouping is turned off.
                    item.Tag = this.scheduleChart1.GanttTable.Columns[i].MappingName;
                    item.Click += new System.EventHandler(this.groupByMenuItem_Click);

                    groupItems.Add(item);
                }
            }
            this.groupByToolStripMenuItem.DropDownItems.AddRange(groupItems.ToArray());
        }

        //////////////////////////////////////////////////////////////////
        // Sort and Filter Methods
        /////////////////////////////////////////////////////////////////

        /// <summary>
        /// Read the configuration file to see if sorts should be reduced.
        /// </summary>
        private void CheckForReducedSorts()
        {
            try
            {
                // ReduceSorts must be exactly "on". If SortInterval is absent, reduced sorts stay
                // on with an interval of 0, so every call sorts. A non-numeric interval throws and
                // lands in the catch, and a zero or negative one turns the feature off.
                if (ConfigurationManager.AppSettings["ReduceSorts"] == "on")
                {
                    this.reduceSorts = true;
                    if (ConfigurationManager.AppSettings["SortInterval"] != null)
                    {
                        // For example, a SortInterval of "5" skips five calls and lets the sixth
                        // one sort.
                        this.reducedSortInterval = int.Parse(ConfigurationManager.AppSettings["SortInterval"]);
                        if (this.reducedSortInterval <= 0)
                        {
                            // turn it off if 0.
                            this.reduceSorts = false;
                            this.reducedSortInterval = 0;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure falls back to unthrottled sorting, so a bad setting does not stop
                // the control from being built.
                this.reduceSorts = false;
                this.reducedSortInterval = 0;
                Log.Write(string.Format("Exception in CheckForReducedSorts, message: {0}; source: {1}; stack: {2}", e.Message, e.Source, e.StackTrace));
            }
        }

        private bool AllowGroupBy(string headerText)
        {
            // headerText must not be null, since Trim is called on it.
            string match = headerText.Trim().ToLower();
            // The match is case-insensitive after trimming. The trailing space in "model material
            // " and "support material " excludes the Required, To Complete and Remaining columns.
            // The plain "Model Material" and "Support Material" headers have no trailing space
            // after the trim, so they stay groupable.
            if (match.Equals("job") ||
                match.Equals("start time") ||
                match.Equals("end time") ||
                match.Equals("elapsed time") ||
                match.Equals("time remaining") ||
                match.Equals("layer") ||
                match.StartsWith("model material ") ||
                match.StartsWith("support material ") ||
                match.Equals("ip address") ||
                match.Equals("udn"))
            {
                return false;
            }

            return true;
        }

        //////////////////////////////////////////////////////////////////
        // Event Handlers
        //////////////////////////////////////////////////////////////////
        protected virtual void OnBeforeEditActivity(object sender, BeforeEditActivityEventArgs e)
        {
        }

        private void scheduleChart1_BeforeMoveReservation(object sender, BeforeMoveReservationEventArgs e)
        {
            // Reservations can never be moved by dragging, whatever else allows it.
            e.Cancel = true;
        }

        /// <summary>
        /// Right-click opens the menu at the cursor, relative to the sheet. Any other button hides
        /// it.
        /// </summary>
        protected virtual void OnGanttSheetMouseUp(Object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                this.contextMenuMain.Show(this.scheduleChart1.GanttSheet, e.Location);
            }
            else
            {
                this.contextMenuMain.Visible = false;
            }
        }

        /// <summary>
        /// Empty here. As a protected virtual handler wired in InitializeComponent, a derived class
        /// can override it to react to double-clicks.
        /// </summary>
        protected virtual void OnGanttSheetDoubleClick(Object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The chart raises this when its header rows need rebuilding, and the rows are then chosen
        /// from the current zoom unit.
        /// </summary>
        private void scheduleChart1_AdjustTimeScaleRows(object sender, EventArgs e)
        {
            this.AdjustTimeScaleRows();
        }

        private void sortByMenuItem_Click(Object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            // Tag is the column's MappingName, set by PopulateContextMenus. It is compared with
            // the comparer's SortBy just below.
            OBDAVIA.Controls.Properties.ScheduleSettings.Default.SortBy = (string)item.Tag;
            // SortBy is saved on every click, but the comparer is rebuilt only when the choice
            // changes. SortRows(true) then sorts even when the choice is the default sort.
            if (OBDAVIA.Controls.Properties.ScheduleSettings.Default.SortBy != this.sortRowComparer.SortBy)
            {
                this.sortRowComparer = new SortRowComparer(OBDAVIA.Controls.Properties.ScheduleSettings.Default.SortBy);
            }

            this.SortRows(true);
        }

        /// <summary>
        /// doDefaultSort is true only from the Sort By menu. Status, list and grouping updates pass
        /// false.
        /// </summary>
        private void SortRows(bool doDefaultSort)
        {
            // When reduced sorts are off, every call sorts unless it is an automatic call
            // (doDefaultSort false) and the comparer is the default sort.
            if (!this.reduceSorts)
            {
                if (!doDefaultSort && this.sortRowComparer.IsDefaultSort)
                {
                    return;
                }

                // The comparer is used as it stands. A new one is built only when the Sort By
                // choice changes.
                this.scheduleChart1.GanttTable.SortRows(this.sortRowComparer);
            }
            else
            {
                this.sortCount++;
                // With reduced sorts on, only a call that pushes sortCount past the interval can
                // sort. For example, with an interval of 3, calls 1 to 3 return here and call 4
                // goes on. User-chosen sorts from the Sort By menu are counted and skipped the
                // same way.
                if (this.sortCount <= this.reducedSortInterval)
                {
                    return;
                }

                // Returning here leaves sortCount above the interval, so the next call gets past
                // the counter check again.
                if (!doDefaultSort && this.sortRowComparer.IsDefaultSort)
                {
                    return;
                }

                // The sort goes through the same comparer in both modes; only when it runs
                // differs.
                this.scheduleChart1.GanttTable.SortRows(this.sortRowComparer);
                // The counter resets only after a sort has actually run.
                this.sortCount = 0;
            }
        }

        private void filterByMenuItem_Click(Object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            string tag = (string)item.Tag;

            // "All" clears every filter. Any other type is toggled in and out of the list, so
            // several types can be shown at once.
            if (tag.Trim().ToLower().Equals("all"))
            {
                this.filters.Clear();
                // FilterBy is written only here. Type filters live only in the filters list, which
                // starts empty, so every new view starts unfiltered.
                OBDAVIA.Controls.Properties.ScheduleSettings.Default.FilterBy = (string)item.Tag;
                // The mark set here is replaced the next time the menu opens, when
                // filterByToolStripMenuItem_DropDownOpening recomputes every item from the filters
                // list.
                item.Checked = true;
            }
            else
            {
                if (this.filters.Contains(tag))
                {
                    this.filters.Remove(tag);
                }
                else
                {
                    // For example, clicking A gives [A], then B gives [A, B], then A again gives
                    // [B].
                    this.filters.Add(tag);
                }
            }

            this.FilterRows();
        }
        private void FilterRows()
        {
            DefaultRowFilter filter = null;
            if (this.filters.Count > 0)
            {
                System.Text.StringBuilder sBuilder = new System.Text.StringBuilder();
                // The expression is rebuilt from the whole list each time, so removing a type
                // simply leaves it out of the next expression.
                for (int i = 0; i < this.filters.Count; i++)
                {
                    // For types A and B this builds "Type == 'A' || Type == 'B'". An empty list
                    // passes a null filter, which shows all rows.
                    sBuilder.Append(string.Format("Type == '{0}'", this.filters[i]));
                    if (i < this.filters.Count - 1)
                    {
                        sBuilder.Append(" || ");
                    }
                }

                filter = new DefaultRowFilter(sBuilder.ToString());
            }

            // Passing null removes any row filter from the table.
            this.scheduleChart1.GanttTable.SetRowFilter(filter);
        }

        private void groupByMenuItem_Click(Object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            // Tag is the column's MappingName, so the stored GroupBy can be matched against the
            // menu items when the menu next opens.
            OBDAVIA.Controls.Properties.ScheduleSettings.Default.GroupBy = (string)item.Tag;
            this.GroupRows();
        }

        private void GroupRows()
        {
            // "Name" means no grouping; any other value groups by that mapping name. The sort is
            // reapplied afterwards.
            DefaultRowGroup group = OBDAVIA.Controls.Properties.ScheduleSettings.Default.GroupBy == "Name" ? null : new DefaultRowGroup(OBDAVIA.Controls.Properties.ScheduleSettings.Default.GroupBy);
            // A null group removes grouping from the table.
            this.scheduleChart1.GanttTable.SetRowGroup(group);
            this.SortRows(false);
        }

        //
        // Add context menu to the Gantt table for Status.
        //
        protected virtual void OnGanttTableMouseUp(Object sender, MouseEventArgs e)
        {
            // Right-click on the table opens the same main menu as on the sheet and time scale.
            // Any other button hides it.
            if (e.Button == MouseButtons.Right)
            {
                Point pt = new Point(e.X, e.Y);
                this.scheduleChart1.GanttTable.HitTest(pt);
                this.contextMenuMain.Show(this.scheduleChart1, e.Location);
            }
            else
            {
                this.contextMenuMain.Visible = false;
            }
        }

        /// <summary>
        /// Empty here. A derived class can override it to track the mouse over the sheet.
        /// </summary>
        protected virtual void OnGanttSheetMouseMove(Object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Icon indexes follow the SetKeyName order in InitializeComponent: 0 info, 1 warning, 2
        /// error, 3 running, 4 disconnected, 5 done or pending.
        /// </summary>
        private int getStatusIconImageIndex(Modeler modeler)
        {
            // Default icon
            int idx = 0; // info.gif

            // NeedsAttention wins over everything, including Done, because the other checks are
            // all in the else branch.
            if (modeler.NeedsAttention)
            {
                idx = 2;  // error.gif
            }
            else
            {
                // Disconnected takes priority over Building and Pending, but a warning or Done
                // below can still replace it.
                if (modeler.Disconnected)
                {
                    idx = 4;  // disconnected.bmp
                }
                else if (modeler.Status.Contains("Building"))
                {
                    idx = 3; // running.bmp
                }
                else if (modeler.Status.Contains("Pending"))
                {
                    idx = 5; // doneOrPending.bmp
                }

                // Warnings override the connection and build icons unless the warning text starts
                // with "01:Active".
                if (modeler.HasWarnings && !modeler.WarningString.Trim().StartsWith("01:Active"))
                {
                    idx = 1; // warning.gif
                }

                // Done is checked last, so it overrides a warning icon, but never overrides
                // NeedsAttention.
                if (modeler.Status.Contains("Done"))
                {
                    idx = 5; // doneOrPending.bmp
                }
            }

            return idx;
        }

        /// <summary>
        /// InitializeComponent turns on table owner drawing, so this runs for every cell. Rows that
        /// are not modelers get plain default drawing.
        /// </summary>
        private void scheduleChart1_DrawGanttTableCell(object sender, DrawTableCellEventArgs e)
        {
            object value = e.TreeTable.GetValueAt(e.Row);

            if (value is ModelerResource)
            {
                // The test checks for the InfoColumn type, so it matches colInfo and any other
                // InfoColumn, wherever it has been moved.
                bool isInfoColumn = (e.TreeTable.Columns[e.Column] is InfoColumn);
                Modeler modeler = ((ModelerResource)value).Modeler;
                int imageIndex = this.getStatusIconImageIndex(modeler);

                // The default content is painted first, so the material line and the icon are
                // drawn on top of it.
                e.DrawCell();

                // Modeler rows with a model material get a second line in the lower half of the
                // name cell, 1.25 pt smaller, showing the material and tip.
                if (modeler.ModelMaterial.Length > 0 &&
                    e.TreeTable.Columns[e.Column] is TreeColumn)
                {
                    int indent = ((TreeColumn)e.TreeTable.Columns[e.Column]).Indent;
                    // With the 34 px preferred row height, the material line starts 17 px down and
                    // is 17 px tall, starting right of the tree indent.
                    RectangleF textBounds = new RectangleF(
                        e.Bounds.X + indent,
                        e.Bounds.Y + e.Bounds.Height / 2,
                        e.Bounds.Width - indent,
                        e.Bounds.Height / 2);

                    using (SolidBrush brush = new SolidBrush(Color.Black))
                    {
                        // The font is the chart's family in regular style, 1.25 pt smaller. For
                        // example, 8.25 pt becomes 7 pt.
                        using (Font font = new Font(this.scheduleChart1.Font.FontFamily,
                            this.scheduleChart1.Font.SizeInPoints - 1.25F))
                        {
                            // The text reads material, a comma, then the tip. An empty tip leaves
                            // a trailing ", ".
                            e.Graphics.DrawString(modeler.ModelMaterial + ", " +
                                modeler.PartTip, font, e.ForeBrush, textBounds,
                                this.barTextFormat);
                        }
                    }
                }

                // If this cell is in the Info column, we will add an icon
                if (isInfoColumn)
                {
                    // The icon is centred on the assumption that it is 16×16, which is why 8 is
                    // subtracted on each axis.
                    e.Graphics.DrawImage(imageList1.Images[imageIndex],
                        e.Bounds.X + (e.Bounds.Width / 2 - 8),
                        e.Bounds.Y + (e.Bounds.Height / 2 - 8));
                }
            }
            else
            {
                // Rows that are not modelers are left to the default drawing only, with no icon
                // and no material line.
                e.DrawCell();
            }
        }

        private void scheduleChart1_QueryActivityEditable(object sender, QueryActivityEditableEventArgs e)
        {
            // make status bar (Proportion Complete bar) non-interactive
            if (e.Activity is StatusActivity)
            {
                // Status bars are never editable. Other activities depend on the job edit
                // permission check.
                e.CanEditActivity = false;
            }
            // Users not allowed to edit jobs are not allowed to move Activity bars
            else if (!Job.CanEditObject())
            {
                // Job.CanEditObject is checked for every activity that is not a status activity,
                // so bar editing follows the user's job edit permission.
                e.CanEditActivity = false;
            }
        }

        //
        // Printing
        //
        private void pageSetupToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            this.PageSetup();
        }

        private void printPreviewToolStripMenuItem_Click(Object sender, EventArgs e)
        {
            this.PrintPreview();
        }

        private void printToolStripMenuItem1_Click(Object sender, EventArgs e)
        {
            this.Print();
        }
        // Add context menu to the Gantt table for Time Scale's.  
        private void scheduleChart1_TimeScaleMouseUp(Object sender, MouseEventArgs e)
        {
            // Only right-click reacts here. Other buttons leave the menu as it is, unlike the
            // sheet and table handlers, which hide it.
            if (e.Button == MouseButtons.Right)
            {
                // show context menu for the Time Scale
                this.contextMenuMain.Show(this.scheduleChart1.TimeScale, e.Location);
            }
        }

        //
        // Zoom
        //

        private void halfDayToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Each zoom item goes through the ZoomLevel setter, which saves the setting and
            // rescales from the current left edge.
            this.ZoomLevel = ZoomUnit.HalfDay;
        }

        private void dayToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.ZoomLevel = ZoomUnit.Day;
        }

        private void twoDaysToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.ZoomLevel = ZoomUnit.TwoDays;
        }

        private void fourDaysToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.ZoomLevel = ZoomUnit.FourDays;
        }

        private void weekToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.ZoomLevel = ZoomUnit.Week;
        }

        private void twoWeeksToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.ZoomLevel = ZoomUnit.TwoWeeks;
        }

        private void monthToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.ZoomLevel = ZoomUnit.Month;
        }

        private void zoomToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            // Each line reads ZoomLevel again, measuring the timeline each time. Nothing changes
            // between the reads, so exactly one item ends up checked.
            this.halfDayToolStripMenuItem.Checked = this.ZoomLevel == ZoomUnit.HalfDay;
            this.dayToolStripMenuItem.Checked = this.ZoomLevel == ZoomUnit.Day;
            this.twoDaysToolStripMenuItem.Checked = this.ZoomLevel == ZoomUnit.TwoDays;
            this.fourDaysToolStripMenuItem.Checked = this.ZoomLevel == ZoomUnit.FourDays;
            this.weekToolStripMenuItem.Checked = this.ZoomLevel == ZoomUnit.Week;
            this.twoWeeksToolStripMenuItem.Checked = this.ZoomLevel == ZoomUnit.TwoWeeks;
            this.monthToolStripMenuItem.Checked = this.ZoomLevel == ZoomUnit.Month;
        }

        private void nowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Moves the left edge to just before now, using the offset for the current zoom,
            // without changing the zoom.
            this.ShowCurrentTime();
        }

        private void sortByToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            foreach (ToolStripMenuItem item in this.sortByToolStripMenuItem.DropDownItems)
            {
                // Only the item whose mapping name equals the saved SortBy is checked. A setting
                // that names no column leaves every item unchecked.
                item.Checked = ((string)item.Tag == OBDAVIA.Controls.Properties.ScheduleSettings.Default.SortBy);
            }
        }

        private void filterByToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            foreach (ToolStripMenuItem item in this.filterByToolStripMenuItem.DropDownItems)
            {
                item.Checked = this.filters.Contains((string)item.Tag);
                // With an empty list only All is checked. Once types are chosen, All stays
                // unchecked, because the click handler clears the list for All rather than adding
                // it.
                if (this.filters.Count == 0 && item.Tag.Equals("All"))
                {
                    item.Checked = true;
                }
            }
        }

        private void groupByToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            foreach (ToolStripMenuItem item in this.groupByToolStripMenuItem.DropDownItems)
            {
                // "Name" checks the System Name item, which is the choice that means no grouping.
                item.Checked = ((string)item.Tag == OBDAVIA.Controls.Properties.ScheduleSettings.Default.GroupBy);
            }
        }

        /// <summary>
        /// when the selection of the systems view changes, reflect this back out to the modelers, so
        /// other views are syncronized.
        /// </summary>
        protected virtual void OnSelectionChanged(Object sender, TableSelectionChangedEventArgs e)
        {
            // While no modeler has been set through SetSelectedModeler, selection changes are left
            // as the user made them.
            if (this.selectedModeler.Length == 0)
            {
                return;
            }

            // For example, with the pinned row at 3, a change that reports FirstIndex 1 deselects
            // row 1 and selects row 3 again.
            int selectedModelerIndex = -1;
            ModelerResource selectedModelerResource = GanttModelMgr.Instance.GetModelerResource(this.selectedModeler);
            if (selectedModelerResource != null)
            {
                selectedModelerIndex = this.scheduleChart1.GanttSheet.GetRowIndex(selectedModelerResource);
            }

            if (selectedModelerIndex == -1)
            {
                // A pinned name whose row has gone from the sheet leaves the selection change as
                // it is.
                return;
            }

            // This keeps the selected modeler's row selected. If the changed range starts above
            // it, FirstIndex is deselected; if it ends below it, LastIndex is deselected. Either
            // way, the modeler's row is reselected.
            if (e.FirstIndex < selectedModelerIndex && e.FirstIndex != selectedModelerIndex)
            {
                // unselect the first index
                this.scheduleChart1.SetSelected(e.FirstIndex, false);

                // select the selected modeler
                this.scheduleChart1.SetSelected(selectedModelerIndex, true);
            }
            else if (e.LastIndex > selectedModelerIndex && e.LastIndex != selectedModelerIndex)
            {
                // unselect the last index
                this.scheduleChart1.SetSelected(e.LastIndex, false);

                // select the selected modeler
                this.scheduleChart1.SetSelected(selectedModelerIndex, true);
            }
        }

        //
        // Query Reservation Z Order
        //
        private void scheduleChart1_QueryReservationZOrder(Object sender, QueryReservationZOrderEventArgs e)
        {
            if (e.Reservation.Activity is StatusActivity)
            {
                // Status bars get the lowest value, reservation and maintenance jobs the middle
                // one, and all other activities the highest.
                e.ZOrder = 0;
            }
            else
            {
                // 3 is the default for every activity that is not a status bar. Only reservation
                // and maintenance jobs are moved down to 2.
                e.ZOrder = 3;
                if (e.Reservation.Activity is JobActivity)
                {
                    Job job = ((JobActivity)e.Reservation.Activity).Job;
                    // Type is compared exactly, with case, to the two literal strings.
                    if (job.Type == "Reservation" || job.Type == "Maintenance")
                    {
                        e.ZOrder = 2;
                    }
                }
            }
        }

        /// <summary>
        /// Disposes the container that holds imageList1 and contextMenuMain. The chart, as a child
        /// control, is disposed by base.Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Style order matters: index 1 supplies the drag margins. The image list key order matches
        /// the icon indexes used in drawing and status code.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ActivityBarStyle activityBarStyle1 = new ActivityBarStyle();
            ActivityBarStyle activityBarStyle2 = new ActivityBarStyle();
            ActivityBarStyle activityBarStyle3 = new ActivityBarStyle();
            ActivityBarStyle activityBarStyle4 = new ActivityBarStyle();
            ActivityBarStyle activityBarStyle5 = new ActivityBarStyle();
            ActivityBarStyle activityBarStyle6 = new ActivityBarStyle();
            ActivityBarStyle activityBarStyle7 = new ActivityBarStyle();
            CurrentDateIndicator currentDateIndicator1 = new CurrentDateIndicator();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SystemView));
            this.scheduleChart1 = new ScheduleChart();
            this.colInfo = new OBDAVIA.UI.ILog.ModelerInfoColumn();
            this.imageList1 = new ImageList(this.components);
            this.colName = new TreeColumn();
            this.colStatus = new TableColumn();
            this.colJobName = new TableColumn();
            this.colJobOwner = new TableColumn();
            this.colStartTime = new TableColumn();
            this.colEndTime = new TableColumn();
            this.colElapsedTime = new TableColumn();
            this.colTimeRemaining = new TableColumn();
            this.colLayer = new TableColumn();
            this.colModelMaterialName = new TableColumn();
            this.colPartTip = new TableColumn();
            this.colModelMaterialPart = new TableColumn();
            this.colModelMaterialPartRemaining = new TableColumn();
            this.colModelMaterialSpool = new TableColumn();
            this.colSupportMaterialName = new TableColumn();
            this.colSupportTip = new TableColumn();
            this.colSupportMaterialPart = new TableColumn();
            this.colSupportMaterialPartRemaining = new TableColumn();
            this.colSupportMaterialSpool = new TableColumn();
            this.colLocation = new TableColumn();
            this.colType = new TableColumn();
            this.colIPAddress = new TableColumn();
            this.colUDN = new TableColumn();
            this.defaultTimeGrid1 = new DefaultTimeGrid();
            this.workingTimesGrid1 = new WorkingTimesGrid();
            this.timeScaleRow2 = new TimeScaleRow();
            this.timeScaleRow3 = new TimeScaleRow();
            this.pageSetupDialog = new GanttPageSetupDialog();
            this.printDialog = new PrintDialog();
            this.fontDialog = new FontDialog();
            this.contextMenuMain = new ContextMenuStrip(this.components);
            this.viewToolStripMenuItem = new ToolStripMenuItem();
            this.nowToolStripMenuItem = new ToolStripMenuItem();
            this.sortByToolStripMenuItem = new ToolStripMenuItem();
            this.filterByToolStripMenuItem = new ToolStripMenuItem();
            this.groupByToolStripMenuItem = new ToolStripMenuItem();
            this.zoomToolStripMenuItem = new ToolStripMenuItem();
            this.halfDayToolStripMenuItem = new ToolStripMenuItem();
            this.dayToolStripMenuItem = new ToolStripMenuItem();
            this.twoDaysToolStripMenuItem = new ToolStripMenuItem();
            this.fourDaysToolStripMenuItem = new ToolStripMenuItem();
            this.weekToolStripMenuItem = new ToolStripMenuItem();
            this.twoWeeksToolStripMenuItem = new ToolStripMenuItem();
            this.monthToolStripMenuItem = new ToolStripMenuItem();
            this.printToolStripMenuItem = new ToolStripMenuItem();
            this.pageSetupToolStripMenuItem = new ToolStripMenuItem();
            this.printPreviewToolStripMenuItem = new ToolStripMenuItem();
            this.printToolStripMenuItem1 = new ToolStripMenuItem();
            this.snapToolStripMenuItem = new ToolStripMenuItem();
            this.minuteToolStripMenuItem = new ToolStripMenuItem();
            this.hourToolStripMenuItem = new ToolStripMenuItem();
            this.printPreviewDialog1 = new PrintPreviewDialog();
            ((System.ComponentModel.ISupportInitialize)(this.scheduleChart1)).BeginInit();
            this.contextMenuMain.SuspendLayout();
            this.SuspendLayout();
            //
            // scheduleChart1
            //
            this.scheduleChart1.ActivityBarHeight = 30;
            activityBarStyle1.Bar.BorderColor = SystemColors.Highlight;
            activityBarStyle1.Bar.Color = SystemColors.Highlight;
            activityBarStyle1.Bar.SecondColor = SystemColors.Highlight;
            activityBarStyle1.Name = "Selection";
            activityBarStyle1.StyleFor = "IsSelected == true";
            activityBarStyle2.Bar.BottomMargin = 0.2F;
            activityBarStyle2.Bar.Color = Color.Lime;
            activityBarStyle2.Bar.SecondColor = Color.Lime;
            activityBarStyle2.Bar.TopMargin = 0.2F;
            activityBarStyle2.InsideText.Value = "Name + ((Status != '') ? ': ' + Status : '')";
            activityBarStyle2.Name = "Activity";
            activityBarStyle2.StyleFor = "Type == \"Scheduled Job\"";
            activityBarStyle3.Bar.BottomMargin = 0.1F;
            activityBarStyle3.Bar.Color = Color.Goldenrod;
            activityBarStyle3.Bar.SecondColor = Color.Goldenrod;
            activityBarStyle3.Bar.TopMargin = 0.1F;
            activityBarStyle3.InsideText.Value = "Name";
            activityBarStyle3.Name = "Activity";
            activityBarStyle3.StyleFor = "Type == \"Reservation\"";
            activityBarStyle4.Bar.BottomMargin = 0.1F;
            activityBarStyle4.Bar.Color = Color.OrangeRed;
            activityBarStyle4.Bar.SecondColor = Color.OrangeRed;
            activityBarStyle4.Bar.TopMargin = 0.1F;
            activityBarStyle4.InsideText.Value = "Name";
            activityBarStyle4.Name = "Activity";
            activityBarStyle4.StyleFor = "Type == \"Maintenance\"";
            activityBarStyle5.Bar.BottomMargin = 0.2F;
            activityBarStyle5.Bar.Color = Color.PaleGreen;
            activityBarStyle5.Bar.TopMargin = 0.2F;
            activityBarStyle5.InsideText.Value = "Name + ((Status != '') ? ': ' + Status : '')";
            activityBarStyle5.Name = "Activity";
            activityBarStyle5.StyleFor = "Type == \"Unscheduled Job\"";
            activityBarStyle6.Bar.BottomMargin = 0.2F;
            activityBarStyle6.Bar.Color = Color.DarkGray;
            activityBarStyle6.Bar.SecondColor = Color.DarkGray;
            activityBarStyle6.Bar.TopMargin = 0.2F;
            activityBarStyle6.InsideText.Value = "Name + ((Status != '') ? ': ' + Status : '')";
            activityBarStyle6.Name = "Activity";
            activityBarStyle6.StyleFor = "IsCompleted == true";
            activityBarStyle7.Bar.BorderColor = Color.Silver;
            activityBarStyle7.Bar.Color = Color.FromArgb(255, 204, 153);
            activityBarStyle7.Bar.HatchStyle = System.Drawing.Drawing2D.HatchStyle.Vertical;
            activityBarStyle7.Bar.SecondColor = Color.FromArgb(255, 204, 153);
            activityBarStyle7.EndSymbol.BorderColor = Color.Transparent;
            activityBarStyle7.Name = "Status";
            activityBarStyle7.StyleFor = "IsStatus == true";
            this.scheduleChart1.ActivityBarStyles.Clear();
            this.scheduleChart1.ActivityBarStyles.AddRange(new ActivityBarStyle[] {
                activityBarStyle1,
                activityBarStyle2,
                activityBarStyle3,
                activityBarStyle4,
                activityBarStyle5,
                activityBarStyle6,
                activityBarStyle7});
            this.scheduleChart1.ActivityToolTip = "";
            this.scheduleChart1.AlternatingBackColor = SystemColors.InactiveBorder;
            this.scheduleChart1.CanCopyReservation = false;
            this.scheduleChart1.CanEditActivities = false;
            this.scheduleChart1.CanMoveReservation = false;
            this.scheduleChart1.CanResizeRows = false;
            this.scheduleChart1.CanZoomTimeScale = false;
            currentDateIndicator1.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
            this.scheduleChart1.DateIndicators.Add(currentDateIndicator1);
            this.scheduleChart1.Dock = DockStyle.Fill;
            this.scheduleChart1.FirstVisibleTime = new DateTime(2006, 6, 15, 22, 48, 50, 296);
            this.scheduleChart1.FlatStyle = FlatStyle.System;
            this.scheduleChart1.GanttTableOwnerDraw = true;
            this.scheduleChart1.GridLineColor = SystemColors.ControlDarkDark;
            this.scheduleChart1.Location = new Point(0, 0);
            this.scheduleChart1.MultiSelect = false;
            this.scheduleChart1.Name = "scheduleChart1";
            this.scheduleChart1.PreferredRowHeight = 34;
            this.scheduleChart1.RightToLeft = RightToLeft.No;
            this.scheduleChart1.SelectionForeColor = Color.White;
            this.scheduleChart1.ShowSelectedRowsOnGanttSheet = false;
            this.scheduleChart1.Size = new Size(300, 200);
            this.scheduleChart1.SnapUnit = TimeUnit.Minute;
            this.scheduleChart1.SplitterPosition = 250;
            this.scheduleChart1.TabIndex = 1;
            this.scheduleChart1.TableColumns.Clear();
            this.scheduleChart1.TableColumns.AddRange(new TableColumn[] {
                this.colInfo,
                this.colName,
                this.colStatus,
                this.colJobName,
                this.colJobOwner,
                this.colStartTime,
                this.colEndTime,
                this.colElapsedTime,
                this.colTimeRemaining,
                this.colLayer,
                this.colModelMaterialName,
                this.colPartTip,
                this.colModelMaterialPart,
                this.colModelMaterialPartRemaining,
                this.colModelMaterialSpool,
                this.colSupportMaterialName,
                this.colSupportTip,
                this.colSupportMaterialPart,
                this.colSupportMaterialPartRemaining,
                this.colSupportMaterialSpool,
                this.colLocation,
                this.colType,
                this.colIPAddress,
                this.colUDN});
            this.scheduleChart1.TimeGrids.Clear();
            this.scheduleChart1.TimeGrids.AddRange(new TimeGrid[] {
                this.defaultTimeGrid1,
                this.workingTimesGrid1});
            this.scheduleChart1.TimeScaleRowPolicy = default(TimeScaleRowPolicy);
            this.scheduleChart1.TimeScaleRows.AddRange(new TimeScaleRow[] {
                this.timeScaleRow2,
                this.timeScaleRow3});
            this.scheduleChart1.VerticalGridToBottom = true;
            this.scheduleChart1.VisibleDuration = TimeSpan.Parse("2.07:00:00");
            this.scheduleChart1.QueryReservationZOrder += new QueryReservationZOrderEventHandler(this.scheduleChart1_QueryReservationZOrder);
            this.scheduleChart1.BeforeMoveReservation += new BeforeMoveReservationEventHandler(this.scheduleChart1_BeforeMoveReservation);
            this.scheduleChart1.GanttSheetDoubleClick += new EventHandler(this.OnGanttSheetDoubleClick);
            this.scheduleChart1.GanttSheetMouseMove += new MouseEventHandler(this.OnGanttSheetMouseMove);
            this.scheduleChart1.GanttTableMouseUp += new MouseEventHandler(this.OnGanttTableMouseUp);
            this.scheduleChart1.GanttSheetMouseUp += new MouseEventHandler(this.OnGanttSheetMouseUp);
            this.scheduleChart1.TimeScaleMouseUp += new MouseEventHandler(this.scheduleChart1_TimeScaleMouseUp);
            this.scheduleChart1.DrawGanttTableCell += new DrawTableCellEventHandler(this.scheduleChart1_DrawGanttTableCell);
            this.scheduleChart1.BeforeEditActivity += new BeforeEditActivityEventHandler(this.OnBeforeEditActivity);
            this.scheduleChart1.QueryActivityEditable += new QueryActivityEditableEventHandler(this.scheduleChart1_QueryActivityEditable);
            this.scheduleChart1.AdjustTimeScaleRows += new EventHandler(this.scheduleChart1_AdjustTimeScaleRows);
            this.scheduleChart1.SelectionChanged += new TableSelectionChangedEventHandler(this.OnSelectionChanged);
            //
            // colInfo
            //
            this.colInfo.ImageList = this.imageList1;
            this.colInfo.InfoIconIndex = 0;
            this.colInfo.MappingName = null;
            this.colInfo.NoteToolTip = "";
            this.colInfo.ShowActivityCalendarIcon = false;
            this.colInfo.ShowActivityConstraintIcon = false;
            this.colInfo.ShowCompletedIcon = false;
            this.colInfo.ShowInfoIcon = false;
            this.colInfo.ShowNotAffectedIcon = false;
            this.colInfo.ShowToolTip = true;
            this.colInfo.ShowViolatedConstraintIcon = false;
            this.colInfo.Width = 24;
            //
            // imageList1
            //
            this.imageList1.ImageStream = ((ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = Color.Magenta;
            this.imageList1.Images.SetKeyName(0, "info.gif");
            this.imageList1.Images.SetKeyName(1, "warning.gif");
            this.imageList1.Images.SetKeyName(2, "error.gif");
            this.imageList1.Images.SetKeyName(3, "running.bmp");
            this.imageList1.Images.SetKeyName(4, "disconnected.bmp");
            this.imageList1.Images.SetKeyName(5, "doneOrPending.bmp");
            this.imageList1.Images.SetKeyName(6, "unavailable.bmp");
            //
            // colName
            //
            this.colName.HeaderText = "System Name";
            this.colName.MappingName = "Name";
            this.colName.ReadOnly = true;
            this.colName.ShowToolTip = true;
            this.colName.Width = 120;
            //
            // colStatus
            //
            this.colStatus.HeaderText = "Status";
            this.colStatus.MappingName = "Status";
            this.colStatus.ReadOnly = true;
            this.colStatus.ShowToolTip = true;
            this.colStatus.Width = 110;
            //
            // colJobName
            //
            this.colJobName.HeaderText = "Job";
            this.colJobName.MappingName = "JobName";
            this.colJobName.ReadOnly = true;
            this.colJobName.ShowToolTip = true;
            this.colJobName.Width = 110;
            //
            // colJobOwner
            //
            this.colJobOwner.HeaderText = "Job Owner";
            this.colJobOwner.MappingName = "JobOwner";
            this.colJobOwner.ReadOnly = true;
            this.colJobOwner.ShowToolTip = true;
            this.colJobOwner.Width = 110;
            //
            // colStartTime
            //
            this.colStartTime.HeaderText = "Start Time";
            this.colStartTime.MappingName = "StartTime";
            this.colStartTime.ReadOnly = true;
            this.colStartTime.ShowToolTip = true;
            this.colStartTime.Width = 110;
            //
            // colEndTime
            //
            this.colEndTime.HeaderText = "End Time";
            this.colEndTime.MappingName = "EndTime";
            this.colEndTime.ReadOnly = true;
            this.colEndTime.ShowToolTip = true;
            this.colEndTime.Width = 110;
            //
            // colElapsedTime
            //
            this.colElapsedTime.HeaderText = "Elapsed Time";
            this.colElapsedTime.MappingName = "ElapsedTime";
            this.colElapsedTime.ReadOnly = true;
            this.colElapsedTime.ShowToolTip = true;
            this.colElapsedTime.Width = 110;
            //
            // colTimeRemaining
            //
            this.colTimeRemaining.HeaderText = "Time Remaining";
            this.colTimeRemaining.MappingName = "TimeRemaining";
            this.colTimeRemaining.ReadOnly = true;
            this.colTimeRemaining.ShowToolTip = true;
            this.colTimeRemaining.Width = 110;
            //
            // colLayer
            //
            this.colLayer.HeaderText = "Layer";
            this.colLayer.MappingName = "Layer";
            this.colLayer.ReadOnly = true;
            this.colLayer.ShowToolTip = true;
            this.colLayer.Width = 110;
            //
            // colModelMaterialName
            //
            this.colModelMaterialName.HeaderText = "Model Material";
            this.colModelMaterialName.MappingName = "ModelMaterial";
            this.colModelMaterialName.ReadOnly = true;
            this.colModelMaterialName.ShowToolTip = true;
            this.colModelMaterialName.Width = 110;
            this.colModelMaterialName.WordWrapping = true;
            //
            // colPartTip
            //
            this.colPartTip.HeaderText = "Model Tip";
            this.colPartTip.MappingName = "PartTip";
            this.colPartTip.ReadOnly = true;
            this.colPartTip.ShowToolTip = true;
            this.colPartTip.Width = 110;
            this.colPartTip.WordWrapping = true;
            //
            // colModelMaterialPart
            //
            this.colModelMaterialPart.HeaderText = "Model Material Required";
            this.colModelMaterialPart.MappingName = "ModelMaterialTotalPart";
            this.colModelMaterialPart.ReadOnly = true;
            this.colModelMaterialPart.ShowToolTip = true;
            this.colModelMaterialPart.Width = 110;
            //
            // colModelMaterialPartRemaining
            //
            this.colModelMaterialPartRemaining.HeaderText = "Model Material To Complete";
            this.colModelMaterialPartRemaining.MappingName = "ModelMaterialRemainingPart";
            this.colModelMaterialPartRemaining.ReadOnly = true;
            this.colModelMaterialPartRemaining.ShowToolTip = true;
            this.colModelMaterialPartRemaining.Width = 110;
            //
            // colModelMaterialSpool
            //
            this.colModelMaterialSpool.HeaderText = "Model Material Remaining";
            this.colModelMaterialSpool.MappingName = "ModelMaterialRemainingSpool";
            this.colModelMaterialSpool.ReadOnly = true;
            this.colModelMaterialSpool.ShowToolTip = true;
            this.colModelMaterialSpool.Width = 110;
            //
            // colSupportMaterialName
            //
            this.colSupportMaterialName.HeaderText = "Support Material";
            this.colSupportMaterialName.MappingName = "SupportMaterial";
            this.colSupportMaterialName.ReadOnly = true;
            this.colSupportMaterialName.ShowToolTip = true;
            this.colSupportMaterialName.Width = 110;
            this.colSupportMaterialName.WordWrapping = true;
            //
            // colSupportTip
            //
            this.colSupportTip.HeaderText = "Support Tip";
            this.colSupportTip.MappingName = "SupportTip";
            this.colSupportTip.ReadOnly = true;
            this.colSupportTip.ShowToolTip = true;
            this.colSupportTip.Width = 110;
            this.colSupportTip.WordWrapping = true;
            //
            // colSupportMaterialPart
            //
            this.colSupportMaterialPart.HeaderText = "Support Material Required";
            this.colSupportMaterialPart.MappingName = "SupportMaterialTotalPart";
            this.colSupportMaterialPart.ReadOnly = true;
            this.colSupportMaterialPart.ShowToolTip = true;
            this.colSupportMaterialPart.Width = 110;
            //
            // colSupportMaterialPartRemaining
            //
            this.colSupportMaterialPartRemaining.HeaderText = "Support Material To Complete";
            this.colSupportMaterialPartRemaining.MappingName = "SupportMaterialRemainingPart";
            this.colSupportMaterialPartRemaining.ReadOnly = true;
            this.colSupportMaterialPartRemaining.ShowToolTip = true;
            this.colSupportMaterialPartRemaining.Width = 110;
            //
            // colSupportMaterialSpool
            //
            this.colSupportMaterialSpool.HeaderText = "Support Material Remaining";
            this.colSupportMaterialSpool.MappingName = "SupportMaterialRemainingSpool";
            this.colSupportMaterialSpool.ReadOnly = true;
            this.colSupportMaterialSpool.ShowToolTip = true;
            this.colSupportMaterialSpool.Width = 110;
            //
            // colLocation
            //
            this.colLocation.HeaderText = "Location";
            this.colLocation.MappingName = "Location";
            this.colLocation.ReadOnly = true;
            this.colLocation.ShowToolTip = true;
            this.colLocation.Width = 110;
            //
            // colType
            //
            this.colType.HeaderText = "Type";
            this.colType.MappingName = "Type";
            this.colType.ReadOnly = true;
            this.colType.ShowToolTip = true;
            this.colType.Width = 110;
            //
            // colIPAddress
            //
            this.colIPAddress.HeaderText = "IP Address";
            this.colIPAddress.MappingName = "IPAddress";
            this.colIPAddress.ReadOnly = true;
            this.colIPAddress.ShowToolTip = true;
            this.colIPAddress.Width = 110;
            //
            // colUDN
            //
            this.colUDN.HeaderText = "UDN";
            this.colUDN.MappingName = "UDN";
            this.colUDN.ReadOnly = true;
            this.colUDN.ShowToolTip = true;
            this.colUDN.Width = 110;
            //
            // defaultTimeGrid1
            //
            this.defaultTimeGrid1.TimeUnit = TimeUnit.Hour;
            //
            // workingTimesGrid1
            //
            this.workingTimesGrid1.Calendar = null;
            //
            // timeScaleRow2
            //
            this.timeScaleRow2.DisplayFormat = "D";
            this.timeScaleRow2.TimeUnit = TimeUnit.Day;
            this.timeScaleRow2.TruncateLabels = true;
            //
            // timeScaleRow3
            //
            this.timeScaleRow3.DisplayFormat = "h tt";
            this.timeScaleRow3.TextAlign = StringAlignment.Near;
            this.timeScaleRow3.TimeUnit = TimeUnit.Hour;
            this.timeScaleRow3.TruncateLabels = true;
            //
            // pageSetupDialog
            //
            this.pageSetupDialog.Name = "pageSetupDialog";
            this.pageSetupDialog.StartPosition = FormStartPosition.CenterParent;
            this.pageSetupDialog.Text = "Page Setup";
            //
            // printDialog
            //
            this.printDialog.UseEXDialog = true;
            //
            // contextMenuMain
            //
            this.contextMenuMain.Items.AddRange(new ToolStripItem[] {
                this.viewToolStripMenuItem,
                this.sortByToolStripMenuItem,
                this.filterByToolStripMenuItem,
                this.groupByToolStripMenuItem,
                this.zoomToolStripMenuItem,
                this.printToolStripMenuItem,
                this.snapToolStripMenuItem});
            this.contextMenuMain.Name = "contextMenuMain";
            this.contextMenuMain.Size = new Size(130, 158);
            //
            // viewToolStripMenuItem
            //
            this.viewToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                this.nowToolStripMenuItem});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new Size(129, 22);
            this.viewToolStripMenuItem.Text = "View";
            //
            // nowToolStripMenuItem
            //
            this.nowToolStripMenuItem.Name = "nowToolStripMenuItem";
            this.nowToolStripMenuItem.Size = new Size(136, 22);
            this.nowToolStripMenuItem.Text = "Current Time";
            this.nowToolStripMenuItem.Click += new EventHandler(this.nowToolStripMenuItem_Click);
            //
            // sortByToolStripMenuItem
            //
            this.sortByToolStripMenuItem.Name = "sortByToolStripMenuItem";
            this.sortByToolStripMenuItem.Size = new Size(129, 22);
            this.sortByToolStripMenuItem.Text = "Sort By";
            this.sortByToolStripMenuItem.DropDownOpening += new EventHandler(this.sortByToolStripMenuItem_DropDownOpening);
            //
            // filterByToolStripMenuItem
            //
            this.filterByToolStripMenuItem.Name = "filterByToolStripMenuItem";
            this.filterByToolStripMenuItem.Size = new Size(129, 22);
            this.filterByToolStripMenuItem.Text = "Filter By";
            this.filterByToolStripMenuItem.DropDownOpening += new EventHandler(this.filterByToolStripMenuItem_DropDownOpening);
            //
            // groupByToolStripMenuItem
            //
            this.groupByToolStripMenuItem.Name = "groupByToolStripMenuItem";
            this.groupByToolStripMenuItem.Size = new Size(129, 22);
            this.groupByToolStripMenuItem.Text = "Group By";
            this.groupByToolStripMenuItem.DropDownOpening += new EventHandler(this.groupByToolStripMenuItem_DropDownOpening);
            //
            // zoomToolStripMenuItem
            //
            this.zoomToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                this.halfDayToolStripMenuItem,
                this.dayToolStripMenuItem,
                this.twoDaysToolStripMenuItem,
                this.fourDaysToolStripMenuItem,
                this.weekToolStripMenuItem,
                this.twoWeeksToolStripMenuItem,
                this.monthToolStripMenuItem});
            this.zoomToolStripMenuItem.Name = "zoomToolStripMenuItem";
            this.zoomToolStripMenuItem.Size = new Size(129, 22);
            this.zoomToolStripMenuItem.Text = "Zoom";
            this.zoomToolStripMenuItem.DropDownOpening += new EventHandler(this.zoomToolStripMenuItem_DropDownOpening);
            //
            // halfDayToolStripMenuItem
            //
            this.halfDayToolStripMenuItem.Name = "halfDayToolStripMenuItem";
            this.halfDayToolStripMenuItem.Size = new Size(129, 22);
            this.halfDayToolStripMenuItem.Text = "Half Day";
            this.halfDayToolStripMenuItem.Click += new EventHandler(this.halfDayToolStripMenuItem_Click);
            //
            // dayToolStripMenuItem
            //
            this.dayToolStripMenuItem.Name = "dayToolStripMenuItem";
            this.dayToolStripMenuItem.Size = new Size(129, 22);
            this.dayToolStripMenuItem.Text = "Day";
            this.dayToolStripMenuItem.Click += new EventHandler(this.dayToolStripMenuItem_Click);
            //
            // twoDaysToolStripMenuItem
            //
            this.twoDaysToolStripMenuItem.Name = "twoDaysToolStripMenuItem";
            this.twoDaysToolStripMenuItem.Size = new Size(129, 22);
            this.twoDaysToolStripMenuItem.Text = "Two Days";
            this.twoDaysToolStripMenuItem.Click += new EventHandler(this.twoDaysToolStripMenuItem_Click);
            //
            // fourDaysToolStripMenuItem
            //
            this.fourDaysToolStripMenuItem.Name = "fourDaysToolStripMenuItem";
            this.fourDaysToolStripMenuItem.Size = new Size(129, 22);
            this.fourDaysToolStripMenuItem.Text = "Four Days";
            this.fourDaysToolStripMenuItem.Click += new EventHandler(this.fourDaysToolStripMenuItem_Click);
            //
            // weekToolStripMenuItem
            //
            this.weekToolStripMenuItem.Name = "weekToolStripMenuItem";
            this.weekToolStripMenuItem.Size = new Size(129, 22);
            this.weekToolStripMenuItem.Text = "Week";
            this.weekToolStripMenuItem.Click += new EventHandler(this.weekToolStripMenuItem_Click);
            //
            // twoWeeksToolStripMenuItem
            //
            this.twoWeeksToolStripMenuItem.Name = "twoWeeksToolStripMenuItem";
            this.twoWeeksToolStripMenuItem.Size = new Size(129, 22);
            this.twoWeeksToolStripMenuItem.Text = "Two Weeks";
            this.twoWeeksToolStripMenuItem.Click += new EventHandler(this.twoWeeksToolStripMenuItem_Click);
            //
            // monthToolStripMenuItem
            //
            this.monthToolStripMenuItem.Name = "monthToolStripMenuItem";
            this.monthToolStripMenuItem.Size = new Size(129, 22);
            this.monthToolStripMenuItem.Text = "Month";
            this.monthToolStripMenuItem.Click += new EventHandler(this.monthToolStripMenuItem_Click);
            //
            // printToolStripMenuItem
            //
            this.printToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                this.pageSetupToolStripMenuItem,
                this.printPreviewToolStripMenuItem,
                this.printToolStripMenuItem1});
            this.printToolStripMenuItem.Name = "printToolStripMenuItem";
            this.printToolStripMenuItem.Size = new Size(129, 22);
            this.printToolStripMenuItem.Text = "Print";
            //
            // pageSetupToolStripMenuItem
            //
            this.pageSetupToolStripMenuItem.Name = "pageSetupToolStripMenuItem";
            this.pageSetupToolStripMenuItem.Size = new Size(149, 22);
            this.pageSetupToolStripMenuItem.Text = "Page Setup...";
            this.pageSetupToolStripMenuItem.Click += new EventHandler(this.pageSetupToolStripMenuItem_Click);
            //
            // printPreviewToolStripMenuItem
            //
            this.printPreviewToolStripMenuItem.Name = "printPreviewToolStripMenuItem";
            this.printPreviewToolStripMenuItem.Size = new Size(149, 22);
            this.printPreviewToolStripMenuItem.Text = "Print Preview...";
            this.printPreviewToolStripMenuItem.Click += new EventHandler(this.printPreviewToolStripMenuItem_Click);
            //
            // printToolStripMenuItem1
            //
            this.printToolStripMenuItem1.Name = "printToolStripMenuItem1";
            this.printToolStripMenuItem1.Size = new Size(149, 22);
            this.printToolStripMenuItem1.Text = "Print...";
            this.printToolStripMenuItem1.Click += new EventHandler(this.printToolStripMenuItem1_Click);
            //
            // snapToolStripMenuItem
            //
            this.snapToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                this.minuteToolStripMenuItem,
                this.hourToolStripMenuItem});
            this.snapToolStripMenuItem.Enabled = false;
            this.snapToolStripMenuItem.Name = "snapToolStripMenuItem";
            this.snapToolStripMenuItem.Size = new Size(129, 22);
            this.snapToolStripMenuItem.Text = "Snap";
            this.snapToolStripMenuItem.Visible = false;
            //
            // minuteToolStripMenuItem
            //
            this.minuteToolStripMenuItem.Name = "minuteToolStripMenuItem";
            this.minuteToolStripMenuItem.Size = new Size(106, 22);
            this.minuteToolStripMenuItem.Text = "Minute";
            //
            // hourToolStripMenuItem
            //
            this.hourToolStripMenuItem.Name = "hourToolStripMenuItem";
            this.hourToolStripMenuItem.Size = new Size(106, 22);
            this.hourToolStripMenuItem.Text = "Hour";
            //
            // printPreviewDialog1
            //
            this.printPreviewDialog1.AutoScrollMargin = new Size(0, 0);
            this.printPreviewDialog1.AutoScrollMinSize = new Size(0, 0);
            this.printPreviewDialog1.ClientSize = new Size(400, 300);
            this.printPreviewDialog1.Enabled = true;
            this.printPreviewDialog1.Icon = ((Icon)(resources.GetObject("printPreviewDialog1.Icon")));
            this.printPreviewDialog1.Name = "printPreviewDialog1";
            this.printPreviewDialog1.ShowIcon = false;
            this.printPreviewDialog1.Visible = false;
            //
            // SystemView
            //
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.scheduleChart1);
            this.Name = "SystemView";
            this.Size = new Size(300, 200);
            this.Load += new EventHandler(this.ScheduleView_Load);
            ((System.ComponentModel.ISupportInitialize)(this.scheduleChart1)).EndInit();
            this.contextMenuMain.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
