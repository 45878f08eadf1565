/*
 * Keeps a web load chart's GanttModel in step with a named component at design time, and redraws
 * the design view when that model's data changes. The designer's GanttModel property stores the
 * model's name as a data binding expression. CheckGanttModelReference looks that name up among the
 * site container's components, swaps the result into the control, and moves the change handlers
 * from the old model to the new one. This sync runs on Initialize, on property edits, on
 * component-change notices, and before each GetDesignTimeHtml. TimeGrids and DateIndicators are
 * exposed through the designer and persisted as inner tag content.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Collections;
using ILOG.Views.Gantt.Data;
using ILOG.Views.Gantt.Windows.Forms;
using ILOG.Views.Internal;

namespace ILOG.Views.Gantt.Web.UI.Design {
    // ==================================================================
    // Class LoadChartDesigner
    // ------------------------------------------------------------------
    // Designer for load charts.
    // ==================================================================
    internal class LoadChartDesigner : TimeControlDesigner {
        /// <summary>
        /// The bound name is the expression of the GanttModel data binding. With no binding the
        /// name is the empty string, which CheckGanttModelReference treats as no reference.
        /// </summary>
        public String GanttModel {
            get {
                DataBinding db = DataBindings["GanttModel"];
                if (db != null)
                    return db.Expression;
                return string.Empty;
            }
            set {
                // Null or empty removes the binding. Otherwise the existing binding's expression
                // is updated, or a new binding typed IGanttModel is created, and the binding is
                // then added to the collection.
                if (value == null || value.Length == 0)
                    DataBindings.Remove("GanttModel");
                else {
                    DataBinding db = DataBindings["GanttModel"];
                    if (db == null)
                        db = new DataBinding("GanttModel", typeof(IGanttModel), value);
                    else
                        db.Expression = value;
                    DataBindings.Add(db);
                }

                OnGanttModelChanged();
                OnBindingsCollectionChanged("GanttModel");
            }
        }

        internal void OnGanttModelChanged() {
            CheckGanttModelReference();
        }

        internal void CheckGanttModelReference() {
            string referenceName = GanttModel;
            LoadChart control = Component as LoadChart;
            // An empty name gives a null reference. Otherwise the component with that name in the
            // site's container is used, and a component that is not an IGanttModel also yields
            // null.
            IGanttModel reference = (referenceName == null || referenceName.Length == 0) ? null :
            Component.Site.Container.Components[referenceName]
            as IGanttModel;
            // runTime is true when the control's current model is null, is not a component, or is
            // an unsited component. Such a model is kept when no named reference resolves.
            bool runTime = control.GanttModel==null || 
                control.GanttModel is IComponent==false ||
                ((IComponent)control.GanttModel).Site==null;
            if (runTime && reference == null)
                return;
            if (control.GanttModel != reference) {
                // When runTime is false the current model is non-null, an IComponent and sited, so
                // its three handlers can be detached before the swap.
                if (!runTime) {
                    control.GanttModel.ActivitiesChanged -= 
                        new ActivitiesChangeEventHandler(
                        GanttModel_ActivitiesChanged);
                    control.GanttModel.ReservationsChanged -= 
                        new ReservationsChangeEventHandler(
                        GanttModel_ReservationsChanged);
                    control.GanttModel.ResourcesChanged -=
                        new ResourcesChangeEventHandler(
                        GanttModel_ResourcesChanged);
                }
                control.GanttModel = reference;
                // After the swap, every change to the new model's activities, reservations or
                // resources calls UpdateDesignTimeHtml through the three handlers below.
                if (reference != null) {
                    control.GanttModel.ActivitiesChanged += 
                        new ActivitiesChangeEventHandler(
                        GanttModel_ActivitiesChanged);
                    control.GanttModel.ReservationsChanged += 
                        new ReservationsChangeEventHandler(
                        GanttModel_ReservationsChanged);
                    control.GanttModel.ResourcesChanged +=
                        new ResourcesChangeEventHandler(
                        GanttModel_ResourcesChanged);
                }
            }
        }

        private void GanttModel_ActivitiesChanged(object sender, ActivitiesChangeEventArgs e) {
            UpdateDesignTimeHtml();
        }

        private void GanttModel_ReservationsChanged(object sender, ReservationsChangeEventArgs e) {
            UpdateDesignTimeHtml();
        }

        private void GanttModel_ResourcesChanged(object sender, ResourcesChangeEventArgs e) {

            UpdateDesignTimeHtml();
        }

        public TimeGridCollection TimeGrids {
            get { return ((LoadChart)Component).TimeGrids; }
        }

        /// <summary>
        /// Reset and ShouldSerialize follow the naming pattern that the property descriptors built
        /// in PreFilterProperties pick up on this designer type. Resetting also redraws the design
        /// view.
        /// </summary>
        public void ResetTimeGrids() {
            ((LoadChart)Component).ResetTimeGrids();
            UpdateDesignTimeHtml();
        }

        public bool ShouldSerializeTimeGrids() {
            return ((LoadChart)Component).ShouldSerializeTimeGrids();
        }

        public DateIndicatorCollection DateIndicators {
            get { return ((LoadChart)Component).DateIndicators; }
        }

        public void ResetDateIndicators() {
            ((LoadChart)Component).ResetDateIndicators();
            UpdateDesignTimeHtml();
        }

        public bool ShouldSerializeDateIndicators() {
            return ((LoadChart)Component).ShouldSerializeDateIndicators();
        }


        public override void Initialize(IComponent component) {
            base.Initialize(component);
            CheckGanttModelReference();
        }

        /// <summary>
        /// The markup between the control's tags holds only the TimeGrids collection followed by
        /// the DateIndicators collection, both written into a string buffer.
        /// </summary>
        public override String GetPersistenceContent() {
            LoadChart lc = Component as LoadChart;

            StringWriter sw = new StringWriter();
            HtmlTextWriter writer = new HtmlTextWriter(sw);
            PropertyDescriptorUtil.
                WriteCollection(writer, lc, "TimeGrids");
            PropertyDescriptorUtil.
                WriteCollection(writer, lc, "DateIndicators");
            return sw.ToString();
        }


        public override void OnComponentChanged(
            object sender, ComponentChangedEventArgs e) {
            // Only a change naming the GanttModel member triggers a re-sync; a notice with no
            // member skips it.
            if (e.Member != null) {
                string memberName = e.Member.Name;
                if (memberName.Equals("GanttModel"))
                    OnGanttModelChanged();
            }
            base.OnComponentChanged(sender, e);
        }

        public override String GetDesignTimeHtml() {
            // Re-sync first so the HTML is rendered from the currently named model.
            CheckGanttModelReference();
            return base.GetDesignTimeHtml();
        }

        protected override void PreFilterProperties(IDictionary properties) {
            base.PreFilterProperties(properties);
            // The component's GanttModel property is replaced by this designer's string property
            // of the same name. It keeps all the original attributes and adds a
            // GanttModelConverter, so the grid edits the model's name rather than the object.
            PropertyDescriptor property = (PropertyDescriptor)
                properties["GanttModel"];
            if (property != null) {
                System.ComponentModel.AttributeCollection attributes = property.Attributes;
                Attribute[] newAttrs = new Attribute[attributes.Count + 1];

                attributes.CopyTo(newAttrs, 0);
                newAttrs[attributes.Count] = new
                    TypeConverterAttribute(typeof(GanttModelConverter));
                property =
                    TypeDescriptor.CreateProperty(GetType(),
                         "GanttModel", typeof(string), newAttrs);
                properties["GanttModel"] = property;
            }
            // TimeGrids and DateIndicators are redirected to this designer's properties with
            // unchanged attributes. The grid then uses the designer's getters and its Reset and
            // ShouldSerialize methods.
            property = (PropertyDescriptor)
                properties["TimeGrids"];
            if (property != null) {
                System.ComponentModel.AttributeCollection attributes = property.Attributes;
                Attribute[] newAttrs = new Attribute[attributes.Count];

                attributes.CopyTo(newAttrs, 0);
                property =
                    TypeDescriptor.CreateProperty(GetType(),
                        "TimeGrids", typeof(TimeGridCollection), newAttrs);
                properties["TimeGrids"] = property;
            }
            property = (PropertyDescriptor)
                properties["DateIndicators"];
            if (property != null) {
                System.ComponentModel.AttributeCollection attributes = property.Attributes;
                Attribute[] newAttrs = new Attribute[attributes.Count];

                attributes.CopyTo(newAttrs, 0);
                property =
                    TypeDescriptor.CreateProperty(GetType(),
                        "DateIndicators", typeof(DateIndicatorCollection), newAttrs);
                properties["DateIndicators"] = property;
            }
        }
    }
}
