/*
 * Keeps a GanttTable's GanttModel in step with a string data binding at design time. The
 * designer's GanttModel string holds the binding expression, which is used as the name of a
 * component in the designer container. CheckGanttModelReference resolves that name, swaps the
 * table's model and moves the four change-event subscriptions, so edits to the model refresh the
 * design-time HTML. It runs on Initialize, when the string is set, when the component reports a
 * GanttModel change, and before each rendering. PreFilterProperties replaces the table's
 * GanttModel entry in the property grid with this string property, tagged with
 * GanttModelConverter.
 */
namespace ILOG.Views.Gantt.Web.UI.Design {
    using System;
    using System.ComponentModel;
    using System.Collections;
    using System.ComponentModel.Design;
    using System.Web.UI;
    using System.Web.UI.Design;
    using ILOG.Views.Gantt.Data;
    using ILOG.Views.Web.UI.Design;

    internal class GanttTableDesigner : TreeTableDesigner {
        public String GanttModel {
            get {
                // Reads back the expression of the "GanttModel" binding; with no binding the
                // result is the empty string, never null.
                DataBinding itemDataBinding = DataBindings["GanttModel"];
                if (itemDataBinding != null) {
                    return itemDataBinding.Expression;
                }
                return String.Empty;
            }
            set {
                // Null and empty are treated alike: the binding is removed, and the re-check below
                // then clears a sited model from the table.
                if (value == null || (value.Length == 0)) {
                    DataBindings.Remove("GanttModel");
                }
                else {
                    DataBinding itemDataBinding = DataBindings["GanttModel"];
                    if (itemDataBinding == null) {
                        itemDataBinding = new DataBinding("GanttModel", typeof(IGanttModel), value);
                    }
                    else {
                        itemDataBinding.Expression = value;
                    }
                    DataBindings.Add(itemDataBinding);
                }
                // Both branches end here, so the table's model and the designer's binding
                // notifications follow every assignment, including clearing.
                OnGanttModelChanged();
                OnBindingsCollectionChanged("GanttModel");
            }
        }

        internal void OnGanttModelChanged() {
            CheckGanttModelReference();
        }

        internal void CheckGanttModelReference() {
            String name = GanttModel;
            GanttTable t = Component as GanttTable;
            
            // The name is looked up among the designer container's components; no name, an unknown
            // name or a component that does not implement IGanttModel all give null.
            IGanttModel group = (name == null || name.Length == 0) ? null : Component.Site.Container.Components[name] as IGanttModel;
            // A model counts as external when it is null, is not an IComponent, or has no site,
            // e.g. a model assigned in code rather than placed on the design surface.
            bool isExternal = !(t.GanttModel is IComponent) || ((IComponent)t.GanttModel).Site == null;
            // Example: no binding and a model assigned in code gives isExternal true and group
            // null, so that model is left untouched.
            if (isExternal && group == null) {
                return;
            }
            if (t.GanttModel != group) {
                // Handlers are detached only from a sited model; an external model is replaced
                // without unsubscribing.
                if (!isExternal) {
                    t.GanttModel.ActivitiesChanged -= new ActivitiesChangeEventHandler(GanttModel_ActivitiesChanged);
                    t.GanttModel.ReservationsChanged -= new ReservationsChangeEventHandler(GanttModel_ReservationsChanged);
                    t.GanttModel.ConstraintsChanged -= new ConstraintsChangeEventHandler(GanttModel_ConstraintsChanged);
                    t.GanttModel.ResourcesChanged -= new ResourcesChangeEventHandler(GanttModel_ResourcesChanged);
                }
                // When group is null here the old model was sited, so the table ends up with no
                // model.
                t.GanttModel = group;
                // Each of the four change events redraws the design-time view through the handlers
                // below.
                if (group != null) {
                    t.GanttModel.ActivitiesChanged += new ActivitiesChangeEventHandler(GanttModel_ActivitiesChanged);
                    t.GanttModel.ReservationsChanged += new ReservationsChangeEventHandler(GanttModel_ReservationsChanged);
                    t.GanttModel.ConstraintsChanged += new ConstraintsChangeEventHandler(GanttModel_ConstraintsChanged);
                    t.GanttModel.ResourcesChanged += new ResourcesChangeEventHandler(GanttModel_ResourcesChanged);
                }
            }
        }

        private void GanttModel_ActivitiesChanged(object sender, ActivitiesChangeEventArgs e) {
            UpdateDesignTimeHtml();
        }

        private void GanttModel_ReservationsChanged(object sender, ReservationsChangeEventArgs e) {
            UpdateDesignTimeHtml();
        }

        private void GanttModel_ConstraintsChanged(object sender, ConstraintsChangeEventArgs e) {
            UpdateDesignTimeHtml();
        }

        private void GanttModel_ResourcesChanged(object sender, ResourcesChangeEventArgs e) {
            UpdateDesignTimeHtml();
        }

        public override void Initialize(IComponent component) {
            base.Initialize(component);
            // The base designer must be initialized first so Component and its site are set before
            // the lookup.
            CheckGanttModelReference();
        }

        public override void OnComponentChanged(object sender, ComponentChangedEventArgs e) {
            MemberDescriptor m = e.Member;
            // Only a change to the member named "GanttModel" triggers re-resolution; a null member
            // or any other name goes straight to the base handler.
            if (m != null) {
                String name = m.Name;
                if (name.Equals("GanttModel")) {
                    OnGanttModelChanged();
                }
            }
            base.OnComponentChanged(sender, e);
        }

        public override String GetDesignTimeHtml() {
            // Re-resolving before rendering picks up components added, removed or renamed since
            // the last check.
            CheckGanttModelReference();
            return base.GetDesignTimeHtml();
        }

        protected override void PreFilterProperties(IDictionary properties) {
            base.PreFilterProperties(properties);
            PropertyDescriptor ganttModelProp = (PropertyDescriptor) properties["GanttModel"];
            if (ganttModelProp != null) {
                System.ComponentModel.AttributeCollection attrs = ganttModelProp.Attributes;
                // One extra slot is reserved so every existing attribute is kept and the converter
                // attribute is appended last.
                Attribute[] attrArray = new Attribute[attrs.Count + 1];
                attrs.CopyTo(attrArray, 0);
                attrArray[attrs.Count] = new TypeConverterAttribute(typeof(GanttModelConverter));
                // The new descriptor is declared on the designer type with type String, so the
                // grid edits this designer's binding-expression property instead of the table's
                // IGanttModel object.
                ganttModelProp = TypeDescriptor.CreateProperty(GetType(), "GanttModel", typeof(String), attrArray);
                properties["GanttModel"] = ganttModelProp;
            }
        }
    }
}
