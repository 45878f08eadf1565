namespace ILOG.Views.Gantt.Windows.Forms.Design {
    using System.Collections;
    using System.Windows.Forms.Design;

    // Designer for TimeScrollBar
    internal class TimeScrollBarDesigner : ControlDesigner {
        // Constructs a TimeScrollBarDesigner
        public TimeScrollBarDesigner()
            : base() {
        }


        // Filters the specified events
        // Hide the Scroll and ValueChanged property.
        protected override void PostFilterEvents(IDictionary properties) {
            // These events belong to the base scroll bar and are hidden in the designer.
            properties.Remove("Scroll");
            properties.Remove("ValueChanged");
            base.PostFilterEvents(properties);
        }

        // Filters the specified properties
        // Hide the LargeChange, SmallChange, Minimum, Maximum and Value properties.
        protected override void PostFilterProperties(IDictionary properties) {
            // The range and position are hidden because this control sets them itself and they are
            // not meant to be set at design time.
            properties.Remove("LargeChange");
            properties.Remove("SmallChange");
            properties.Remove("Minimum");
            properties.Remove("Maximum");
            properties.Remove("Value");
            base.PostFilterProperties(properties);
        }
    }
}
