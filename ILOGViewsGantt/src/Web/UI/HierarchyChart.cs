// File       : HierarchyChart.cs
// Version    : 3.0.3
// Created    : 2002-09-18

using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.WebControls;

using ILOG.Views.Web.UI;
using ILOG.Views.Web;
using ILOG.Views.Gantt.Windows.Forms;
using ILOG.Views.Gantt.Windows.Forms.Design;
using ILOG.Views.Gantt.Data;
using ILOG.Views.Windows.Forms;
using ILOG.Views.Internal;
using ILOG.Views.Gantt.Windows.Forms.Printing;

using Design = ILOG.Views.Gantt.Windows.Forms.Design;

namespace ILOG.Views.Gantt.Web.UI
{
	/// <summary>
	/// The base class for a gantt chart.
	/// </summary>
	[Designer("ILOG.Views.Gantt.Web.UI.Design.HierarchyChartDesigner")]
	[DefaultProperty("GanttModel")]
	[LicenseProvider(typeof(ILOGWinFormsLicenseProvider))]
	public abstract class HierarchyChart : ImageControl, ITimeScrollable, ITimeLine, IGanttRowController		
	{
		/// <summary>
		/// The Windows Forms hierarchy chart that holds the real state: almost every property,
		/// method and event below is forwarded to it, its image is what the page shows, and Dispose
		/// disposes it, so this control owns it for its whole life.
		/// </summary>
		private ILOG.Views.Gantt.Windows.Forms.HierarchyChart _innerControl;

		/// <summary>
		/// A Gantt Chart.
		/// </summary>
		internal HierarchyChart(ILOG.Views.Gantt.Windows.Forms.HierarchyChart chart)
		{
		    // The license check runs against the inner chart before the field is assigned and
		    // before any handler is registered on it.
		    chart.ValidateLicense(typeof(HierarchyChart), this);
			_innerControl = chart;
			// Initializes non ViewState properties for control
			_innerControl.UseCompatibleTextRendering = true;
			// The inner chart only serves to produce an image (see GenerateImageURL), so it gets
			// no border of its own; the web control's BorderColor and related settings apply to
			// the rendered element instead.
			_innerControl.BorderStyle = System.Windows.Forms.BorderStyle.None;

			// The page shows a picture, not a live Windows control, so in-place table editing and
			// Windows tooltips are turned off here; tooltips reach the browser through the image
			// map built in RenderImageMapAreas, governed by this control's own ShowTooltips flag.
			_innerControl.GanttTable.ReadOnly = true;
			_innerControl.ShowTooltips = false;
			_innerControl.GanttSheet.ShowEditingToolTips = false;

			// Registers callbacks that need to be routed from the inner control
			// to the web control.
			_innerControl.GanttModelChanging
			    += new EventHandler (this.GanttModelIsChanging); 

			_innerControl.GanttModelChanged
			    += new EventHandler (this.GanttModelHasChanged); 

			_innerControl.TimeLineChanging
				+= new TimeLineChangeEventHandler(this.TimeLineIsChanging);

			_innerControl.TimeLineChanged
				+= new TimeLineChangeEventHandler(this.TimeLineHasChanged);

			_innerControl.VisibleWidthChanged
				+= new EventHandler(this.VisibleWidthHasChanged);

			_innerControl.VisibleDurationChanged
				+= new EventHandler(this.VisibleDurationHasChanged);

			_innerControl.TimeScaleRowsChanged
				+= new EventHandler (this.TimeScaleRowsHasChanged);

			_innerControl.AdjustTimeScaleRows
				+= new EventHandler (this.TimeScaleRowsAdjusted);

			_innerControl.RowControllerChanged
				+= new RowControllerChangeEventHandler (
						this.RowControllerHasChanged);

			_innerControl.SelectionChanged
				+= new TableSelectionChangedEventHandler (
						this.SelectionHasChanged);

			_innerControl.NodeStateChanging
				+= new NodeStateChangeEventHandler (
						this.NodeStateIsChanging);

			_innerControl.NodeStateChanged
				+= new NodeStateChangeEventHandler (
						this.NodeStateHasChanged);
			// Grid changes come from the Gantt sheet and column changes from the column
			// collection, not from the chart itself; both handlers only do designer cleanup and
			// raise no public event.
			_innerControl.GanttSheet.GridsChanged
				+= new EventHandler (this.GridsHasChanged);

			_innerControl.TableColumns.CollectionChanged 
				+= new TableColumnsChangeEventHandler(this.Columns_CollectionChanged);

			// Puts the inner chart in its initializing state; it stays there until OnInit (first
			// request or view state off) or LoadViewState (postback) calls EndInit, and while it
			// lasts the time line, visible width and visible duration relays below stay silent.
			_innerControl.BeginInit();
	    }

		/// <summary>
		/// Every member except the constructor and Dispose reaches the inner chart through this
		/// property, so its window handle is created on first use; size, bounds, hit testing and
		/// ToImage all depend on a created handle.
		/// </summary>
		internal Windows.Forms.HierarchyChart InnerControl
		{
			get
			{
				// Handle creation happens only once: later calls see IsHandleCreated true and
				// return the same instance.
				if (!_innerControl.IsHandleCreated) {
					_innerControl.CreateControl();
				}
				return _innerControl;
			}
		}

	    /*
	     * cleanup all resources
	     *
	     */
	    public override void Dispose()
	    {
	        // Unregisters callbacks

		    _innerControl.GanttModelChanging
		        -= new EventHandler(this.GanttModelIsChanging); 

		    // Each removal builds a new delegate over the same method and target as in the
		    // constructor; delegates compare by target and method, so these lines detach exactly
		    // the handlers attached there. Any handler added to the constructor must get a
		    // matching removal here.
		    _innerControl.GanttModelChanged
		        -= new EventHandler(this.GanttModelHasChanged); 

			_innerControl.TimeLineChanging
				-= new TimeLineChangeEventHandler(this.TimeLineIsChanging);

			_innerControl.TimeLineChanged
				-= new TimeLineChangeEventHandler(this.TimeLineHasChanged);

			_innerControl.VisibleWidthChanged
				-= new EventHandler(this.VisibleWidthHasChanged);

			_innerControl.VisibleDurationChanged
				-= new EventHandler(this.VisibleDurationHasChanged);

			_innerControl.TimeScaleRowsChanged
				-= new EventHandler (this.TimeScaleRowsHasChanged);

			_innerControl.AdjustTimeScaleRows
				-= new EventHandler (this.TimeScaleRowsAdjusted);

			_innerControl.RowControllerChanged
				-= new RowControllerChangeEventHandler (
                    this.RowControllerHasChanged);

			_innerControl.SelectionChanged
				-= new TableSelectionChangedEventHandler (
                    this.SelectionHasChanged);

			_innerControl.NodeStateChanging
				-= new NodeStateChangeEventHandler (this.NodeStateIsChanging);

			_innerControl.NodeStateChanged
				-= new NodeStateChangeEventHandler (this.NodeStateHasChanged);

			_innerControl.GanttSheet.GridsChanged
				-= new EventHandler (this.GridsHasChanged);

			_innerControl.TableColumns.CollectionChanged 
				-= new TableColumnsChangeEventHandler(this.Columns_CollectionChanged);

			// The base web control is disposed first, then the inner chart; after this, any access
			// to InnerControl would reach a disposed control.
			base.Dispose();
			_innerControl.Dispose();
	    }

		// add support for design in VisualStudio.NET

		private void GridsHasChanged(object sender, EventArgs e)
		{
			// Designer-only cleanup, the same as for table columns below: each grid that has a
			// site is taken out of the designer container, so the grids are serialized through the
			// TimeGrids collection alone.
			if (Site != null    &&  Site.DesignMode) {
				foreach (TimeGrid grid in TimeGrids) {
					if (grid.Site != null) {
						grid.Site.Container.Remove(grid);
					}
				}
			}
		}

		/// <summary>
		/// Runs on every change of the inner column collection, but only acts in design mode; at
		/// run time it does nothing.
		/// </summary>
		private void Columns_CollectionChanged(
					object sender,
					TableColumnsChangeEventArgs e)
		{
			if (Site != null    &&  Site.DesignMode) {
				// We need to remove the pair of each column in the collection
				// otherwise VS will try to serialize one column twice.
				foreach (TableColumn column in TableColumns) {
					if (column.Site != null) {
						column.Site.Container.Remove(column);
					}
				}
			}
		}

		// The following callbacks are just used to relay events from
		// the inner hierarchy chart.

		private void TimeLineIsChanging(object sender, TimeLineChangeEventArgs e)
		{
			// The relay swaps the sender for this web control and keeps the inner arguments; it is
			// dropped while the inner chart is still initializing, so time line changes made while
			// view state is being applied reach no page handler.
			if (!InnerControl.IsInitializing && TimeLineChanging != null) {
				TimeLineChanging(this, e);
			}
		}

		/// <summary>
		/// Same gating as TimeLineChanging: nothing is raised between BeginInit and EndInit.
		/// </summary>
		private void TimeLineHasChanged(object sender, TimeLineChangeEventArgs e)
		{
			if (!InnerControl.IsInitializing && TimeLineChanged != null) {
				TimeLineChanged(this, e);
			}
		}

		/// <summary>
		/// Visible duration changes are relayed only once initialization has ended.
		/// </summary>
		private void VisibleDurationHasChanged(object sender, EventArgs e)
		{
			if (!InnerControl.IsInitializing && VisibleDurationChanged != null) {
				VisibleDurationChanged(this, e);
			}
		}
		/// <summary>
		/// Visible width changes follow the same rule as visible duration changes.
		/// </summary>
		private void VisibleWidthHasChanged(object sender, EventArgs e)
		{
			if (!InnerControl.IsInitializing && VisibleWidthChanged != null) {
				VisibleWidthChanged(this, e);
			}
		}

		/// <summary>
		/// Unlike the time line relays, this one is not gated on initialization: after the designer
		/// cleanup it raises TimeScaleRowsChanged whenever there is a subscriber.
		/// </summary>
		private void TimeScaleRowsHasChanged(object sender, EventArgs e)
		{
			if (Site != null    &&  Site.DesignMode) {
				foreach (TimeScaleRow row in TimeScaleRows) {
					if (row.Site != null) {
						row.Site.Container.Remove(row);
					}
				}
			}
			if (TimeScaleRowsChanged != null) {
				TimeScaleRowsChanged(this, e);
			}
		}

		/// <summary>
		/// Relayed without any initialization check, so page handlers can recompute time scale rows
		/// even while state is being restored.
		/// </summary>
		private void TimeScaleRowsAdjusted(object sender, EventArgs e)
		{
			if (AdjustTimeScaleRows != null) {
				AdjustTimeScaleRows(this, e);
			}
		}

		/// <summary>
		/// Row controller and selection changes are passed straight through with this control as
		/// the sender.
		/// </summary>
		private void RowControllerHasChanged(object sender,
					RowControllerChangeEventArgs e)
		{
			if (RowControllerChanged != null) {
				RowControllerChanged(this, e);
			}
		}

		private void SelectionHasChanged(object sender,
					TableSelectionChangedEventArgs e)
		{
			if (SelectionChanged != null) {
				SelectionChanged(this, e);
			}
		}

		// GanttModel

		private void GanttModelIsChanging(object sender, EventArgs e)
		{
		    // Model change notifications are relayed in both phases, before and after, with no
		    // initialization check.
		    if (GanttModelChanging != null) {
		        GanttModelChanging(this, e);
		    }
		}

		private void GanttModelHasChanged(object sender, EventArgs e)
		{
		    if (GanttModelChanged != null) {
		        GanttModelChanged(this, e);
		    }
		}

		/// <summary>
		/// Expand and collapse notifications are relayed in both phases; LoadDataRelatedViewState
		/// triggers them too when it expands and collapses rows.
		/// </summary>
		private void NodeStateIsChanging(object sender, NodeStateChangeEventArgs e)
		{
		    if (NodeStateChanging != null) {
		        NodeStateChanging(this, e);
		    }
		}

		private void NodeStateHasChanged(object sender, NodeStateChangeEventArgs e)
		{
		    if (NodeStateChanged != null) {
		        NodeStateChanged(this, e);
		    }
		}

        /// <summary>
        /// Returns a printing document.
        /// </summary>
        /// <returns>A printing document.</returns>
        public GanttPrintDocument GetPrintDocument()
        {
            // The print document is built over the inner chart, so it reflects the chart's current
            // model, columns, styles and time window.
            return new GanttPrintDocument(InnerControl);
        }

		/// <summary>
		/// Adds a subobject to the collection defined by a subobject.
		/// </summary>
		/// <param name="obj">The subobject to be added to
		///			the collection of subobjects.</param>
		protected override void AddParsedSubObject(object obj)
		{
			// Called once per child element parsed from the page markup; only time grids, date
			// indicators, bar styles, time scale rows and table columns are taken, and anything
			// else goes to the base control.
			if (obj is TimeGrid) {
				// by default the control creates a default
				// grid for the data.
				// if grids exist in the control, then these
				// grids should replace everything.
				if (!ShouldSerializeTimeGrids()) {
					// Clearing happens only while ShouldSerializeTimeGrids reports false, so grids
					// from markup replace the default grids instead of being added next to them.
					TimeGrids.Clear();
				}
			    TimeGrids.Add(obj as TimeGrid);
			} else if (obj is DateIndicator) {
				// Date indicators are always appended; no defaults are cleared first.
				DateIndicators.Add(obj as DateIndicator);
			} else if (obj is ActivityBarStyle) {
				// by default the control creates a default
				// styles for the data.
				// if styles exist in the control, then these
				// styles should replace everything.
				if (!ShouldSerializeActivityBarStyles()) {
					// Same rule as grids: while the style collection still reports nothing to
					// serialize, it is emptied before the first parsed style is added.
					ActivityBarStyles.Clear();
				}
			    ActivityBarStyles.Add(obj as ActivityBarStyle);
			} else if (obj is TimeScaleRow) {
				// Time scale rows from markup are appended to the existing collection without
				// clearing.
				TimeScaleRows.Add(obj as TimeScaleRow);
			} else if (obj is TableColumn) {
				// Columns follow the grid and style rule: while the inner chart reports no columns
				// to serialize, they are cleared before the parsed column is added.
				if (!ShouldSerializeTableColumns()) {
					TableColumns.Clear();
				}
			    TableColumns.Add(obj as TableColumn);
			} else {
				base.AddParsedSubObject (obj);
			}
		}

        /*
         * ***************************** Chart Properties
         */
		
		/// <summary>
		/// Whether the grids are automatically adjusted with the time scale.
		/// </summary>
		/// <remarks>
		/// By default the grids of the chart are updated
		/// as a function of the time scale.
		/// If false, then the grids are specified by the grids property.
		/// </remarks>
		[DefaultValue(true)]
		[ViewStateProperty]
		[Category("Appearance")]
		[Description("A Boolean value indicating whether the grid should be automatically adjusted with the time scale.")]
		public bool AutoGrid
		{
			get
			{
				// Stored only on the inner chart; the ViewStateProperty attribute makes the base
				// control carry it across postbacks.
				return InnerControl.AutoGrid;
			}
			set
			{
				InnerControl.AutoGrid = value;
			}
		}

		// Overrides the ToolTip implementation to generate tooltip
		// information for table rows and columns.
		override protected string RenderImageMap(HtmlTextWriter writer)
		{
			// No image map is written when tooltips are off or the table has no rows; returning
			// null then leaves the image without a map.
			if (ShowTooltips && RowCount != 0) {
				return base.RenderImageMap(writer);
			}
			return null;
		}

		/// <summary>
		/// Builds tooltip areas for table cells in the visible part of the table, then adds the
		/// base control's own areas last.
		/// </summary>
		override protected void RenderImageMapAreas(HtmlTextWriter writer)
		{
			// We identify the first column and the last column of interest
			Rectangle bounds = InnerControl.GanttTable.CellsRectangle;
			// The walk starts at the column under the left edge of the cells rectangle, so columns
			// scrolled out on the left are skipped; the upper bound is the full column count, but
			// the break below ends the loop once a column begins past the right edge.
			int startcol = InnerControl.GanttTable.ColumnFromPoint(bounds.Left);
			int endcol = InnerControl.GanttTable.Columns.Count;
			Rectangle control_bounds = InnerControl.GanttTable.Bounds;
			for(int col = startcol; col < endcol; col++) {
				TableColumn column = TableColumns[col];
				if (InnerControl.GanttTable.GetColumnBounds(col).Left > bounds.Right) {
					break;
				}

				if (column.ShowToolTip) {
					// Rows are walked from the first visible row and the loop stops at the first
					// row whose position lies below the bottom of the cells rectangle.
					for(int row = FirstVisibleRow; row < RowCount; row++) {
						if (InnerControl.GanttTable.GetRowPosition(row) > bounds.Bottom) {
							break;
						}
						Rectangle[] areas = column.GetToolTipAreas(row);
						Rectangle cell_bounds = InnerControl.GanttTable.GetCellBounds(row, col);
						foreach (Rectangle area in areas) {
							// The midpoint is taken from the area as the column returned it,
							// before any offset, and that midpoint is what ShouldShowToolTip and
							// GetToolTipValue receive.
							Point point = new Point(area.X + area.Width/2, area.Y + area.Height/2);
							area.Offset(cell_bounds.Location);
							area.Intersect(bounds);
							if (area.Width == 0 || area.Height == 0) continue;
							string value = column.ShouldShowToolTip(row, point) ? column.GetToolTipValue(row, point) : null;
							// An area gets an entry only when the column allows a tooltip at that
							// point and returns a non-empty string.
							if (value != null && value.Length != 0) {
								area.Offset(control_bounds.Location);
								AddToolTipMapArea(writer, area, value, (string)null);
							}
						}
					}
				}
			}
			// Areas from the base control come after all table areas in the map.
			base.RenderImageMapAreas (writer);
		}


		/// <summary>
		/// Controls whether the control automatically saves its columns in the control
		/// state for use in round-trips.
		/// </summary>
		bool _enableColumnViewState = true;
		/// <summary>
		/// Plain field, with no ViewStateProperty attribute, so it is not carried across postbacks;
		/// FilterViewStateProperties reads it when view state is saved and loaded.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(true)]
		[Description("Whether the control automatically saves its table columns for use in round-trips.")]
		public bool EnableTableColumnViewState
		{
			get { return _enableColumnViewState; }
			set { _enableColumnViewState = value; }
		}

		/// <summary>
		/// Controls whether the control automatically saves its time scale rows in the control
		/// state for use in round-trips.
		/// </summary>
		bool _enableTimeScaleRowViewState = true;
		/// <summary>
		/// Read by FilterViewStateProperties, which drops TimeScaleRows from view state when this
		/// is false.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(true)]
		[Description("Whether the control automatically saves its time scale rows for use in round-trips.")]
		public bool EnableTimeScaleRowViewState
		{
			get { return _enableTimeScaleRowViewState; }
			set { _enableTimeScaleRowViewState = value; }
		}

		/// <summary>
		/// Controls whether the control automatically saves its bar styles in the control
		/// state for use in round-trips.
		/// </summary>
		bool _enableBarStyleViewState = true;
		/// <summary>
		/// When false, FilterViewStateProperties removes ActivityBarStyles from the properties kept
		/// in view state.
		/// </summary>
		[DefaultValue(true)]
		[Category("Behavior")]
		[Description("Whether the control automatically saves its bar styles for use in round-trips.")]
		public bool EnableBarStyleViewState
		{
			get { return _enableBarStyleViewState; }
			set { _enableBarStyleViewState = value; }
		}

		/// <summary>
		/// Controls whether the control automatically saves its time grids in the control
		/// state for use in round-trips.
		/// </summary>
		bool _enableTimeGridViewState = true;
		/// <summary>
		/// When false, FilterViewStateProperties removes TimeGrids from the properties kept in view
		/// state.
		/// </summary>
		[DefaultValue(true)]
		[Category("Behavior")]
		[Description("Whether the control automatically saves its time grids for use in round-trips.")]
		public bool EnableTimeGridViewState
		{
			get { return _enableTimeGridViewState; }
			set { _enableTimeGridViewState = value; }
		}

		/// <summary>
		/// Controls whether the control automatically saves its date indicators in the control
		/// state for use in round-trips.
		/// </summary>
		bool _enableDateIndicatorViewState = true;
		/// <summary>
		/// When false, FilterViewStateProperties removes DateIndicators from the properties kept in
		/// view state.
		/// </summary>
		[DefaultValue(true)]
		[Category("Behavior")]
		[Description("Whether the control automatically saves its date indicators for use in round-trips.")]
		public bool EnableDateIndicatorsViewState
		{
			get { return _enableDateIndicatorViewState; }
			set { _enableDateIndicatorViewState = value; }
		}

		[Category("Colors")]
		public override Color BorderColor
		{
		        get { return base.BorderColor; }
		        set { base.BorderColor = value; }
		}

        [ViewStateProperty]
        public override Unit  Width
        {
            // The width always comes back in pixels, read from the inner chart, whatever unit was
            // set.
            get { return Unit.Pixel(InnerControl.Width); }
            set 
            { 
				// The unit type is not looked at: Value is cast to int and applied as pixels, so
				// 120.7 becomes 120; base.Width then takes the width the inner chart actually
				// ended up with.
				InnerControl.Width = (int)value.Value; 
                base.Width = InnerControl.Width;
            }
        }

        [ViewStateProperty]
        public override Unit  Height
        {
            get { return Unit.Pixel(InnerControl.Height); }
            // Same as Width: the numeric value is truncated to pixels on the inner chart, and the
            // base height copies the resulting inner height.
            set { InnerControl.Height = (int)value.Value; 
                  base.Height = InnerControl.Height;
                  }
        }

		/// <summary>
		/// The default font for the control.
		/// </summary>
		/// <remarks>
		/// This font is used to render the text of activities.
		/// Caution : in the base WebControl class, Font is defined, but is not
		/// defined as virtual. This mean that you cannot override it here
		/// Instead, define TextFont to override the setting and
		/// set the base WebControl's Font to get the correct serialization
		/// handling by VisualStudion .NET.
		/// </remarks>
		[ViewStateProperty]
		[Description("The font used to draw text.")]
		[AmbientValueAttribute(null)]
		[Category("Appearance")]
		public Font TextFont
		{
			get
			{
				// Reads and writes the inner chart's Font, which is where activity text gets its
				// font; the base Font below is not used for drawing.
				return InnerControl.Font;
			}
			set
			{
				InnerControl.Font = value;
			}
		}

		private bool ShouldSerializeTextFont()
		{
			// Lets the designer defer to the inner chart: the font is persisted only when the
			// inner chart's own Font descriptor says it differs from its default. The other
			// ShouldSerialize and Reset helpers below use the same descriptor pattern for their
			// own property names.
			PropertyDescriptor pd = TypeDescriptor.GetProperties(InnerControl)["Font"];
			return pd.ShouldSerializeValue(InnerControl);
		}

		/// <summary>
		/// The default font for the control.
		/// </summary>
		/// <remarks>
		/// This font is not used by the control.
		/// Instead use TextFont to modify the font of the control.
		/// </remarks>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
        public override FontInfo Font 
        { get { return base.Font; } }

        /*
         * background color.
         */
		[ViewStateProperty]
        [DefaultValue(typeof(Color), "Window")]
        [Category("Colors")]
        [Description("The background color.")]
		[RefreshProperties(RefreshProperties.All)]
        public override Color BackColor
        { 
            // BackColor is not stored on the base web control; it lives on the inner chart and is
            // saved through the ViewStateProperty attribute.
            get { return InnerControl.BackColor; }
            set { InnerControl.BackColor = value; 
                }
        }
        /*
         * alternating background color.
         */
		[ViewStateProperty]
		[AmbientValue(typeof(Color), "")]
        [Category("Colors")]
        [Description("The alternating background color.")]
        public Color AlternatingBackColor
        { 
            get { return InnerControl.AlternatingBackColor; }
            set { InnerControl.AlternatingBackColor = value; 
                }
        }

		private bool ShouldSerializeAlternatingBackColor()
		{
			// The name looked up must match the inner chart's property name; an unknown name would
			// give a null descriptor.
			PropertyDescriptor pd = TypeDescriptor.GetProperties(InnerControl)["AlternatingBackColor"];
			return pd.ShouldSerializeValue(InnerControl);
		}
        /*
         * group background color.
         */
		[ViewStateProperty]
		[AmbientValue(typeof(Color), "")]
		[Description("The background color for rows groups.")]
		[Category("Colors")]
        public Color GroupBackColor
        { 
            get { return InnerControl.GroupBackColor; }
            set { InnerControl.GroupBackColor = value; 
                }
        }

		private bool ShouldSerializeGroupBackColor()
		{
			PropertyDescriptor pd = TypeDescriptor.GetProperties(InnerControl)["GroupBackColor"];
			return pd.ShouldSerializeValue(InnerControl);
		}
        
        /*
         * Text color.
         */
		[ViewStateProperty]
        [DefaultValue(typeof(Color), "WindowText")]
        [Category("Colors")]
        [Description("The foreground color.")]
        public override Color ForeColor
        { 
            get { return InnerControl.ForeColor; }
            set { InnerControl.ForeColor = value; 
                }
        }

        /*
         * The background color of cells where no activity appears.
         */
		[ViewStateProperty]
        [Category("Colors")]
        [Description("The color of the nonrow area of the chart.")]
        [DefaultValue(typeof(Color), "AppWorkspace")]
        public Color BackgroundColor
        { 
			get
			{
				// Paints the area of the chart that holds no rows.
				return InnerControl.BackgroundColor; 
			}
			set
			{
				InnerControl.BackgroundColor = value; 
			}
		}

		/*
		 * Properties to draw the grid.
		 *
		 */

		[Category("Colors")]
		[ViewStateProperty]
		[Description("The color of grid lines.")]
		[DefaultValue(typeof(Color), "Control")]
		public Color GridLineColor
		{ 
			// Every color and style property in this group is stored only on the inner chart.
			get { return InnerControl.GridLineColor; }
            set { InnerControl.GridLineColor = value; 
                }
        }

		[Category("Colors")]
		[ViewStateProperty]
		[DefaultValue(typeof(Color), "Control")]
		[Description("The background color of row header, column headers and time scale.")]
		public Color HeaderBackColor
		{ 
			get { return InnerControl.HeaderBackColor; }
			set { InnerControl.HeaderBackColor = value; 
			}
		}

		[ViewStateProperty]
        [Category("Colors")]
        [Description("The foreground color of row headers, column headers and time scale.")]
        [DefaultValue(typeof(Color), "ControlText")]
		public Color HeaderForeColor
        { 
            get { return InnerControl.HeaderForeColor; }
            set { InnerControl.HeaderForeColor = value; 
                }
        }

		[Category("Colors")]
		[ViewStateProperty]
		[DefaultValue(typeof(Color), "Highlight")]
		[Description("The background color of selected rows.")]
		public Color SelectionBackColor
		{
			get { return InnerControl.SelectionBackColor; }
			set { InnerControl.SelectionBackColor = value; }
		}

		[Category("Colors")]
		[ViewStateProperty]
		[DefaultValue(typeof(Color), "HighlightText")]
		[Description("The foreground color of selected rows.")]
		public Color SelectionForeColor
		{
			get { return InnerControl.SelectionForeColor; }
			set { InnerControl.SelectionForeColor = value; }
		}

		/*
		 * Uses a dotted or solid line to paint the grid of the control.
		 */
		[ViewStateProperty]
		[Category("Appearance")]
		[DefaultValue(GridLineStyle.Dot)]
		[Description("The style of horizontal grid lines.")]
		public GridLineStyle GridLineStyle
		{
			get
			{
				return InnerControl.GridLineStyle;
			}
			set
			{
				InnerControl.GridLineStyle = value;
			}
		}

		/*
         * The font used for text when drawing headers.
         */
		[ViewStateProperty]
		[Description("The font used for headers.")]
		[AmbientValueAttribute(null)]
		[Category("Appearance")]
		public Font HeaderFont
        { 
            get { return InnerControl.HeaderFont; }
            set { InnerControl.HeaderFont = value; 
                }
        }

		private bool ShouldSerializeHeaderFont()
		{
			PropertyDescriptor pd = TypeDescriptor.GetProperties(InnerControl)["HeaderFont"];
			return pd.ShouldSerializeValue(InnerControl);
		}

        /*
         * Flat style for text drawing.
         */
		[ViewStateProperty]
        [DefaultValue(FlatStyle.Flat)]
        [Category("Appearance")]
        [Description("The drawing mode for headers.")]
        public FlatStyle FlatStyle
        { 
            // The web-side FlatStyle and the Windows Forms FlatStyle are converted by numeric
            // value in both directions, so their members must keep matching values.
            get { return (FlatStyle)InnerControl.FlatStyle; }
            set { InnerControl.FlatStyle = (System.Windows.Forms.FlatStyle)value; 
                }
        }

        /*
         * The position of the splitter between the table
		 * and the gantt sheet.
         */
		[ViewStateProperty]
		[Category("Layout")]
		[Description("The position of the splitter.")]
        public int SplitterPosition
        { 
            get { return InnerControl.SplitterPosition; }

            set { 
                // Has no DefaultValue attribute, so the designer cannot mark any position as the
                // default and always persists it.
                InnerControl.SplitterPosition = value;
            }
        }

        /*
         * The width of the splitter between the table
		 * and the gantt sheet.
         */
		[DefaultValue(3)]
		[ViewStateProperty]
        [Category("Layout")]
        [Description("The width of the splitter.")]
        public int SplitterWidth
        { 
            // Default width is 3 pixels, as the attribute states.
            get { return InnerControl.SplitterWidth; }
            set { InnerControl.SplitterWidth = value; 
                }
        }

        /*
         * Update events.
		 * They are forwarded to the client application.
         */
		[Description("Occurs when a node is being expanded or collapsed.")]
		[Category("Behavior")]
        public event NodeStateChangeEventHandler NodeStateChanging;

		[Description("Event fired after a node has been expanded or collapsed.")]
		[Category("Behavior")]
		public event NodeStateChangeEventHandler NodeStateChanged;

		/*
		 * Indicates if the table cells are painted by the user.
		 */
		[ViewStateProperty]
		[Description("Indicates if the user will handle the painting of table cells.")]
		[Category("Behavior")]
		[DefaultValue(false)]
		public bool GanttTableOwnerDraw
		{
			get
			{
				// When true, table cells are expected to be drawn by handlers of
				// DrawGanttTableCell.
				return InnerControl.GanttTableOwnerDraw;
			}
			set
			{
				InnerControl.GanttTableOwnerDraw = value;
			}
		}

		/*
		 * Overrides GanttTable properties to make them available from
		 * the web hierarchy chart
		 */
		[Category("Behavior")]
		[Description("Occurs when the table draw cells in owner draw mode.")]
		public event DrawTableCellEventHandler DrawGanttTableCell
		{
			add
			{
				// The event has no field here; subscriptions go directly onto the inner chart, so
				// handlers receive the inner chart's arguments and sender.
				InnerControl.DrawGanttTableCell += value;
			}
			remove
			{
				InnerControl.DrawGanttTableCell -= value;
			}
		}

		/*
		 * Horizontal offset in pixels of the columns in the table.
		 */
		[Browsable(false)]
		[DefaultValue(0)]
		[ViewStateProperty]
		public int TableHorizontalOffset
		{
			get
			{
				// Horizontal scroll offset of the table in pixels, kept in view state so the
				// horizontal scroll survives postbacks.
				return InnerControl.GanttTable.HorizontalOffset;
			}
			set
			{
				InnerControl.GanttTable.HorizontalOffset = value;
			}
		}

		/*
		 * Collection of columns of the table.
		 */
		[Editor(
			"ILOG.Views.Windows.Forms.Design.TableColumnCollectionEditor",
			typeof(System.Drawing.Design.UITypeEditor)
		)]
		// The following attribute is used by RenderViewStateProperty to choose a
		// proper converter to serialize this property in ViewState
		[ViewStateProperty(typeof(HtmlTextCollectionConverter), typeof(string))]
		[Category("Appearance")]
		[Description("The collection of columns of the table.")]
		[MergableProperty(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceModeAttribute(PersistenceMode.InnerProperty)]
		public TableColumnCollection TableColumns
		{
			// Returns the inner chart's live collection; changes made through it act on the inner
			// chart at once and fire Columns_CollectionChanged.
			get { return InnerControl.TableColumns; }
		}

		internal bool ShouldSerializeTableColumns()
		{
			// Also used by AddParsedSubObject to decide whether parsed columns replace the
			// existing ones.
			return InnerControl.ShouldSerializeTableColumns();
		}

		internal void ResetTableColumns()
		{
			InnerControl.ResetTableColumns();
		}

		[Category("Layout")]
        [Browsable(true)]
		[ViewStateProperty]
		[AmbientValue(-1)]
		[Description("The preferred height of rows.")]
        public int PreferredRowHeight
        { 
            get { return InnerControl.PreferredRowHeight; }
            set 
			{ 
				// Stored on the inner chart first; in design mode the new height is then pushed
				// onto every row so the designer image shows it at once.
				InnerControl.PreferredRowHeight = value;
				if (Site != null && Site.DesignMode) {
					SetRowHeights (PreferredRowHeight);
				}
			}
        }

		private bool ShouldSerializePreferredRowHeight()
		{
			// Same descriptor lookup as the other helpers, split into two steps.
			PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(InnerControl);
			return pdc["PreferredRowHeight"].ShouldSerializeValue(InnerControl);
		}

        /*
         * width of row headers.
         */
		[ViewStateProperty]
        [Category("Layout")]
        [Description("The width of the row headers of the table.")]
        [DefaultValue(35)]
        public int RowHeaderWidth
        { 
            get { return InnerControl.RowHeaderWidth; }
            set { InnerControl.RowHeaderWidth = value; 
                }
        }

        /*
         * visibility of row headers.
         */
		[ViewStateProperty]
        [Category("Layout")]
        [Description("The visibility of row headers.")]
        [DefaultValue(true)]
        public bool RowHeadersVisible
        { 
            get { return InnerControl.RowHeadersVisible; }
            set { InnerControl.RowHeadersVisible = value; 
                }
        }



        /*
         * gather IRowFilter extra info : filter string expression.
         */
		[ViewStateProperty]
        [Category("Data")]
        [Description("A filter expression to show subsets of rows depending on their column values.")]
        [DefaultValue("")]
        public string RowFilter
        {
            // The filter text is applied by the inner chart; an empty string is the declared
            // default.
            get { return InnerControl.RowFilter; }
            set { InnerControl.RowFilter = value; }
        }        

        /*
         * expose the SetRowFilter method.
         */
        public void SetRowFilter(IRowFilter filter)
        {
            // Not kept in view state: a filter object set this way has to be set again on each
            // request.
            InnerControl.SetRowFilter(filter);
        }

		[Browsable(false)]
		public bool GanttTableNeedsMapping
		{
			get
			{
				// Read-only view of the inner chart's state; this control keeps no copy.
				return InnerControl.GanttTableNeedsMapping;
			}
		}

		public void ResetGanttTableView()
		{
			InnerControl.ResetGanttTableView();
		}

		public void SortRows(object node, string mappingName, bool ascending, int depth)
		{
			InnerControl.SortRows(node, mappingName, ascending, depth);
		}

		public void SortRows(string mappingName, bool ascending)
		{
			// The two short overloads call the inner sort with a null node and a depth of -1.
			InnerControl.SortRows(null, mappingName, ascending, -1);
		}

		public void SortRows(object node, IComparer comparer, int depth)
		{
			InnerControl.SortRows(node, comparer, depth);
		}

		public void SortRows(IComparer comparer)
		{
			InnerControl.SortRows(null, comparer, -1);
		}

		/*
         * expose the SetRowGroup method.
         */
        public void SetRowGroup(IRowGroup group)
        {
            // Like SetRowFilter, a group object set here is not kept in view state.
            InnerControl.SetRowGroup(group);
        }

		/*
		 * Indicates if the gantt sheet rows are painted by the user.
		 */
		[DefaultValue(false)]
		[ViewStateProperty]
		[Category("Behavior")]
		[Description("Indicates if the user will handle the painting of Gantt sheet rows.")]
		public bool GanttSheetOwnerDraw
		{
			get
			{
				return InnerControl.GanttSheetOwnerDraw;
			}
			set
			{
				InnerControl.GanttSheetOwnerDraw = value;
			}
		}

		[Category("Behavior")]
		[Description("Occurs when the Gantt sheet draws rows in owner draw mode.")]
		public event DrawGanttSheetRowEventHandler DrawGanttSheetRow
		{
			add
			{
				// Handlers attach directly to the inner chart, as with DrawGanttTableCell.
				InnerControl.DrawGanttSheetRow += value;
			}

			remove
			{
				InnerControl.DrawGanttSheetRow -= value;
			}
		}

		//
		// ActivityBarStyles
		//
		[Editor("ILOG.Views.Gantt.Windows.Forms.Design.ActivityBarStyleCollectionEditor", typeof(System.Drawing.Design.UITypeEditor))]        
		[Category("Appearance")]
		[ViewStateProperty(typeof(HtmlTextCollectionConverter), typeof(string))]
		[PersistenceModeAttribute(PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("The collection of styles for activities.")]
		[MergableProperty(false)]
		public ActivityBarStyleCollection ActivityBarStyles
		{
			// Live collection of the inner chart; AddParsedSubObject and the designer both work on
			// it.
			get { return InnerControl.ActivityBarStyles; }
		}

		internal bool ShouldSerializeActivityBarStyles()
		{
			// Also used by AddParsedSubObject to decide whether parsed styles replace the
			// defaults.
			PropertyDescriptor pd = TypeDescriptor.GetProperties(InnerControl)["ActivityBarStyles"];
			return pd.ShouldSerializeValue(InnerControl);
		}

		public void ResetActivityBarStyles()
		{
			// The reset is done by the Gantt sheet, which is told whether the control is sited in
			// a designer.
			InnerControl.GanttSheet.ResetActivityBarStyles(Site != null && Site.DesignMode);
		}

		[Category("Appearance")]
		[ViewStateProperty]
		[Description("Indicates whether the vertical grid should be painted on nonrow area of the Gantt sheet.")]
		[Browsable(true)]
		[DefaultValue(false)]
		public bool VerticalGridToBottom
		{
			get
			{
				// Controls whether vertical grid lines continue below the last row.
				return InnerControl.VerticalGridToBottom;
			}
			set
			{
				InnerControl.VerticalGridToBottom = value;
			}
		}

		/*
		 * height of activity symbols
		 */
		[Category("Layout")]        
		[ViewStateProperty]
		[AmbientValue(-1)]
		[Description("The height of activity bars.")]
		public int ActivityBarHeight
		{ 
			// Has no DefaultValue; ShouldSerializeActivityBarHeight below asks the inner chart
			// instead, and the AmbientValue of -1 goes with that.
			get { return InnerControl.ActivityBarHeight; }
			set { InnerControl.ActivityBarHeight = value; }
		}
		
		private bool ShouldSerializeActivityBarHeight()
		{
			PropertyDescriptor pd = TypeDescriptor.GetProperties(InnerControl)["ActivityBarHeight"];
			return pd.ShouldSerializeValue(InnerControl);
		}
		/* 
		 * The collection of vertical grids 
		 */
		[Description("The collection of vertical grids of the Gantt sheet.")]
		[Editor(typeof(ILOG.Views.Gantt.Windows.Forms.Design.TimeGridCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]		        
		[Category("Appearance")]
		[ViewStateProperty(typeof(HtmlTextCollectionConverter), typeof(string))]
		[PersistenceModeAttribute(PersistenceMode.InnerProperty)]
		[MergableProperty(false)]		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public TimeGridCollection TimeGrids
		{
			// Live grid collection of the inner chart; changes raise GridsChanged on the sheet,
			// which triggers GridsHasChanged.
			get { return InnerControl.TimeGrids; }
		}

		internal bool ShouldSerializeTimeGrids()
		{
			// Also used by AddParsedSubObject to decide whether parsed grids replace the default
			// ones.
			PropertyDescriptor pd = TypeDescriptor.GetProperties(InnerControl)["TimeGrids"];
			return pd.ShouldSerializeValue(InnerControl);
		}

		internal void ResetTimeGrids()
		{
			// Resetting goes through the descriptor, so the inner chart's own reset rules apply.
			PropertyDescriptor pd = TypeDescriptor.GetProperties(InnerControl)["TimeGrids"];
			pd.ResetValue(InnerControl);
		}

		/*
		 * TRUE if the selected rows should be highlighted on the Gantt sheet.
		 */
		[ViewStateProperty]
		[Category("Appearance")]
		[DefaultValue(true)]
		[Description("Indicates whether selected rows should be painted on the Gantt sheet.")]
		public bool ShowSelectedRowsOnGanttSheet
		{
			get
			{
				// Governs only the Gantt sheet side; row selection itself is held by the inner
				// chart.
				return InnerControl.ShowSelectedRowsOnGanttSheet;
			}
			set
			{
				InnerControl.ShowSelectedRowsOnGanttSheet = value;
			}
		}

		[ViewStateProperty(typeof(HtmlTextCollectionConverter), typeof(string))]
		[Editor(typeof(ILOG.Views.Gantt.Windows.Forms.Design.DateIndicatorCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]		        
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceModeAttribute(PersistenceMode.InnerProperty)]
		[Category("Appearance")]
		[Description("The collection of date indicators.")]
		[MergableProperty(false)]
		public DateIndicatorCollection DateIndicators
		{
			// Unlike grids, styles and columns, parsed date indicators never clear this collection
			// first.
			get { return InnerControl.DateIndicators; }
		}

		internal bool ShouldSerializeDateIndicators()
		{
			// Descriptor-based check, the same as for the other collections.
			PropertyDescriptor pd = TypeDescriptor.GetProperties(InnerControl)["DateIndicators"];
			return pd.ShouldSerializeValue(InnerControl);
		}

		internal void ResetDateIndicators()
		{
			PropertyDescriptor pd = TypeDescriptor.GetProperties(InnerControl)["DateIndicators"];
			pd.ResetValue(InnerControl);
		}

        /*
         * visibility of scrollbar
         */
		[ViewStateProperty]
        [Category("Layout")]
        [Description("The visibility of the vertical scrollbar.")]
        [DefaultValue(ScrollBarVisibility.Vertical)]
        [Browsable(true)]
        public ScrollBarVisibility VScrollBar
        { 
            // Only vertical scrollbar visibility is exposed here.
            get { return InnerControl.VScrollBar; }
            set { InnerControl.VScrollBar = value; 
                }
        }

		/*
		 * Indicates if the time scale rows are painted by the user.
		 */
		[DefaultValue(false)]
		[ViewStateProperty]
		[Category("Behavior")]
		[Description("Indicates if the user will handle the painting of time scale rows.")]
		public bool TimeScaleOwnerDraw
		{
			get
			{
				// When true, time scale rows are expected to be drawn by handlers of
				// DrawTimeScaleRow.
				return InnerControl.TimeScaleOwnerDraw;
			}
			set
			{
				InnerControl.TimeScaleOwnerDraw = value;
			}
		}

		[Category("Behavior")]
		[Description("Occurs when the time scale draws rows in owner draw mode.")]
		public event DrawTimeScaleRowEventHandler DrawTimeScaleRow
		{
			add
			{
				// Handlers attach directly to the inner chart.
				InnerControl.DrawTimeScaleRow += value;
			}

			remove
			{
				InnerControl.DrawTimeScaleRow -= value;
			}
		}

        /*
         * update events
         */
		[Category("TimeScale")]
		[Description("Occurs when the rows of the time scale have changed.")]
        public event EventHandler TimeScaleRowsChanged;

		/// <summary>
		/// Raised by TimeScaleRowsAdjusted whenever the inner chart asks for its rows to be
		/// recomputed.
		/// </summary>
		[Category("TimeScale")]
		[Description("Occurs when the rows of the time scale must be recomputed.")]
        public event EventHandler AdjustTimeScaleRows;

        /*
         * Collection of Time Scale Rows
         */
        [Editor(typeof(ILOG.Views.Gantt.Windows.Forms.TimeScaleRowCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Category("Appearance")]
        [Description("The collection of rows of the time scale.")]
        [MergableProperty(false)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceModeAttribute(PersistenceMode.InnerProperty)]
		public TimeScaleRowCollection TimeScaleRows
        {
            // Marked read-only for the property grid, but the collection is live and can still be
            // edited through its editor or through code.
            get { return InnerControl.TimeScaleRows; }
        }

		internal bool ShouldSerializeTimeScaleRows()
		{
			// Unlike the other collections, this check is not used by AddParsedSubObject: parsed
			// time scale rows are always appended.
			PropertyDescriptor pd = TypeDescriptor.GetProperties(InnerControl)["TimeScaleRows"];
			return pd.ShouldSerializeValue(InnerControl);
		}
        
        /*
         * policy for handling time scale rows.
         */
		[ViewStateProperty]
        [DefaultValue(TimeScaleRowPolicy.TwoRows)]
        [Category("Appearance")]
        [Description("The policy used to handle the time scale rows.")]
		[RefreshProperties(RefreshProperties.All)]
        public TimeScaleRowPolicy TimeScaleRowPolicy
        { 
            // RefreshProperties makes the property grid reread the other properties, since the
            // policy can change the time scale rows.
            get { return InnerControl.TimeScaleRowPolicy; }
            set { InnerControl.TimeScaleRowPolicy = value; }
        }

		/* 
		 * is time scale drawn ?
		 */
		[ViewStateProperty]
        [Category("Appearance")]
        [DefaultValue(true)]
        [Description("Indicates whether or not the separators of the time scale should be drawn.")]
        public bool PaintTimeScaleTicks
        { 
            // Controls whether separators are painted between time scale cells.
            get { return InnerControl.PaintTimeScaleTicks; }
            set
            {
				InnerControl.PaintTimeScaleTicks = value;
            }
        }

        /*
         * expand and collapse methods.
         */
        public bool IsRowExpanded(int row)
		{
			// Row indexes refer to rows as currently shown, so they shift when rows above are
			// expanded or collapsed.
			return InnerControl.IsRowExpanded (row);
		}
		
		public void ExpandRow(int row)
		{
			InnerControl.ExpandRow (row);
		}

		public void CollapseRow(int row)
		{
			InnerControl.CollapseRow (row);
		}

		public void ExpandAll(int row)	
		{
			// The overloads taking a row act on that row's subtree; the ones without arguments act
			// on the whole tree.
			InnerControl.ExpandAll (row);
		}
	
		public void CollapseAll(int row)
		{
			InnerControl.CollapseAll (row);
		}

		public void ExpandAll()	
		{
			InnerControl.ExpandAll ();
		}
	
		public void CollapseAll()
		{
			InnerControl.CollapseAll ();
		}

		public void ShowOutlineLevel(int level)
		{
			// Forwarded as is; the level number is interpreted by the inner chart.
			InnerControl.ShowOutlineLevel (level);
		}

        /********************************************
         *  TimeLine
         */

        /*
         * TimeLine property
         */

		/// <summary>
		/// The time controller for the chart.
		/// </summary>
		[Description("The time controller for the chart.")]
		[Category("Data")]
		[Bindable(true)]
		[AmbientValueAttribute(null)]
		[RefreshProperties(RefreshProperties.All)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ITimeLine TimeLine
        { 
            // Returns whatever time controller the inner chart holds; it is hidden from designer
            // serialization, so it must be set again in code or by binding.
            get { return InnerControl.TimeLine; }
            set 
            {
				// The cycle check between this control and the new time line runs only in the
				// designer; at run time the value is passed on unchecked.
				if (Site != null && Site.DesignMode) {
					ILOG.Views.Gantt.Windows.Forms.TimeControl.CheckForTimeLineCycles(
						this,
						value);
				}
				// The inner chart raises TimeLineChanging and TimeLineChanged when this is set,
				// and those reach page handlers only after initialization.
				InnerControl.TimeLine = value; 
			}
		}

		/*
		 * events.
		 */
		[Category("Property Changed")]
		[Description("Occurs when the GanttModel property is changing on the control.")]
		public event EventHandler GanttModelChanging;

		/// <summary>
		/// Raised from GanttModelHasChanged after the inner chart has swapped models.
		/// </summary>
		[Category("Property Changed")]
		[Description("Occurs when the GanttModel property has changed on the control.")]
		public event EventHandler GanttModelChanged;

		[Bindable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[AmbientValueAttribute(null)]
		[Browsable(false)]
		[Category("Data")]
		[Description("The Gantt data model for the chart.")]
        public IGanttModel GanttModel
		{
			// The model is not kept in view state; it must be assigned on every request before
			// view state is loaded and OnLoad restores node states by ID.
			get { return InnerControl.GanttModel; }
			set { InnerControl.GanttModel = value; }

		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public ILOG.Views.Gantt.ITimeRange TimeBounds
		{
			get
			{
				// Time span of the model data as reported by the inner chart; TimeMargin widens
				// the scrollable range beyond it.
				return InnerControl.TimeBounds;
			}
			set
			{
				InnerControl.TimeBounds = value;
			}
		}

		/*
		 * RowController
		 */

        /*
         * events
         */
		[Category("Property Changed")]
		[Description("Occurs when the row controller changes.")]
        public event RowControllerChangeEventHandler RowControllerChanged;

        /*
         * implement all RowController methods and properties
         * by simple delegation to internal chart.
         */
        bool IRowController.FirstVisibleRowAdjusting
        { get { return false; } set {} }

        /*
         * FirstVisibleRow
         */
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
        public int FirstVisibleRow
        { 
            // Row index, not a node; SaveDataRelatedViewState stores the node's ID instead, so the
            // position survives changes in row order.
            get { return InnerControl.FirstVisibleRow; }
            set { InnerControl.FirstVisibleRow = value; 
                }
        }

        /*
         * CurrentRow
         */
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public int CurrentRow
        { 
            // Same as FirstVisibleRow: persisted by node ID, not by index.
            get { return InnerControl.CurrentRow; }
            set { InnerControl.CurrentRow = value; 
                }
        }
        
        /*
         * SelectionAdjusting
         */
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		bool IRowController.SelectionAdjusting
        { get { return false; } set {} }

        /*
         * SelectionChanged event
         */
		[Category("Behavior")]
		[Description("Occurs when the selection has changed on the control.")]
        public event TableSelectionChangedEventHandler SelectionChanged;

        /*
         * select a list of nodes in table
         */
        public int[] GetSelection() 
        { 
            // Returns the inner chart's selected row indexes.
            return InnerControl.GetSelection(); 
        }

        /*
         *  sets the selection to the interval set between the two indexes excluded
         */
        public void SetSelectionInterval(int index0, int index1) 
        { 
            InnerControl.SetSelectionInterval(index0, index1); 
        }

        /*
         * adds the interval between indexes to the selection
         */
        public void AddSelectionInterval(int index0, int index1) 
        { 
            InnerControl.AddSelectionInterval(index0, index1); 
        }

        /*
         * removes the interval between indexes from the selection
         */
        public void RemoveSelectionInterval(int index0, int index1) 
        { 
            InnerControl.RemoveSelectionInterval(index0, index1); 
        }

        /*
         * changes the selection at the row for the value
         */
        public void SetSelected(int row, bool value) 
        { 
            // Single-row form used by LoadDataRelatedViewState to rebuild the saved selection.
            InnerControl.SetSelected(row, value); 
        }

        /*
         * Indicates wether the row is selected or not
         */
        public bool IsSelected(int row) 
        { 
            // Used by ComputeNodeInfos to record selected nodes.
            return InnerControl.IsSelected(row); 
        }

        /*
         * clears the selection of rows.
         */
        public void ClearSelection()
        {
            // Clears only the selection; current row and expansion state are left as they are.
            InnerControl.ClearSelection();
        }

        /*
         * Indicates the row position.
         */
        public int GetRowPosition(int row)
        {
            // Position of the row in pixels, as computed by the inner chart.
            return InnerControl.GetRowPosition(row);
        }

        /*
         * Indicates the row height.
         */
        public int GetRowHeight(int row)
        {
            // ComputeNodeInfos asks the table for row heights by node and persists those that
            // differ from PreferredRowHeight.
            return InnerControl.GetRowHeight(row);
        }

        /*
         * Set the row height.
         */
        public void SetRowHeight(int row, int height)
        {
            // Row heights set here survive postbacks through the RowHeights entry that
            // SaveDataRelatedViewState writes.
            InnerControl.SetRowHeight(row, height);
        }

        /*
         * Set the height of all rows.
         */
        public void SetRowHeights(int height)
        {
            // Applies one height to every row; the PreferredRowHeight setter calls this in design
            // mode.
            InnerControl.SetRowHeights(height);
        }

        /*
         * The number of visible rows.
         */
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
        public int RowCount
        {
            // Counts rows as currently shown, so collapsed children are not included.
            get { return InnerControl.RowCount; }
        }

        /*
         * The values of rows.
         */
        public object GetValueAt(int index)
        {
            // Maps a row index to its data node; SaveDataRelatedViewState passes the result to
            // GetIDFromValue.
            return InnerControl.GetValueAt(index); 
        }

        /*
         * Index of row for value.
         */
        public int IndexOfRow(object row)
        {
            // Returns -1 when the node is not among the shown rows; every caller in this class
            // checks for that.
            return InnerControl.IndexOfRow(row); 
        }

        /********************************************
         *  TimeLine
         */

        /*
         * events
         */
        /// <summary>
        /// Fired when the timeline is changed.
        /// This event is fired when according changing events have been fired
        /// and time line is no longer adjusting.
        /// </summary>
		[Category("Time")]
		[Description("Occurs when the time line has changed, for example when the first visible time has changed or the sheet has zoomed.")]
        public event TimeLineChangeEventHandler TimeLineChanged;
        /// <summary>
        /// Fired when the timeline is changing
        /// </summary>
		[Category("Time")]
		[Description("Occurs when the time line is changing, for example when the first visible time is changing or the sheet is zooming.")]
		public event TimeLineChangeEventHandler TimeLineChanging;

		/// <summary>
		/// Raised by VisibleDurationHasChanged, but only after the inner chart has ended
		/// initialization.
		/// </summary>
		[Category("Time")]
		[Description("Occurs when the visible time duration has changed.")]
		public event EventHandler VisibleDurationChanged;
		/// <summary>
		/// Raised by VisibleWidthHasChanged, under the same initialization rule.
		/// </summary>
		[Category("Time")]
		[Description("Occurs when the visible width has changed.")]
		public event EventHandler VisibleWidthChanged;

        /*
         * implement all TimeLine methods and properties
         * by simple delegation to internal chart.
         */
        double ITimeLine.GetUnits(DateTime reference, DateTime time)
            { return ((ITimeLine)InnerControl).GetUnits(reference, time); }
        /// <summary>
        /// These ITimeLine members go through the inner chart's own ITimeLine members, not
        /// through TimeLine, the external time controller.
        /// </summary>
        DateTime ITimeLine.GetTime(DateTime reference, double units)
            { return ((ITimeLine)InnerControl).GetTime(reference, units); }
        /// <summary>
        /// Each of these explicit members casts the inner chart to ITimeLine and calls it, so the
        /// results match the inner chart's own scale.
        /// </summary>
        DateTime ITimeLine.GetNextTime(DateTime time)
            { return ((ITimeLine)InnerControl).GetNextTime(time); }
        DateTime ITimeLine.GetPreviousTime(DateTime time)
            { return ((ITimeLine)InnerControl).GetPreviousTime(time); }
        bool ITimeLine.IsLinear
            { get { return ((ITimeLine)InnerControl).IsLinear; } }
        double ITimeLine.GetSizeOf(TimeSpan duration)
            { return ((ITimeLine)InnerControl).GetSizeOf(duration); }
        void ITimeLine.SetTimeInterval(DateTime startTime, DateTime endTime, float width)
            { ((ITimeLine)InnerControl).SetTimeInterval (startTime, endTime, width); }
        /// <summary>
        /// Adjusting is read from and written to the inner chart, not stored here.
        /// </summary>
        bool ITimeLine.Adjusting
        {
            get { return ((ITimeLine)InnerControl).Adjusting; }
            set { ((ITimeLine)InnerControl).Adjusting = value; }
        }

        /********************************************
         *  ITimeScrollable
         */

		[Category("Time")]
		[Description("The first visible time for the chart.")]
		[ViewStateProperty]
		[RefreshProperties(RefreshProperties.All)]	// because of LastVisibleTime
        public DateTime FirstVisibleTime
        { 
            // RefreshProperties is set because changing the first visible time shifts
            // LastVisibleTime.
            get { return InnerControl.FirstVisibleTime; }
            set 
			{ 
                InnerControl.FirstVisibleTime = value;
			}
		}

		internal bool ShouldSerializeFirstVisibleTime()
		{
			// Descriptor lookup on the inner chart, as in the other ShouldSerialize helpers.
			PropertyDescriptor pd =
				TypeDescriptor.GetProperties(InnerControl)["FirstVisibleTime"];
			return pd.ShouldSerializeValue(InnerControl);
		}

		[Category("Time")]
		[ViewStateProperty]
		[RefreshProperties(RefreshProperties.All)]	// because of LastVisibleTime
		[Description("The visible duration of the chart.")]
        public TimeSpan VisibleDuration
        { 
            // Kept in view state; OnLoad applies the saved value again after restoring node state,
            // as its own comment explains.
            get { return InnerControl.VisibleDuration; }
            set 
			{ 
                InnerControl.VisibleDuration = value; 
			}
		}

		private bool ShouldSerializeVisibleDuration()
		{
			PropertyDescriptor pd =
				TypeDescriptor.GetProperties(InnerControl)["VisibleDuration"];
			return pd.ShouldSerializeValue(InnerControl);
		}

		[Category("Time")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("The last visible time of the chart.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DateTime LastVisibleTime
        { 
            // Has no ViewStateProperty attribute, so only FirstVisibleTime and VisibleDuration are
            // saved across postbacks.
            get { return InnerControl.LastVisibleTime; }
            set
            { 
                // LastVisibleTime is not serialized.
                // This is for use of it from scripts.
                InnerControl.LastVisibleTime = value;
            }
		}
        /*
         * The visible time interval of the chart.
         */
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public DateTimeInterval VisibleTimeInterval
        {
            get
            {
                // Getter and setter both go to the inner chart; the value is hidden from the
                // designer and the property grid.
                return InnerControl.VisibleTimeInterval;
            }
            set
            {
                InnerControl.VisibleTimeInterval = value;
            }
        }

        int ITimeScrollable.VisibleWidth
        {
            get
            {
                // Width in pixels of the sheet's time rectangle, which can be smaller than the
                // control's width.
                return InnerControl.GanttSheet.TimeRectangle.Width;
            }
        }

        protected override void OnInit(EventArgs e)
        {
            // On a first request, or with view state off, initialization ends here; on a postback
            // with view state it is left open so LoadViewState can apply restored properties first
            // and end it afterwards.
            if (!EnableViewState || Page == null || !Page.IsPostBack)
            {
                InnerControl.EndInit();
            }
            base.OnInit(e);
        }
        protected override void LoadViewState(Object savedState)
        {
            base.LoadViewState(savedState);
            // The check stops EndInit from running a second time when OnInit has already ended
            // initialization.
            if (InnerControl.IsInitializing)
            {
                InnerControl.EndInit();
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // Node states are restored in OnLoad, after view state has been loaded; by then the
            // page is expected to have set GanttModel, because IDs are turned back into nodes
            // through GetValueFromID.
            if (EnableViewState && Page != null && Page.IsPostBack)
			{		   	    
				LoadDataRelatedViewState();
				// restore the visible duration when it was set by the user
				// a call to FirstVisibleTime may have changed it.
				Object duration = ViewState["VisibleDuration"];
				if (duration != null)
				{
					VisibleDuration = (TimeSpan)duration;
				}
			}
            base.OnLoad(e);
        }
        protected override void GenerateImageURL()
        {
            try
            {
				// If rendering throws, the exception becomes an error image instead of failing the
				// page; the base URL generation runs in both cases.
				Image = InnerControl.ToImage();
			}
            catch (Exception x)
            { Image = base.CreateErrorImage(x); }
            base.GenerateImageURL();
        }

        /*
         * methods to scroll the chart.
         */
        public void ScrollUp()
        {
            // The scroll, page, zoom and row-removal calls below are passed to the inner chart
            // with no extra checks; their effect shows in the next rendered image.
            InnerControl.ScrollUp();
        }

        public void ScrollDown()
        {
            InnerControl.ScrollDown();
        }

        public void PageUp()
        {
            InnerControl.PageUp();
        }

        public void PageDown()
        {
            InnerControl.PageDown();
        }

        public void RemoveSelectedRows()
        {
            InnerControl.RemoveSelectedRows();
        }

        public void ZoomIn()
        {
            InnerControl.ZoomIn();
        }

        public void ZoomOut()
        {
            InnerControl.ZoomOut();
        }

        public void ScrollLeft()
        {
            InnerControl.ScrollLeft();
        }

        public void ScrollRight()
        {
            InnerControl.ScrollRight();
        }

        public void ZoomToFit()
        {
            // Passes false to the inner zoom-to-fit.
            InnerControl.ZoomToFit(false);
        }

        public void EnsureRowVisible(int rowIndex)
        {
            // Scrolls the table only as far as needed so the given row index becomes visible.
            InnerControl.EnsureRowVisible(rowIndex);
        }

        public ILOG.Views.Gantt.Windows.Forms.GanttSheet.HitTestInfo HitTestSheet(Point point)
        {
			// Turns control coordinates into sheet coordinates: with point (400,120),
			// ScrollGanttSheet.Left 250 and GanttSheet.Top 40, the sheet is tested at (150,80).
			// Point is a struct, so the caller's value is not changed.
			point.X -= InnerControl.ScrollGanttSheet.Left;
			point.Y -= InnerControl.GanttSheet.Top;
			return InnerControl.GanttSheet.HitTest (point);
		}

        public ILOG.Views.Windows.Forms.TreeTable.HitTestInfo HitTestTable(Point point)
        {
			// Unlike HitTestSheet, the point is not translated; it is only checked against the
			// table bounds and passed through as is.
			if (InnerControl.GanttTable.Bounds.Contains(point))
				return InnerControl.GanttTable.HitTest (point);
			
			// Points outside the table give a result whose type is Nothing instead of a null
			// reference.
			return new ILOG.Views.Windows.Forms.TreeTable.HitTestInfo() { type = ILOG.Views.Windows.Forms.TreeTable.HitTestType.Nothing };
        }

		// ToolTips

		/*
		 * Indicates whether tooltips are displayed.
		 */
		private bool _showToolTips = true;
		/// <summary>
		/// Stored on this control, not on the inner chart, whose own tooltips the constructor turns
		/// off; RenderImageMap reads it to decide whether any map is written.
		/// </summary>
		[ViewStateProperty]
		[Category("Behavior")]
		[DefaultValue(true)]
		[Description("Indicates whether tooltips should be displayed on activities.")]
		public bool ShowTooltips
		{
			get
			{
				return _showToolTips;
			}

			set
			{
				_showToolTips = value;
			}
		}

		/*
		 * Indicates if the tooltip mechanism uses the bar style's 
		 * tooltip or the one provided for the Gantt model
		 */
		[ViewStateProperty]
		[DefaultValue(true)]
		[Category("Behavior")]
		[Description("Indicates whether tooltips should be displayed using activity bar styles.")]
		public bool EnableStyleToolTips
		{
			get
			{
				// Chooses whether activity tooltips come from the bar styles or from the
				// ActivityToolTip format.
				return InnerControl.EnableStyleToolTips;
			}
			set
			{
				InnerControl.EnableStyleToolTips = value;
			}
		}

		[Category("Behavior")]
		[ViewStateProperty]
		[Description("The format of tooltip for activities.")]
		public string ActivityToolTip
		{
			get
			{
				// The format string is applied by the inner chart; it has no DefaultValue, so
				// persistence goes through ShouldSerializeActivityToolTip.
				return InnerControl.ActivityToolTip;
			}
			set
			{
				InnerControl.ActivityToolTip = value;
			}
		}

		private bool ShouldSerializeActivityToolTip()
		{
			PropertyDescriptor pd = TypeDescriptor.GetProperties(InnerControl)["ActivityToolTip"];
			return pd.ShouldSerializeValue(InnerControl);
		}

		private void ResetActivityToolTip()
		{
			PropertyDescriptor pd = TypeDescriptor.GetProperties(InnerControl)["ActivityToolTip"];
			pd.ResetValue(InnerControl);
		}

		protected override bool IsInteractive
		{
			get
			{
				// Clicks are processed only while the control is enabled.
				return Enabled;
			}
		}

		protected override void OnClick(ImageClickEventArgs e)
		{
			// The click position in image pixels is passed to the inner chart first, so its state
			// changes before the base control raises the click event to the page.
			InnerControl.OnImageClick(new Point(e.X, e.Y));
			base.OnClick (e);
		}

		/// <summary>
		/// Gantt specific properties.
		/// </summary>
		// The margin to allow scrolling outside the time bounds of the gantt model.
		[DefaultValue(50)]
		[Category("Behavior")]
		[Description("The right and left margin for time scrolling.")]
		[ViewStateProperty]
		[RefreshProperties(RefreshProperties.All)]
		public int TimeMargin
		{
			get
			{
				// Margin, in the inner chart's units, for scrolling beyond the model's time bounds
				// on both sides.
				return InnerControl.TimeMargin;
			}
			set
			{
				InnerControl.TimeMargin = value;
			}
		}
		
		/// <summary>
		/// The removed keys must match the property names exactly; a renamed property would stay in
		/// view state whatever its flag says.
		/// </summary>
		protected override void FilterViewStateProperties (System.Collections.IDictionary properties)
		{
			base.FilterViewStateProperties (properties);
			if (!EnableTableColumnViewState) {
				properties.Remove ("TableColumns");
			}
			if (!EnableTimeScaleRowViewState) {
				properties.Remove ("TimeScaleRows");
			}
			if (!EnableBarStyleViewState) {
				properties.Remove ("ActivityBarStyles");
			}
			if (!EnableDateIndicatorsViewState) {
				properties.Remove ("DateIndicators");
			}
			if (!EnableTimeGridViewState) {
				properties.Remove ("TimeGrids");
			}
		}

		/****************************************************
		 * Save and Restore the view state that depends on
		 * the data set in the control.
		 * This view state includes collapsed nodes, selected nodes
		 * and the current row.
		 */
		private void ComputeNodeInfos(
					object node,
		            ArrayList collapsedNodes,
		            ArrayList selectedNodes,
		            Hashtable rowHeights)
		{
			// Depth-first walk that starts from the null root: the root itself records nothing,
			// and each child and its subtree are visited in order.
			ILOG.Views.Gantt.Windows.Forms.GanttTable table = InnerControl.GanttTable;
			if (node != null) {
				string nodeID = GetIDFromValue(node);
				// A node without an ID is skipped together with its whole subtree, since the
				// return comes before the recursion.
				if (nodeID == null) {
					return; // cannot compute info.
				}
				if (!table.IsRowExpanded(node)) {
		            collapsedNodes.Add(nodeID);
		        }
		        // Nodes under collapsed parents are not shown rows, so IndexOfRow gives -1 and
		        // their selection is not recorded.
		        int rowIndex = IndexOfRow(node);
		        if (rowIndex != -1 && IsSelected(rowIndex)) {
		            selectedNodes.Add(nodeID);
		        }
				int height = table.GetRowHeight(node);
				// Only heights that differ from PreferredRowHeight are stored, so a tree with
				// default heights gives an empty table and no RowHeights entry.
				if (height != PreferredRowHeight) {
					rowHeights[nodeID] = height;
				}
		    }

			int children = table.GetChildCount(node);
		    for (int i = 0; i < children; i ++) {
				object child = table.GetChild(node, i);
				ComputeNodeInfos(child, collapsedNodes, selectedNodes, rowHeights);
		    }
		}

		internal void SaveDataRelatedViewState()
		{
		    ArrayList collapsedNodes = new ArrayList();
		    ArrayList selectedNodes = new ArrayList();
			Hashtable rowHeights = new Hashtable();
		    // Starting from null walks the whole tree, collapsed branches included, because the
		    // walk asks the table for children, not for shown rows.
		    ComputeNodeInfos(null, collapsedNodes, selectedNodes, rowHeights);

		    // An empty result removes the key instead of keeping an empty array, so a state saved
		    // on an earlier request cannot come back.
		    if (collapsedNodes.Count != 0) {
		        ViewState["CollapsedNodes"] =
		            (string[])collapsedNodes.ToArray(typeof(string));
		    } else {
		        ViewState.Remove("CollapsedNodes");
		    }
		    if (selectedNodes.Count != 0) {
		        ViewState["SelectedNodes"] =
		            (string[])selectedNodes.ToArray(typeof(string));
		    } else {
		        ViewState.Remove("SelectedNodes");
		    }
		    if (rowHeights.Count != 0) {
			    ViewState["RowHeights"] = rowHeights;
		    } else {
		        ViewState.Remove("RowHeights");
		    }

			// With no rows there is nothing to index, so both row IDs are removed; otherwise the
			// current and first visible rows are saved as node IDs, which may be null when
			// GetIDFromValue gives none.
			if (RowCount > 0) {
				ViewState["CurrentRowID"] = GetIDFromValue(GetValueAt(CurrentRow));
				ViewState["FirstRowID"] = GetIDFromValue(GetValueAt(FirstVisibleRow));
			} else {
				ViewState.Remove("FirstRowID");
				ViewState.Remove("CurrentRowID");
			}
		}

		internal void LoadDataRelatedViewState()
		{
			ILOG.Views.Gantt.Windows.Forms.GanttTable table = InnerControl.GanttTable;
			// Everything is expanded first so each saved node is shown again before heights,
			// collapses, current row, first row and selection are applied in that order.
			ExpandAll();

			Hashtable rowHeights = ViewState["RowHeights"] as Hashtable;
			if (rowHeights != null) {
				foreach (DictionaryEntry entry in rowHeights) {
					string nodeID = entry.Key as string;
					object node = GetValueFromID(nodeID);
					if (node != null) {
						// Heights are set by node, not by index, so they apply whether or not the
						// node is later collapsed out of view.
						table.SetRowHeight(node, (int)entry.Value);
					}
				}
			}

		    string[] collapsedNodes = (string[])ViewState["CollapsedNodes"];
			if (collapsedNodes != null) {
				foreach (string nodeID in collapsedNodes)
				{
					object node = GetValueFromID(nodeID);
					if (node != null) {
						// Collapsing must come before the row lookups below, because IndexOfRow
						// counts only shown rows.
						table.CollapseRow(node);
					}
				}
			}

			string currentRowID = ViewState["CurrentRowID"] as string;
			if (currentRowID != null) {
				object node = GetValueFromID(currentRowID);
				if (node != null) {
					int index = IndexOfRow (node);
					if (index != -1) {
						// Applied only when the saved node still exists and is shown; otherwise
						// the current row stays where it is.
						CurrentRow = index;
					}
				}
			}
			string firstRowID = ViewState["FirstRowID"] as string;
			if (firstRowID != null) {
				object node = GetValueFromID(firstRowID);
				if (node != null) {
					int index = IndexOfRow (node);
					if (index != -1) {
						// Same rule as the current row: a missing or hidden node leaves the first
						// visible row unchanged.
						FirstVisibleRow = index;
					}
				}
			}

		    string[] selectedRows = (string[])ViewState["SelectedNodes"];
			if (selectedRows != null) {
				// The selection is cleared only when a saved selection exists; otherwise the
				// selection left by the inner chart is kept.
				ClearSelection();
				foreach (string nodeID in selectedRows)
				{
					object node = GetValueFromID (nodeID);
					if (node != null) {
						int index = IndexOfRow (node);
						if (index != -1) {
							// Nodes that are no longer found or not shown are left out of the
							// rebuilt selection.
							SetSelected (index, true);
						}
					}
				}
			}
		}

		protected override object SaveViewState()
		{
			// Data-related entries are written into ViewState before the base control serializes
			// it, so they travel in the same saved state.
			SaveDataRelatedViewState();
			return base.SaveViewState();
		}

		/****************************************
		 * Abstract methods, implemented in subclasses
		 */

		protected abstract string GetIDFromValue(object o);
		/// <summary>
		/// A subclass must map each data node to a string ID and back consistently across requests;
		/// a null ID keeps a node and its subtree out of the saved state, and a null value for an
		/// ID makes the loader skip that entry.
		/// </summary>
		protected abstract object GetValueFromID(string id);
	}
}
