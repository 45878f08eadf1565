/*
 * Provides design-time support for the HierarchyChart web control. The designer exposes GanttModel
 * and TimeLine as string data-binding expressions, looks those names up among the components in
 * the design container, and assigns the matching objects to the chart. It also redraws the
 * design-time HTML whenever the assigned model raises change events. Initialize ends any pending
 * initialization and resolves both references; GetDesignTimeHtml and OnComponentChanged resolve
 * them again, so the chart keeps following the expressions. PreFilterProperties points the
 * property grid at the designer's own members. The action list adds smart-tag commands that wrap
 * their edits in component-change notifications.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.IO;
using System.Web.UI.Design;

using ILOG.Views.Gantt.Data;
using ILOG.Views.Gantt.Windows.Forms;
using ILOG.Views.Gantt.Windows.Forms.Design;
using ILOG.Views.Windows.Forms;
using ILOG.Views.Internal;

namespace ILOG.Views.Gantt.Web.UI.Design
{
    // Designer classes for control
    class HierarchyChartDesigner : System.Web.UI.Design.ControlDesigner
    {

        public HierarchyChartDesigner()
            : base()
        {
            // the control has no runat="server" attribute, so 
            // we want the designer to request a postback from the designer host
            // when it is re-loaded on the design surface
            SetViewFlags(ViewFlags.DesignTimeHtmlRequiresLoadComplete, true);

        }
        /// <summary>
        /// Built lazily on the first read of ActionLists and then reused, so the panel always uses
        /// the same action list instance.
        /// </summary>
        private DesignerActionListCollection actionLists;

        public override DesignerActionListCollection ActionLists
        {
            get
            {
                // The list is created only once; later reads return the cached collection without
                // building a new HierarchyChartActionList.
                if (actionLists == null)
                {
                    actionLists = new DesignerActionListCollection();
                    actionLists.Add(new HierarchyChartActionList(
                        (HierarchyChart)Component, this));
                }
                return actionLists;
            }
        }

        /// <summary>
        /// Exposes the GanttModel binding expression as a plain string, or empty when no binding
        /// exists. CheckGanttModelReference uses this string as the name of a component in the
        /// design container.
        /// </summary>
        public string GanttModel
        {
            get
            {
                System.Web.UI.DataBinding binding = DataBindings["GanttModel"];

                if (binding != null)
                {
                    return binding.Expression;
                }
                return string.Empty;
            }
            // Setting null or an empty string removes the binding. Any other value updates the
            // existing binding's expression, or creates a new binding typed as IGanttModel.
            set
            {
                // try to set the binding ...
                if ((value == null) || (value.Length == 0))
                {
                    // empty strings = no binding
                    DataBindings.Remove("GanttModel");
                }
                else
                {
                    System.Web.UI.DataBinding db =
                        DataBindings["GanttModel"];

                    if (db == null)
                    {
                        db = new System.Web.UI.DataBinding(
                            "GanttModel", typeof(ILOG.Views.Gantt.Data.IGanttModel),
                            value);
                    }
                    else
                    {
                        db.Expression = value;
                    }
                    // Add runs in both branches, so the binding object that was reused or just
                    // created is stored under the GanttModel name.
                    DataBindings.Add(db);
                }
                // The chart's model is resolved before the bindings-changed notification goes out,
                // so listeners already see the chart using the new model.
                OnGanttModelChanged();
                OnBindingsCollectionChanged("GanttModel");
            }
        }

        internal void OnGanttModelChanged()
        {
            CheckGanttModelReference();
        }

        /// <summary>
        /// Keeps the chart's GanttModel and the four event subscriptions in line with the binding
        /// expression. The current model counts as orphaned when it is null, is not a component, or
        /// has no site. An orphaned model with no resolved replacement is left alone. Otherwise the
        /// model is replaced when it differs. Example: the chart holds a sited model and the
        /// expression is cleared, so gm is null and the model is not orphaned; the handlers are
        /// removed and the chart's GanttModel becomes null.
        /// </summary>
        internal void CheckGanttModelReference()
        {
            string gmId = GanttModel;

            HierarchyChart myHierarchyChart = Component as HierarchyChart;

            // The name is looked up in the container of the chart's site. A missing name, or a
            // component that does not implement IGanttModel, gives null.
            IGanttModel gm = ((gmId == null) || (gmId.Length == 0))
                        ? null
                        : Component.Site.Container.Components[gmId] as IGanttModel;
            bool pm_isOrphan = (!(myHierarchyChart.GanttModel is System.ComponentModel.IComponent) ||
                                ((System.ComponentModel.IComponent)myHierarchyChart.GanttModel).Site == null);
            if (pm_isOrphan && gm == null)
            {
                // nada
            }
            else
            {
                // Comparing references means that resolving the same model again does nothing, so
                // the handlers are never subscribed twice.
                if (myHierarchyChart.GanttModel != gm)
                {
                    // Handlers are removed only from a previous model that is a sited component;
                    // an orphaned previous model is replaced without this step.
                    if (!pm_isOrphan)
                    {
                        myHierarchyChart.GanttModel.ActivitiesChanged
                            -= new ActivitiesChangeEventHandler(GanttModel_ActivitiesChanged);
                        myHierarchyChart.GanttModel.ReservationsChanged
                            -= new ReservationsChangeEventHandler(GanttModel_ReservationsChanged);
                        myHierarchyChart.GanttModel.ConstraintsChanged
                            -= new ConstraintsChangeEventHandler(GanttModel_ConstraintsChanged);
                        myHierarchyChart.GanttModel.ResourcesChanged
                            -= new ResourcesChangeEventHandler(GanttModel_ResourcesChanged);
                    }
                    myHierarchyChart.GanttModel = gm;
                    if (gm != null)
                    {
                        // Each of the four model change events leads to a redraw of the design
                        // surface.
                        myHierarchyChart.GanttModel.ActivitiesChanged
                            += new ActivitiesChangeEventHandler(GanttModel_ActivitiesChanged);
                        myHierarchyChart.GanttModel.ReservationsChanged
                            += new ReservationsChangeEventHandler(GanttModel_ReservationsChanged);
                        myHierarchyChart.GanttModel.ConstraintsChanged
                            += new ConstraintsChangeEventHandler(GanttModel_ConstraintsChanged);
                        myHierarchyChart.GanttModel.ResourcesChanged
                            += new ResourcesChangeEventHandler(GanttModel_ResourcesChanged);
                    }
                }
            }
        }

        /// <summary>
        /// The four model handlers ignore their arguments and only regenerate the design-time HTML.
        /// </summary>
        private void GanttModel_ActivitiesChanged(object sender, ActivitiesChangeEventArgs e)
        {
            UpdateDesignTimeHtml();
        }

        private void GanttModel_ReservationsChanged(object sender, ReservationsChangeEventArgs e)
        {
            UpdateDesignTimeHtml();
        }

        private void GanttModel_ConstraintsChanged(object sender, ConstraintsChangeEventArgs e)
        {
            UpdateDesignTimeHtml();
        }

        private void GanttModel_ResourcesChanged(object sender, ResourcesChangeEventArgs e)
        {
            UpdateDesignTimeHtml();
        }

        /// <summary>
        /// Works like GanttModel: it returns the TimeLine binding expression, or empty when there
        /// is no binding.
        /// </summary>
        public string TimeLine
        {
            get
            {
                System.Web.UI.DataBinding binding = DataBindings["TimeLine"];

                if (binding != null)
                {
                    return binding.Expression;
                }
                return string.Empty;
            }
            set
            {
                // The previous expression is kept so the setter can restore it if applying the new
                // one throws.
                string oldValue = TimeLine;
                // try to set the binding ...
                if ((value == null) || (value.Length == 0))
                {
                    // empty strings = no binding
                    DataBindings.Remove("TimeLine");
                }
                else
                {
                    System.Web.UI.DataBinding db =
                        DataBindings["TimeLine"];

                    if (db == null)
                    {
                        db = new System.Web.UI.DataBinding(
                            "TimeLine", typeof(ITimeLine),
                            value);
                    }
                    else
                    {
                        db.Expression = value;
                    }
                    DataBindings.Add(db);
                }
                // If resolving or assigning the new timeline fails, the setter calls itself with
                // the old value, which restores both the binding and the chart's timeline, and
                // then rethrows so the caller still sees the error.
                try
                {
                    OnTimeLineChanged();
                    OnBindingsCollectionChanged("TimeLine");
                }
                catch (Exception)
                {
                    TimeLine = oldValue;
                    throw;
                }
            }
        }

        internal void OnTimeLineChanged()
        {
            CheckTimeLineReference();
        }

        /// <summary>
        /// Resolves the TimeLine expression to an ITimeLine in the design container, using the same
        /// lookup rules as the model. Unlike the model, no event subscriptions are made here;
        /// redraws come from the chart's TimeLineChanged event, which is hooked in Initialize.
        /// </summary>
        internal void CheckTimeLineReference()
        {
            string tlId = TimeLine;

            HierarchyChart myHierarchyChart = Component as HierarchyChart;

            ITimeLine tl =
                ((tlId == null) || (tlId.Length == 0))
                        ? null
                        : Component.Site.Container.Components[tlId] as ITimeLine;

            // When the chart reports that FirstVisibleTime should be serialized and no timeline
            // resolves, the chart keeps its current timeline. Otherwise the resolved value, null
            // included, is assigned whenever it differs.
            bool serializeTimeLine = myHierarchyChart.ShouldSerializeFirstVisibleTime();
            if (serializeTimeLine && tl == null)
            {
                // nada
            }
            else
            {
                if (myHierarchyChart.TimeLine != tl)
                {
                    myHierarchyChart.TimeLine = tl;
                }
            }
        }

        /// <summary>
        /// Subscribed on the chart in Initialize and removed in Dispose.
        /// </summary>
        private void TimeLine_TimeLineChanged(object sender, TimeLineChangeEventArgs e)
        {
            UpdateDesignTimeHtml();
        }

        /// <summary>
        /// Passes through to the chart's collection. PreFilterProperties rebinds this grid property
        /// to the designer type, so the grid finds the matching ResetX and ShouldSerializeX methods
        /// below by naming convention.
        /// </summary>
        public ILOG.Views.Gantt.Windows.Forms.ActivityBarStyleCollection ActivityBarStyles
        {
            get
            {
                return ((HierarchyChart)Component).ActivityBarStyles;
            }
        }

        /// <summary>
        /// Resets the chart's collection and then redraws, so the design surface shows the defaults
        /// at once.
        /// </summary>
        public void ResetActivityBarStyles()
        {
            ((HierarchyChart)Component).ResetActivityBarStyles();
            UpdateDesignTimeHtml();
        }

        public bool ShouldSerializeActivityBarStyles()
        {
            return ((HierarchyChart)Component).ShouldSerializeActivityBarStyles();
        }

        public ILOG.Views.Gantt.Windows.Forms.TimeGridCollection TimeGrids
        {
            get
            {
                return ((HierarchyChart)Component).TimeGrids;
            }
        }

        public void ResetTimeGrids()
        {
            ((HierarchyChart)Component).ResetTimeGrids();
            UpdateDesignTimeHtml();
        }

        public bool ShouldSerializeTimeGrids()
        {
            return ((HierarchyChart)Component).ShouldSerializeTimeGrids();
        }

        public ILOG.Views.Gantt.Windows.Forms.DateIndicatorCollection DateIndicators
        {
            get
            {
                return ((HierarchyChart)Component).DateIndicators;
            }
        }

        public void ResetDateIndicators()
        {
            ((HierarchyChart)Component).ResetDateIndicators();
            UpdateDesignTimeHtml();
        }

        public bool ShouldSerializeDateIndicators()
        {
            return ((HierarchyChart)Component).ShouldSerializeDateIndicators();
        }

        public ILOG.Views.Windows.Forms.TableColumnCollection TableColumns
        {
            get
            {
                return ((HierarchyChart)Component).TableColumns;
            }
        }

        public void ResetTableColumns()
        {
            ((HierarchyChart)Component).ResetTableColumns();
            UpdateDesignTimeHtml();
        }

        public bool ShouldSerializeTableColumns()
        {
            return ((HierarchyChart)Component).ShouldSerializeTableColumns();
        }

        /// <summary>
        /// base.Initialize runs first so that Component is set. The component is assumed to be a
        /// HierarchyChart.
        /// </summary>
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);

            HierarchyChart hc = component as HierarchyChart;

            // The inner control is taken out of initialization before the references are resolved,
            // so the assignments do not land while it is still initializing.
            if (hc.InnerControl.IsInitializing)
            {
                hc.InnerControl.EndInit();
            }

            // Resolving both references here makes the chart match the persisted binding
            // expressions before the first render.
            CheckGanttModelReference();
            CheckTimeLineReference();

            hc.TimeLineChanged += new TimeLineChangeEventHandler(TimeLine_TimeLineChanged);
        }

        protected override void Dispose(bool disposing)
        {
            // Unhooking happens only on an explicit dispose; base.Dispose runs in every case.
            if (disposing)
            {
                HierarchyChart hc = Component as HierarchyChart;
                hc.TimeLineChanged -= new TimeLineChangeEventHandler(TimeLine_TimeLineChanged);
                // The model handlers are removed only when the chart still holds a model at
                // dispose time.
                if (hc.GanttModel != null)
                {
                hc.GanttModel.ActivitiesChanged
                    -= new ActivitiesChangeEventHandler(GanttModel_ActivitiesChanged);
                hc.GanttModel.ReservationsChanged
                    -= new ReservationsChangeEventHandler(GanttModel_ReservationsChanged);
                hc.GanttModel.ConstraintsChanged
                    -= new ConstraintsChangeEventHandler(GanttModel_ConstraintsChanged);
                hc.GanttModel.ResourcesChanged
                    -= new ResourcesChangeEventHandler(GanttModel_ResourcesChanged);
                }
            }
            base.Dispose(disposing);
        }

        // runat="server" output
        public override string GetPersistenceContent()
        {
            // Builds the control's inner persisted content by writing five collection properties,
            // in this fixed order, into one string. GanttModel and TimeLine are not written here.
            HierarchyChart hc = Component as HierarchyChart;
            StringWriter w = new StringWriter();
            System.Web.UI.HtmlTextWriter hw = new System.Web.UI.HtmlTextWriter(w);
            PropertyDescriptorUtil.WriteCollection(hw, hc, "TableColumns");
            PropertyDescriptorUtil.WriteCollection(hw, hc, "TimeScaleRows");
            PropertyDescriptorUtil.WriteCollection(hw, hc, "ActivityBarStyles");
            PropertyDescriptorUtil.WriteCollection(hw, hc, "TimeGrids");
            PropertyDescriptorUtil.WriteCollection(hw, hc, "DateIndicators");
            return w.ToString();
        }

        public override void OnComponentChanged(object sender,
                                                ComponentChangedEventArgs e)
        {
            // SPECIAL EVENT HANDLING:
            // Check for *any* direct changes to the GanttModel or TimeLine set the data binding on this.
            if (e.Member != null)
            {
                // Names are compared exactly, including case; any other member change goes
                // straight to the base handler.
                string pda = e.Member.Name;

                if (pda.Equals("GanttModel"))
                {
                    OnGanttModelChanged();
                }
                else if (pda.Equals("TimeLine"))
                {
                    OnTimeLineChanged();
                }
            }

            // Passthru to base version.
            base.OnComponentChanged(sender, e);
        }

        /// <summary>
        /// Both references are resolved again before every render, so the HTML reflects the
        /// components currently in the container.
        /// </summary>
        public override string GetDesignTimeHtml()
        {
            CheckGanttModelReference();
            CheckTimeLineReference();
            return base.GetDesignTimeHtml();
        }

        protected override void PreFilterProperties(IDictionary properties)
        {
            base.PreFilterProperties(properties);

            // Because we want to expose the GanttModel property as a databound property, we need to
            // filter the base properties so that we have control on the property type
            PropertyDescriptor pdOld;

            // Replaces the GanttModel descriptor with one on the designer type, typed as string.
            // It keeps the original attributes and adds one more: a TypeConverterAttribute for
            // GanttModelConverter. The array has one extra slot for it; for example, 3 existing
            // attributes give an array of 4, with the converter at index 3. The grid then edits
            // the designer's binding expression instead of the chart's object.
            pdOld = (PropertyDescriptor)properties["GanttModel"];
            if (pdOld != null)
            {
                AttributeCollection ac = pdOld.Attributes;
                Attribute[] attributes = new Attribute[ac.Count + 1];
                ac.CopyTo(attributes, 0);
                attributes[ac.Count] = new TypeConverterAttribute(typeof(GanttModelConverter));
                pdOld = TypeDescriptor.CreateProperty(GetType(), "GanttModel",
                    typeof(string), attributes);
                properties["GanttModel"] = pdOld;
            }

            // Same replacement as for GanttModel, using TimeLineConverter. Edits therefore go
            // through the TimeLine setter and its rollback.
            pdOld = (PropertyDescriptor)properties["TimeLine"];
            if (pdOld != null)
            {
                AttributeCollection ac = pdOld.Attributes;
                Attribute[] attributes = new Attribute[ac.Count + 1];
                ac.CopyTo(attributes, 0);
                attributes[ac.Count] = new TypeConverterAttribute(typeof(TimeLineConverter));
                pdOld = TypeDescriptor.CreateProperty(GetType(), "TimeLine",
                    typeof(string), attributes);
                properties["TimeLine"] = pdOld;
            }

            // The collection descriptors keep their type and attributes but are rebuilt on the
            // designer type. Reads, resets and serialization checks then go through the designer's
            // pass-through members, whose Reset methods also redraw. Each replacement happens only
            // if the base supplied that property.
            pdOld = (PropertyDescriptor)properties["ActivityBarStyles"];
            if (pdOld != null)
            {
                AttributeCollection ac = pdOld.Attributes;
                Attribute[] attributes = new Attribute[ac.Count];
                ac.CopyTo(attributes, 0);
                pdOld = TypeDescriptor.CreateProperty(GetType(), "ActivityBarStyles",
                    typeof(ILOG.Views.Gantt.Windows.Forms.ActivityBarStyleCollection), attributes);
                properties["ActivityBarStyles"] = pdOld;
            }

            pdOld = (PropertyDescriptor)properties["TimeGrids"];
            if (pdOld != null)
            {
                AttributeCollection ac = pdOld.Attributes;
                Attribute[] attributes = new Attribute[ac.Count];
                ac.CopyTo(attributes, 0);
                pdOld = TypeDescriptor.CreateProperty(GetType(), "TimeGrids",
                    typeof(ILOG.Views.Gantt.Windows.Forms.TimeGridCollection), attributes);
                properties["TimeGrids"] = pdOld;
            }
            pdOld = (PropertyDescriptor)properties["DateIndicators"];
            if (pdOld != null)
            {
                AttributeCollection ac = pdOld.Attributes;
                Attribute[] attributes = new Attribute[ac.Count];
                ac.CopyTo(attributes, 0);
                pdOld = TypeDescriptor.CreateProperty(GetType(), "DateIndicators",
                    typeof(ILOG.Views.Gantt.Windows.Forms.DateIndicatorCollection), attributes);
                properties["DateIndicators"] = pdOld;
            }
            pdOld = (PropertyDescriptor)properties["TableColumns"];
            if (pdOld != null)
            {
                AttributeCollection ac = pdOld.Attributes;
                Attribute[] attributes = new Attribute[ac.Count];
                ac.CopyTo(attributes, 0);
                pdOld = TypeDescriptor.CreateProperty(GetType(), "TableColumns",
                    typeof(ILOG.Views.Windows.Forms.TableColumnCollection), attributes);
                properties["TableColumns"] = pdOld;
            }
        }
    }

    /// <summary>
    /// Supplies the smart-tag panel for the chart. It holds the chart and its designer so it can
    /// raise change notifications and trigger redraws.
    /// </summary>
    class HierarchyChartActionList : DesignerActionList
    {
        public HierarchyChartActionList(HierarchyChart ctrl,
                                         ControlDesigner designer) : base(ctrl)
        {
            chart = ctrl;
            this.designer = designer;
        }

        /// <summary>
        /// Looks up the chart's property descriptor by name and throws ArgumentException, naming
        /// the property, when the chart has no such property.
        /// </summary>
        private PropertyDescriptor GetPropertyByName(string propName)
        {
            PropertyDescriptor prop = TypeDescriptor.GetProperties(chart)[propName];
            if (prop == null)
            {
                throw new ArgumentException("Matching HierarchyChart property not found!",
                    propName);
            }
            return prop;
        }

        // Properties

        public bool RowHeadersVisible
        {
            get
            {
                return chart.RowHeadersVisible;
            }
            set
            {
                // The value is set through the chart's property descriptor rather than by direct
                // assignment.
                GetPropertyByName("RowHeadersVisible").SetValue(chart, value);
            }
        }

        public DateTime FirstVisibleTime
        {
            get
            {
                return chart.FirstVisibleTime;
            }
            set
            {
                GetPropertyByName("FirstVisibleTime").SetValue(chart, value);
            }
        }

        /// <summary>
        /// Returns six items in display order. Method items name private methods of this class by
        /// string, and FirstVisibleTime is found by name, so renaming any of them breaks the panel.
        /// </summary>
        public override DesignerActionItemCollection GetSortedActionItems()
        {
            DesignerActionItemCollection items = new DesignerActionItemCollection();

            items.Add(new DesignerActionPropertyItem("FirstVisibleTime", "Set Date",
                "Appearance", "Sets the first visible date"));
            items.Add(new DesignerActionMethodItem(this, "EditColumns",
                "Edit Columns...", "Appearance", true));
            items.Add(new DesignerActionMethodItem(this, "ResetDefaultColumns",
                "Reset Default Columns", "Appearance", true));
            items.Add(new DesignerActionMethodItem(this, "EditBarStyle",
                "Edit Bar Style...", "Appearance", true));
            items.Add(new DesignerActionMethodItem(this, "ResetDefaultBarStyle",
                "Reset Default Bar Styles", "Appearance", true));
            items.Add(new DesignerActionMethodItem(this, "AutoFormat",
                "Auto Format...", "All", true));

            return items;
        }

        /// <summary>
        /// Wraps the reset in changing and changed notifications. The collection reference is
        /// captured before the reset and passed as both the old and the new value. With no change
        /// service available, the reset still happens but without notifications.
        /// </summary>
        public void ResetDefaultColumns()
        {
            PropertyDescriptor prop = TypeDescriptor.GetProperties(chart)["TableColumns"];
            IComponentChangeService componentChangeService = (IComponentChangeService)GetService(typeof(IComponentChangeService));
            ILOG.Views.Windows.Forms.TableColumnCollection oldValue = chart.TableColumns;
            if (componentChangeService != null)
            {
                componentChangeService.OnComponentChanging(chart, prop);
            }
            chart.ResetTableColumns();
            if (componentChangeService != null)
            {
                componentChangeService.OnComponentChanged(chart, prop, oldValue, oldValue);
            }
            designer.UpdateDesignTimeHtml();
        }

        /// <summary>
        /// Hands the TableColumns edit to EditorServiceContext, passing the designer, the chart and
        /// the property name.
        /// </summary>
        private void EditColumns()
        {
            EditorServiceContext.EditValue(designer, chart, "TableColumns");
        }

        private void ResetDefaultBarStyle()
        {
            PropertyDescriptor prop = TypeDescriptor.GetProperties(chart)["ActivityBarStyles"];
            IComponentChangeService componentChangeService = (IComponentChangeService)GetService(typeof(IComponentChangeService));
            ILOG.Views.Gantt.Windows.Forms.ActivityBarStyleCollection oldValue = chart.ActivityBarStyles;

            if (componentChangeService != null)
            {
                componentChangeService.OnComponentChanging(chart, prop);
            }
            chart.ResetActivityBarStyles();
            if (componentChangeService != null)
            {
                componentChangeService.OnComponentChanged(chart, prop, oldValue, oldValue);
            }
            designer.UpdateDesignTimeHtml();
        }

        private void EditBarStyle()
        {
            // This local shadows the chart field; both refer to the component passed to the
            // constructor.
            HierarchyChart chart = (HierarchyChart)Component;

            // The dialog is created on first use and reused by later invocations.
            if (editor == null)
            {
                editor = new ILOG.Views.Gantt.Windows.Forms.ActivityBarStylesDialog();
            }
            ILOG.Views.Gantt.Windows.Forms.ActivityBarStyleCollection oldValue
                = chart.ActivityBarStyles;

            editor.Styles = oldValue;
            // Only an OK result applies the styles, sends notifications and redraws; any other
            // result does none of these.
            if (editor.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                PropertyDescriptor prop = TypeDescriptor.GetProperties(
                    chart)["ActivityBarStyles"];
                IComponentChangeService componentChangeService = (IComponentChangeService)
                    GetService(typeof(IComponentChangeService));
                if (componentChangeService != null)
                {
                    componentChangeService.OnComponentChanging(chart, prop);
                }
                // The old collection and the dialog's edited styles both go to
                // SetDesignTimeBarStyles, inside the notification bracket.
                ILOG.Views.Gantt.Windows.Forms.GanttSheet.SetDesignTimeBarStyles(chart, oldValue, editor.Styles);
                if (componentChangeService != null)
                {
                    componentChangeService.OnComponentChanged(chart, prop,
                                                      oldValue, oldValue);
                }
                designer.UpdateDesignTimeHtml();
            }
        }

        /// <summary>
        /// Shows a format dialog built from the chart's inner control, then applies the selected
        /// DataRow to the chart. Each column is matched by name to a HierarchyChart property. A
        /// DBNull or empty value resets the property; any other value is converted from its string
        /// form by the property's converter and set. Example: a column named FirstVisibleTime with
        /// an empty value resets that property, while a column matching no property is ignored.
        /// </summary>
        private void AutoFormat()
        {
            HierarchyChart chart = (HierarchyChart)Component;

            HierarchyChartAutoFormatDialog hg =
                new HierarchyChartAutoFormatDialog(chart.InnerControl, typeof(HierarchyChart));

            if (hg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // select the row and format it
                System.Data.DataRow dr = hg.SelectedData;

                if (dr != null)
                {
                    // for all the properties available on the source data
                    // we search the target object with the same name
                    // In case of match, we try to convert the value to the right type
                    PropertyDescriptorCollection props = TypeDescriptor.GetProperties(typeof(HierarchyChart));
                    int nbProperties = props.Count;

                    // When a designer host is present, all property changes are grouped into one
                    // designer transaction.
                    IDesignerHost host = (IDesignerHost)Component.Site.GetService(typeof(IDesignerHost));
                    DesignerTransaction transaction = null;
                    if (host != null)
                        transaction = host.CreateTransaction("Auto Format");

                    try
                    {
                        foreach (System.Data.DataColumn dc in dr.Table.Columns)
                        {
                            object v = dr[dc];
                            PropertyDescriptor p = props[dc.ColumnName];
                            if (p != null)
                            {
                                object prevValue = p.GetValue(chart);
                                if (Convert.IsDBNull(v) || (v.ToString().Length == 0))
                                {
                                    // if data value is empty or null
                                    // we reset the value to the default value
                                    p.ResetValue(chart);
                                }
                                else
                                {
                                    // A failed conversion or set skips only that column; the
                                    // remaining columns are still applied.
                                    try
                                    {
                                        System.ComponentModel.TypeConverter tc = p.Converter;
                                        object value = tc.ConvertFromString(v.ToString());
                                        p.SetValue(chart, value);
                                    }
                                    catch (System.Exception)
                                    {
                                        // If we get an error we continue with the next column
                                        // and we do not set the value
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        // The commit sits in finally, so the changes made before an exception are
                        // still kept as one transaction.
                        if (transaction != null)
                            transaction.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Set once in the constructor and used by every action, both for reading values and as the
        /// target of change notifications.
        /// </summary>
        private HierarchyChart chart;
        /// <summary>
        /// Cached bar-style dialog, created by EditBarStyle the first time it runs.
        /// </summary>
        private ILOG.Views.Gantt.Windows.Forms.ActivityBarStylesDialog editor;
        /// <summary>
        /// Used to redraw the design surface after an action changes the chart, and passed to
        /// EditorServiceContext.
        /// </summary>
        private ControlDesigner designer;
    }
}
