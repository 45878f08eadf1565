/*
 * Design-time base for web time controls: it keeps the control's TimeLine pointed at the component
 * named by the TimeLine binding, and redraws the design view when the control reports a timeline
 * change. The name is stored as a data binding expression and resolved in CheckTimeLineReference
 * through the site container. It is resolved again on Initialize, on edits, on component-change
 * notices and on each GetDesignTimeHtml call. Initialize subscribes to TimeLineChanged and Dispose
 * unsubscribes.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Collections;

namespace ILOG.Views.Gantt.Web.UI.Design {
    // ==================================================================
    // Class TimeControlDesigner
    // ------------------------------------------------------------------
    // Designer for time controls.
    // ==================================================================
    internal class TimeControlDesigner : ControlDesigner {
        /// <summary>
        /// Design-time HTML is produced only once loading is complete.
        /// </summary>
        public TimeControlDesigner() {
            SetViewFlags(ViewFlags.DesignTimeHtmlRequiresLoadComplete,
                true);
        }

        public String TimeLine {
            get {
                DataBinding db = DataBindings["TimeLine"];
                if (db != null)
                    return db.Expression;
                return string.Empty;
            }
            set {
                // The previous name is kept so that, if applying the new one throws, it can be
                // assigned back through this same setter before the exception is rethrown.
                string oldValue = TimeLine;
                if (value == null || value.Length == 0)
                    DataBindings.Remove("TimeLine");
                else {
                    DataBinding db = DataBindings["TimeLine"];
                    if (db == null)
                        db = new DataBinding("TimeLine", typeof(ITimeLine), value);
                    else
                        db.Expression = value;
                    DataBindings.Add(db);
                }

                try {
                    OnTimeLineChanged();
                    OnBindingsCollectionChanged("TimeLine");
                } catch (Exception) {
                    TimeLine = oldValue;
                    throw;
                }
            }
        }


        internal void OnTimeLineChanged() {
            CheckTimeLineReference();
        }

        internal void CheckTimeLineReference() {
            string referenceName = TimeLine;
            TimeControl control = Component as TimeControl;
            // An empty name, or a component that is not an ITimeLine, resolves to null.
            ITimeLine reference = (referenceName == null || referenceName.Length == 0) ? null :
            Component.Site.Container.Components[referenceName]
            as ITimeLine;
            // If the control reports that FirstVisibleTime should be serialized and no named
            // timeline resolves, its current timeline is left alone. Otherwise any differing
            // reference, null included, replaces it.
            bool runTime = control.ShouldSerializeFirstVisibleTime();
            if (runTime && reference == null)
                return;
            if (control.TimeLine != reference)
                control.TimeLine = reference;
        }

        private void TimeLine_TimeLineChanged(object sender, TimeLineChangeEventArgs e) {
            UpdateDesignTimeHtml();
        }

        public override void Initialize(IComponent component) {
            base.Initialize(component);

            TimeControl control = component as TimeControl;
            // An inner control still in its initialization phase is ended here, before the
            // timeline is resolved and the handler is attached.
            if (control.InnerControl.IsInitializing)
                control.InnerControl.EndInit();
            CheckTimeLineReference();

            control.TimeLineChanged +=
                new TimeLineChangeEventHandler(TimeLine_TimeLineChanged);
        }


        protected override void Dispose(bool disposing) {
            if (disposing) {
                TimeControl control = Component as TimeControl;
                // Removing a freshly created delegate works because delegate equality compares
                // target and method, so it matches the one added in Initialize.
                control.TimeLineChanged -=
                    new TimeLineChangeEventHandler(TimeLine_TimeLineChanged);
            }
            base.Dispose(disposing);
        }

        public override void OnComponentChanged(
            object sender, ComponentChangedEventArgs e) {
            if (e.Member != null) {
                string memberName = e.Member.Name;
                if (memberName.Equals("TimeLine"))
                    OnTimeLineChanged();
            }

            base.OnComponentChanged(sender, e);
        }

        public override String GetDesignTimeHtml() {
            CheckTimeLineReference();
            return base.GetDesignTimeHtml();
        }

        /// <summary>
        /// TimeLine is replaced by the designer's string property of the same name, with the
        /// original attributes plus a TimeLineConverter, so the grid edits the timeline component's
        /// name.
        /// </summary>
        protected override void PreFilterProperties(IDictionary properties) {
            base.PreFilterProperties(properties);
            PropertyDescriptor property = (PropertyDescriptor)
                properties["TimeLine"];
            if (property != null) {
                System.ComponentModel.AttributeCollection attributes =
                    property.Attributes;
                Attribute[] newAttrs = new Attribute[attributes.Count + 1];

                attributes.CopyTo(newAttrs, 0);
                newAttrs[attributes.Count] = new
                    TypeConverterAttribute(typeof(TimeLineConverter));
                property =
                    TypeDescriptor.CreateProperty(GetType(),
                        "TimeLine", typeof(string), newAttrs);
                properties["TimeLine"] = property;
            }
        }
    }
}
