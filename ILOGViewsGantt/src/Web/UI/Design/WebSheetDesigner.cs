/*
 * Provides design-time behavior for Gantt sheet web controls. The designer keeps the sheet's
 * RowController as a data binding whose expression names a row controller component, resolves that
 * name in the site's container, and listens to the resolved controller so the design view redraws.
 * PreFilterProperties swaps the sheet's RowController and three style collections for descriptors
 * declared on the designer, and GanttSheetActionList drives the smart-tag panel.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.Design.WebControls;
using System.Collections;
using System.Web.UI.WebControls;
using System.IO;
using System.Reflection;
using ILOG.Views.Internal;
using ILOG.Views.Gantt.Windows.Forms;
using AttributeCollection = System.ComponentModel.AttributeCollection;

namespace ILOG.Views.Gantt.Web.UI.Design
{
    /// <summary>
    /// Base designer for all Gantt sheet kinds; subclasses change only the row controller converter
    /// type and the action list class.
    /// </summary>
    internal class GanttSheetDesigner : TimeControlDesigner
    {
        /// <summary>
        /// Built on the first read of ActionLists and then reused, so CreateActionList runs once
        /// per designer instance.
        /// </summary>
        private DesignerActionListCollection actionLists;

        /// <summary>
        /// Virtual factory called by ActionLists; the activity, reservation and schedule designers
        /// return lists typed for their converters.
        /// </summary>
        public virtual GanttSheetActionList CreateActionList()
        {
            return new GanttSheetActionList((GanttSheet)Component, this);
        }

        public override DesignerActionListCollection ActionLists
        {
            get
            {
                if (actionLists == null)
                {
                    actionLists = new DesignerActionListCollection();
                    actionLists.Add(CreateActionList());
                }
                return actionLists;

            }
        }


        /// <summary>
        /// Stored as the "RowController" data binding, not as a plain value: setting
        /// "rowController1" creates or updates a binding whose expression is "rowController1", and
        /// reading returns that expression, or an empty string when no binding exists.
        /// </summary>
        public string RowController
        {
            get
            {
                DataBinding rowControllerBinding = DataBindings["RowController"];
                if (rowControllerBinding != null)
                {
                    return rowControllerBinding.Expression;
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                // Null or empty means disconnect, so the binding is dropped instead of holding an
                // empty expression.
                if (value == null || value.Length == 0)
                {
                    DataBindings.Remove("RowController");
                }
                else
                {
                    DataBinding rowControllerBinding = DataBindings["RowController"];
                    if (rowControllerBinding == null)
                    {
                        rowControllerBinding = new DataBinding("RowController",
                                                               typeof(IGanttRowController),
                                                               value);
                    }
                    else
                    {
                        rowControllerBinding.Expression = value;
                    }
                    // The collection is keyed by property name, so adding an existing binding
                    // again leaves one entry for RowController.
                    DataBindings.Add(rowControllerBinding);
                }
                // Runs in both branches: the sheet is reconnected to the newly named controller
                // before the binding change is reported to the base designer.
                OnRowControllerChanged();
                OnBindingsCollectionChanged("RowController");
            }
        }

        internal void OnRowControllerChanged()
        {
            CheckRowControllerReference();
        }

        /// <summary>
        /// Resolves the bound name to a component and attaches it to the sheet. Called from
        /// Initialize, from every GetDesignTimeHtml and after RowController changes, so it must
        /// stay cheap and repeatable.
        /// </summary>
        internal void CheckRowControllerReference()
        {
            string rowControllerName = RowController;
            GanttSheet ganttSheet = Component as GanttSheet;

            IGanttRowController rowController;
            if (rowControllerName == null || rowControllerName.Length == 0)
            {
                rowController = null;
            }
            else
            {
                // The container looks components up by site name; a missing name or a component
                // that is not an IGanttRowController both yield null, which disconnects the sheet.
                rowController = Component.Site.Container.Components[rowControllerName] as IGanttRowController;
            }
            // Nothing happens when the sheet already holds this controller, so the repeated calls
            // never attach the same handlers twice.
            if (ganttSheet.RowController != rowController)
            {
                // Handlers are detached from the old controller before the swap, otherwise it
                // would keep redrawing this designer after being replaced.
                if (ganttSheet.RowController != null)
                {
                    ganttSheet.RowController.RowControllerChanged -= new ILOG.Views.Windows.Forms.RowControllerChangeEventHandler(RowController_RowControllerChanged);
                    ganttSheet.RowController.GanttModelChanged -= new EventHandler(RowController_GanttModelChanged);
                }
                ganttSheet.RowController = rowController;
                if (ganttSheet.RowController != null)
                {
                    ganttSheet.RowController.RowControllerChanged += new ILOG.Views.Windows.Forms.RowControllerChangeEventHandler(RowController_RowControllerChanged);
                    ganttSheet.RowController.GanttModelChanged += new EventHandler(RowController_GanttModelChanged);
                }
            }
        }

        /// <summary>
        /// Both handlers only redraw the design view when the connected controller's rows or model
        /// change.
        /// </summary>
        private void RowController_RowControllerChanged(object sender,
                                                        ILOG.Views.Windows.Forms.RowControllerChangeEventArgs e)
        {
            UpdateDesignTimeHtml();
        }

        private void RowController_GanttModelChanged(object sender, EventArgs e)
        {
            UpdateDesignTimeHtml();
        }

        /// <summary>
        /// Shadows the sheet's collection through PreFilterProperties; the same get, Reset and
        /// ShouldSerialize trio is repeated for TimeGrids and DateIndicators.
        /// </summary>
        public ActivityBarStyleCollection ActivityBarStyles
        {
            get
            {
                return ((GanttSheet)Component).ActivityBarStyles;
            }
        }
        /// <summary>
        /// Found by name through the descriptor built in PreFilterProperties; besides resetting the
        /// sheet it redraws the design view.
        /// </summary>
        public void ResetActivityBarStyles()
        {
            ((GanttSheet)Component).ResetActivityBarStyles();
            UpdateDesignTimeHtml();
        }
        public bool ShouldSerializeActivityBarStyles()
        {
            return ((GanttSheet)Component).ShouldSerializeActivityBarStyles();
        }

        public TimeGridCollection TimeGrids
        {
            get
            {
                return ((GanttSheet)Component).TimeGrids;
            }
        }
        public void ResetTimeGrids()
        {
            ((GanttSheet)Component).ResetTimeGrids();
            UpdateDesignTimeHtml();
        }
        public bool ShouldSerializeTimeGrids()
        {
            return ((GanttSheet)Component).ShouldSerializeTimeGrids();
        }

        public DateIndicatorCollection DateIndicators
        {
            get
            {
                return ((GanttSheet)Component).DateIndicators;
            }
        }
        public void ResetDateIndicators()
        {
            ((GanttSheet)Component).ResetDateIndicators();
            UpdateDesignTimeHtml();
        }
        public bool ShouldSerializeDateIndicators()
        {
            return ((GanttSheet)Component).ShouldSerializeDateIndicators();
        }

        /// <summary>
        /// The row controller can only be resolved once the base call has set Component, so
        /// existing bindings are connected at load.
        /// </summary>
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
            CheckRowControllerReference();
        }

        /// <summary>
        /// Mirrors the unsubscribe in CheckRowControllerReference so the connected controller does
        /// not hold on to a disposed designer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                GanttSheet ganttSheet = Component as GanttSheet;
                if (ganttSheet.RowController != null)
                {
                    ganttSheet.RowController.RowControllerChanged -= new ILOG.Views.Windows.Forms.RowControllerChangeEventHandler(RowController_RowControllerChanged);
                    ganttSheet.RowController.GanttModelChanged -= new EventHandler(RowController_GanttModelChanged);
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Inner markup is built only from these three collections, written in this order through
        /// PropertyDescriptorUtil.
        /// </summary>
        public override string GetPersistenceContent()
        {
            GanttSheet ganttSheet = Component as GanttSheet;
            StringWriter stringWriter = new StringWriter();
            HtmlTextWriter writer = new HtmlTextWriter(stringWriter);
            PropertyDescriptorUtil.WriteCollection(writer, ganttSheet, "ActivityBarStyles");
            PropertyDescriptorUtil.WriteCollection(writer, ganttSheet, "TimeGrids");
            PropertyDescriptorUtil.WriteCollection(writer, ganttSheet, "DateIndicators");
            return stringWriter.ToString();
        }

        /// <summary>
        /// A null Member means no single property was named; only a RowController change needs the
        /// controller re-resolved before the base designer handles the notification.
        /// </summary>
        public override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            if (e.Member != null)
            {
                string propertyName = e.Member.Name;

                if (propertyName.Equals("RowController"))
                {
                    OnRowControllerChanged();
                }
            }
            base.OnComponentChanged(sender, e);
        }

        public override string GetDesignTimeHtml()
        {
            // Re-resolving before each render picks up row controllers added, removed or renamed
            // in the container since the last draw.
            CheckRowControllerReference();
            return base.GetDesignTimeHtml();
        }


        protected virtual Type GetRowControllerConverterType()
        {
            return typeof(RowControllerConverter);
        }

        /// <summary>
        /// Each replacement descriptor is created on the designer's type with the original
        /// attributes copied, so the designer's same-named property, and for the collections its
        /// Reset and ShouldSerialize methods, are used in place of the sheet's.
        /// </summary>
        protected override void PreFilterProperties(IDictionary properties)
        {
            base.PreFilterProperties(properties);
            PropertyDescriptor prop;

            prop = (PropertyDescriptor)properties["RowController"];
            if (prop != null)
            {
                // set the appropriate converter
                AttributeCollection attrs = prop.Attributes;
                // One extra slot: with five existing attributes the array holds six, and the
                // converter from GetRowControllerConverterType goes at index five.
                Attribute[] nAttrs = new Attribute[attrs.Count + 1];
                attrs.CopyTo(nAttrs, 0);
                nAttrs[attrs.Count] = new TypeConverterAttribute(GetRowControllerConverterType());
                // Declared as string because the designer exposes the controller's name, not the
                // controller object.
                prop = TypeDescriptor.CreateProperty(this.GetType(), "RowController", typeof(string), nAttrs);
                properties["RowController"] = prop;
            }

            prop = (PropertyDescriptor)properties["ActivityBarStyles"];
            if (prop != null)
            {
                AttributeCollection attrs = prop.Attributes;
                // The collections keep exactly their original attributes; only the owning type
                // changes.
                Attribute[] nAttrs = new Attribute[attrs.Count];
                attrs.CopyTo(nAttrs, 0);
                prop = TypeDescriptor.CreateProperty(this.GetType(), "ActivityBarStyles", typeof(ActivityBarStyleCollection), nAttrs);
                properties["ActivityBarStyles"] = prop;
            }

            prop = (PropertyDescriptor)properties["TimeGrids"];
            if (prop != null)
            {
                AttributeCollection attrs = prop.Attributes;
                Attribute[] nAttrs = new Attribute[attrs.Count];
                attrs.CopyTo(nAttrs, 0);
                prop = TypeDescriptor.CreateProperty(this.GetType(), "TimeGrids", typeof(TimeGridCollection), nAttrs);
                properties["TimeGrids"] = prop;
            }

            prop = (PropertyDescriptor)properties["DateIndicators"];
            if (prop != null)
            {
                AttributeCollection attrs = prop.Attributes;
                Attribute[] nAttrs = new Attribute[attrs.Count];
                attrs.CopyTo(nAttrs, 0);
                prop = TypeDescriptor.CreateProperty(this.GetType(), "DateIndicators", typeof(DateIndicatorCollection), nAttrs);
                properties["DateIndicators"] = prop;
            }

        }
    }


    /// <summary>
    /// Smart-tag panel for a Gantt sheet, holding the sheet, the designer that created it and a
    /// lazily created bar style dialog.
    /// </summary>
    internal class GanttSheetActionList : DesignerActionList
    {
        private GanttSheet chart;
        private ActivityBarStylesDialog editor;
        private GanttSheetDesigner designer;

        public GanttSheetActionList(GanttSheet ctrl, GanttSheetDesigner designer)
            : base(ctrl)
        {
            this.chart = ctrl;
            this.designer = designer;
        }

        private PropertyDescriptor GetPropertyByName(string propName)
        {
            PropertyDescriptor prop = TypeDescriptor.GetProperties(chart)[propName];
            if (prop == null)
            {
                throw new ArgumentException("Matching HierarchyChart property not found!", propName);
            }
            return prop;
        }

        /// <summary>
        /// Subclasses override this property only to replace this converter attribute.
        /// </summary>
        [
        TypeConverterAttribute(typeof(RowControllerConverter))
        ]
        public virtual string RowController
        {
            get
            {
                return designer.RowController;
            }
            set
            {
                // Writes through the designer's property descriptor; this reaches the designer's
                // setter, which stores the binding and reconnects the sheet.
                TypeDescriptor.GetProperties(designer)["RowController"].SetValue(designer, value);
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
        /// Property items are matched by name to this list's RowController and FirstVisibleTime;
        /// method items call EditBarStyle and ResetDefaultBarStyle by name, and their final true
        /// also lists them as designer verbs.
        /// </summary>
        public override DesignerActionItemCollection GetSortedActionItems()
        {

            DesignerActionItemCollection itemCollection = new DesignerActionItemCollection();
            itemCollection.Add(new DesignerActionPropertyItem("RowController", "Connect To", "Data", "Sets the row controller component."));
            itemCollection.Add(new DesignerActionPropertyItem("FirstVisibleTime", "Set Date", "Appearance", "Sets the first visible date"));
            itemCollection.Add(new DesignerActionMethodItem(this, "EditBarStyle", "Edit Bar Style...", "Appearance", true));
            itemCollection.Add(new DesignerActionMethodItem(this, "ResetDefaultBarStyle", "Reset Default Bar Styles", "Appearance", true));
            
            return itemCollection;
        }


        public void ResetDefaultBarStyle()
        {
            PropertyDescriptor styleProp = TypeDescriptor.GetProperties(chart)["ActivityBarStyles"];
            // The change service may be absent, so each notification is guarded; when present, the
            // reset is bracketed by changing and changed events for ActivityBarStyles.
            IComponentChangeService componentChangeService = (IComponentChangeService)GetService(typeof(IComponentChangeService));
            ActivityBarStyleCollection styles = chart.ActivityBarStyles;
            if (componentChangeService != null)
            {
                componentChangeService.OnComponentChanging(chart, styleProp);
            }
            chart.ResetActivityBarStyles();
            if (componentChangeService != null)
            {
                // The collection captured before the reset is passed as both the old and the new
                // value.
                componentChangeService.OnComponentChanged(chart, styleProp, styles, styles);
            }
        }

        public void EditBarStyle()
        {
            GanttSheet gs = (GanttSheet)Component;
            // One dialog is created per action list and reused on later edits.
            if (editor == null)
            {
                editor = new ActivityBarStylesDialog();
            }

            ActivityBarStyleCollection styles = gs.ActivityBarStyles;
            // The dialog starts from the sheet's current collection; nothing is applied unless it
            // closes with OK.
            editor.Styles = styles;

            if (editor.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                PropertyDescriptor styleProp = TypeDescriptor.GetProperties(gs)["ActivityBarStyles"];
                IComponentChangeService componentChangeService = (IComponentChangeService)GetService(typeof(IComponentChangeService));
                if (componentChangeService != null)
                {
                    componentChangeService.OnComponentChanging(gs, styleProp);
                }
                // Copies the dialog's result onto the sheet between the change notifications, then
                // redraws the design view.
                ILOG.Views.Gantt.Windows.Forms.GanttSheet.SetDesignTimeBarStyles(gs, styles, editor.Styles);
                if (componentChangeService != null)
                {
                    componentChangeService.OnComponentChanged(gs, styleProp, styles, styles);
                }
                designer.UpdateDesignTimeHtml();
            }
        }
    }

}
