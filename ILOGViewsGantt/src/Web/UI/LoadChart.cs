/*
 * Web control that wraps a Windows Forms LoadChart, created with the argument false, as its inner
 * control; nearly every property reads and writes straight through to that control, so the chart's
 * state lives there. Properties marked with ViewStateProperty are candidates for view state, and
 * FilterViewStateProperties drops the DateIndicators and TimeGrids collections when their Enable
 * flags are off. Child objects parsed from markup are routed into the TimeGrids and DateIndicators
 * collections. At design time, a GridsChanged event from the inner control takes the time grids
 * out of the designer container.
 */
namespace ILOG.Views.Gantt.Web.UI {
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Web.UI;
    using ILOG.Views.Windows;
    using ILOG.Views.Internal;
    using ILOG.Views.Gantt.Data;
    using ILOG.Views.Gantt.Windows.Forms;
    using ILOG.Views.Windows.Forms;

    /// <include file='doc.xml' path='doc/class[@name="LoadChart"]/*' />
    [
        ToolboxData("<{0}:LoadChart runat=server></{0}:LoadChart>"),
        Description("Displays the load of a resource along the time."),
        DefaultProperty("GanttModel"),
        Designer("ILOG.Views.Gantt.Web.UI.Design.LoadChartDesigner"),
        LicenseProvider(typeof(ILOGWinFormsLicenseProvider))
    ]
    public class LoadChart : TimeControl {
        /// <summary>
        /// These two flags are read only by FilterViewStateProperties; their true defaults keep
        /// both collections in view state.
        /// </summary>
        private bool _enableTimeGridViewState = true;
        private bool _enableDateIndicatorViewState = true;

        /// <summary>
        /// Constructs a new LoadChart.
        /// </summary>        
        /// <include file='doc.xml' path='doc/member[@name="LoadChart.LoadChart"]/*' />
        public LoadChart() : base(new Windows.Forms.LoadChart(false)) {
            // Selects the GDI+ text rendering path on the wrapped Windows Forms control.
            InnerControl.UseCompatibleTextRendering = true;
            // Dispose detaches this with a new delegate for the same instance and method, which
            // delegate equality matches, so the subscription is removed.
            InnerControl.GridsChanged += new EventHandler(GridsHasChanged);
        }

        /// <summary>
        /// The cast holds because the constructor hands a Windows.Forms.LoadChart to the base; the
        /// new keyword hides the base property with this typed one.
        /// </summary>
        internal new Windows.Forms.LoadChart InnerControl {
            get {
                return (Windows.Forms.LoadChart)base.InnerControl;
            }
        }

        /// <include file='doc.xml' path='doc/member[@name="LoadChart.Dispose"]/*' />
        public override void Dispose() {
            // Detaching before base.Dispose stops the inner control from calling back into a
            // disposed wrapper.
            InnerControl.GridsChanged -= new EventHandler(GridsHasChanged);
            base.Dispose();
        }

        private void GridsHasChanged(object sender, EventArgs e) {
            // Runs only when this control is sited in a designer; each time grid that has a site
            // is removed from its container, and unsited grids are skipped.
            if (Site != null && Site.DesignMode) {
                foreach (TimeGrid t in TimeGrids) {
                    if (t.Site != null)
                        t.Site.Container.Remove(t);
                }
            }
        }

        /// <include file='doc.xml' path='doc/member[@name="LoadChart.GridLineStyle"]/*' />
        [
            DefaultValue(GridLineStyle.Solid),
            Category("Appearance"),
            Description("The style of horizontal grid lines."),
            ViewStateProperty()
        ]
        public GridLineStyle GridLineStyle {
            get {
                // No local copy: the inner control is the only store, so its default and the
                // DefaultValue attribute above are assumed to agree.
                return InnerControl.GridLineStyle;
            }
            set {
                InnerControl.GridLineStyle = value;
            }
        }

        /// <include file='doc3.xml' path='doc/member[@name="LoadChart.ForeColor"]/*' />
        [
            DefaultValue(typeof(Color), "WindowText"),
            Category("Colors"),
            Localizable(true),
            Description("The color of the scale labels."),
            ViewStateProperty()
        ]
        public override Color ForeColor {
            get {
                return InnerControl.ForeColor;
            }
            set {
                InnerControl.ForeColor = value;
            }
        }

        /// <include file='doc.xml' path='doc/member[@name="LoadChart.BackColor"]/*' />
        [
            DefaultValue(typeof(Color), "Window"),
            Category("Colors"),
            Description("The background color of the chart."),
            RefreshProperties(RefreshProperties.All),
            ViewStateProperty()
        ]
        public override Color BackColor {
            get {
                return InnerControl.BackColor;
            }
            set {
                InnerControl.BackColor = value;
            }
        }

        /// <include file='doc.xml' path='doc/member[@name="LoadChart.BackgroundColor"]/*' />
        [
            Description("The color of the nonchart area of the control."),
            AmbientValue(typeof(Color), ""),
            Category("Colors"),
            ViewStateProperty()
        ]
        public Color BackgroundColor {
            get {
                return InnerControl.BackgroundColor;
            }
            set {
                InnerControl.BackgroundColor = value;
            }
        }

        /// <summary>
        /// Found by name through the ShouldSerialize convention; BackgroundColor has no
        /// DefaultValue, so this call into the inner control's TimeControl method decides whether
        /// the value is persisted.
        /// </summary>
        private bool ShouldSerializeBackgroundColor() {
            // The cast reaches the method as declared on Windows.Forms.TimeControl.
            return ((Windows.Forms.TimeControl)InnerControl).ShouldSerializeBackgroundColor();
        }

        /// <include file='doc.xml' path='doc/member[@name="LoadChart.ChartColor"]/*' />
        [
            Description("The color of load chart bars."),
            DefaultValue(typeof(Color), "ActiveCaption"),
            Category("Colors"),
            ViewStateProperty()
        ]
        public Color ChartColor {
            get {
                return InnerControl.ChartColor;
            }
            set {
                InnerControl.ChartColor = value;
            }
        }

        /// <include file='doc.xml' path='doc/member[@name="LoadChart.GridLineColor"]/*' />
        [
            Description("The color of grid lines."),
            DefaultValue(typeof(Color), "Control"),
            Category("Colors"),
            ViewStateProperty()
        ]
        public Color GridLineColor {
            get {
                return InnerControl.GridLineColor;
            }
            set {
                InnerControl.GridLineColor = value;
            }
        }

        /// <include file='doc.xml' path='doc/member[@name="LoadChart.MaxLineColor"]/*' />
        [
        Description("The color of the maximum line."),
        DefaultValue(typeof(Color), "HotTrack"),
        Category("Colors"),
        ViewStateProperty()
        ]
        public Color MaxLineColor {
            get {
                return InnerControl.MaxLineColor;
            }
            set {
                InnerControl.MaxLineColor = value;
            }
        }

        /// <include file='doc.xml' path='doc/member[@name="LoadChart.EnableTimeGridViewState"]/*' />
        [
            Description("Whether the control automatically saves its time grids for use in round-trips."),
            DefaultValue(true),
            Category("Behavior")
        ]
        public bool EnableTimeGridViewState {
            get {
                // Plain field, not forwarded to the inner control and not marked for view state
                // itself.
                return _enableTimeGridViewState;
            }
            set {
                _enableTimeGridViewState = value;
            }
        }

        /// <include file='doc.xml' path='doc/member[@name="LoadChart.EnableDateIndicatorsViewState"]/*' />
        [
            Description("Whether the control automatically saves its date indicators for use in round-trips."),
            DefaultValue(true),
            Category("Behavior")
        ]
        public bool EnableDateIndicatorsViewState {
            get {
                return _enableDateIndicatorViewState;
            }
            set {
                _enableDateIndicatorViewState = value;
            }
        }

        /// <include file='doc.xml' path='doc/member[@name="LoadChart.GanttModel"]/*' />
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            AmbientValue((string)null),
            Category("Data"),
            Bindable(true),
            Description("The Gantt data model that contains the data to display in the chart.")
        ]
        public IGanttModel GanttModel {
            get {
                // Hidden from designer serialization, so a model set here lives only on the inner
                // control and is never written to markup.
                return InnerControl.GanttModel;
            }
            set {
                InnerControl.GanttModel = value;
            }
        }

        /// <include file='doc.xml' path='doc/member[@name="LoadChart.ResourceID"]/*' />
        [
            Description("The identifier of the resource to display in the control."),
            Category("Data"),
            DefaultValue(""),
            ViewStateProperty()
        ]
        public string ResourceID {
            get {
                // Unlike GanttModel, this string is marked for view state, so the shown resource
                // can be kept across round-trips by identifier.
                return InnerControl.ResourceID;
            }
            set {
                InnerControl.ResourceID = value;
            }
        }

        /// <include file='doc.xml' path='doc/member[@name="LoadChart.Resource"]/*' />
        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            Browsable(false)
        ]
        public IResource Resource {
            get {
                // Browsable false and hidden from serialization; the object is passed straight to
                // the inner control.
                return InnerControl.Resource;
            }
            set {
                InnerControl.Resource = value;
            }
        }

        /// <include file='doc.xml' path='doc/member[@name="LoadChart.ScaleBBox"]/*' />
        [
            Browsable(false)
        ]
        public Rectangle ScaleBBox {
            get {
                // Read-only; the rectangle is computed by the inner control.
                return InnerControl.ScaleBBox;
            }
        }

        /// <include file='doc.xml' path='doc/member[@name="LoadChart.ChartPosition"]/*' />
        [
            Description("The horizontal position of the chart."),
            Category("Layout"),
            RefreshProperties(RefreshProperties.All),
            ViewStateProperty()
        ]
        public int ChartPosition {
            get {
                return InnerControl.ChartPosition;
            }
            set {
                // RefreshProperties.All makes the property grid re-read every property after this
                // one changes.
                InnerControl.ChartPosition = value;
            }
        }

        /// <include file='doc.xml' path='doc/member[@name="LoadChart.AutoScaleUpdate"]/*' />
        [
            Description("Indicates whether the maximum value of the scale is calculated with the visible reservations."),
            DefaultValue(true),
            Category("Appearance"),
            ViewStateProperty()
        ]
        public bool AutoScaleUpdate {
            get {
                return InnerControl.AutoScaleUpdate;
            }
            set {
                InnerControl.AutoScaleUpdate = value;
            }
        }

        /// <include file='doc.xml' path='doc/member[@name="LoadChart.IsMaterialResource"]/*' />
        [
            Description("Indicates if the resource is a material."),
            DefaultValue(false),
            Category("Appearance"),
            ViewStateProperty()
        ]
        public bool IsMaterialResource {
            get {
                return InnerControl.IsMaterialResource;
            }
            set {
                InnerControl.IsMaterialResource = value;
            }
        }

        /// <include file='doc.xml' path='doc/member[@name="LoadChart.MaxScaleValue"]/*' />
        [
            Description("The maximum value for the scale when AutoScaleUpdate is false."),
            DefaultValue(1),
            Category("Appearance"),
            ViewStateProperty()
        ]
        public int MaxScaleValue {
            get {
                // Forwarded as is; this wrapper applies no range check.
                return InnerControl.MaxScaleValue;
            }
            set {
                InnerControl.MaxScaleValue = value;
            }
        }

        /// <include file='doc.xml' path='doc/member[@name="LoadChart.TimeGrids"]/*' />
        [
            Category("Appearance"),
            DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
            Description("The collection of vertical grids."),
            Editor(typeof(ILOG.Views.Gantt.Windows.Forms.Design.TimeGridCollectionEditor), typeof(System.Drawing.Design.UITypeEditor)),
            MergableProperty(false),
            PersistenceMode(PersistenceMode.InnerProperty),
            ViewStateProperty(typeof(HtmlTextCollectionConverter), typeof(string))
        ]
        public TimeGridCollection TimeGrids {
            get {
                // Getter only: callers edit the inner control's collection in place rather than
                // replacing it.
                return InnerControl.TimeGrids;
            }
        }

        internal bool ShouldSerializeTimeGrids() {
            // Asks the inner control's own TimeGrids descriptor, so the decision follows whatever
            // rule the Windows Forms control applies to its grids; AddParsedSubObject relies on it
            // too.
            PropertyDescriptor p = TypeDescriptor.GetProperties(InnerControl)["TimeGrids"];
            return p.ShouldSerializeValue(InnerControl);
        }

        internal void ResetTimeGrids() {
            PropertyDescriptor p = TypeDescriptor.GetProperties(InnerControl)["TimeGrids"];
            // Reset also goes through that descriptor, so the inner control's own reset rule is
            // used.
            p.ResetValue(InnerControl);
        }

        /// <include file='doc.xml' path='doc/member[@name="LoadChart.DateIndicators"]/*' />
        [
            Category("Appearance"),
            DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
            Description("The collection of date indicators."),
            Editor(typeof(ILOG.Views.Gantt.Windows.Forms.Design.DateIndicatorCollectionEditor), typeof(System.Drawing.Design.UITypeEditor)),
            MergableProperty(false),
            PersistenceMode(PersistenceMode.InnerProperty),
            ViewStateProperty(typeof(HtmlTextCollectionConverter), typeof(string))
        ]
        public DateIndicatorCollection DateIndicators {
            get {
                return InnerControl.DateIndicators;
            }
        }

        internal bool ShouldSerializeDateIndicators() {
            // Date indicators are persisted only when there is at least one; resetting clears
            // them, so empty is their default.
            return (DateIndicators.Count > 0);
        }

        internal void ResetDateIndicators() {
            DateIndicators.Clear();
        }

        protected override void FilterViewStateProperties(System.Collections.IDictionary properties) {
            // The base filter runs first; the two collections are then removed by key, and Remove
            // does nothing if a key is absent.
            base.FilterViewStateProperties(properties);
            if (!EnableDateIndicatorsViewState) {
                properties.Remove("DateIndicators");
            }
            if (!EnableTimeGridViewState) {
                properties.Remove("TimeGrids");
            }
        }

        protected override void AddParsedSubObject(Object obj) {
            // If the inner control reports its grids need no serialization, i.e. they still hold
            // the default set, they are cleared before the parsed grid is added, so markup
            // replaces them rather than appending. Example: two grids in markup; the first clears
            // the defaults and is added, which should make the collection report non-default, so
            // the second is simply appended.
            if (obj is TimeGrid) {
                if (!ShouldSerializeTimeGrids()) {
                    TimeGrids.Clear();
                }
                TimeGrids.Add(obj as TimeGrid);
            }
            else if (obj is DateIndicator) {
                // Indicators are appended without clearing, since their default collection is
                // empty.
                DateIndicators.Add(obj as DateIndicator);
            }
            else {
                // Any other parsed child, such as literal text, falls back to the base control's
                // handling.
                base.AddParsedSubObject(obj);
            }
        }

    }
}
