using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;

namespace ILOG.Views.Gantt.Windows.Forms
{
    /// <summary>
    /// A custom ControlDesigner for <see cref="ILOG.Views.Gantt.Windows.Forms.TimeScale"/>.
    /// </summary>
    /// <remarks>
    /// This designer is generally not intended to be used on its own. 
    /// Rather it should be used as a base class for creating a custom designer 
    /// for as designer for a user scale class that extends <see cref="ILOG.Views.Gantt.Windows.Forms.TimeScale"/>.
    /// <para>
    /// Designer assocaited components (<see cref="System.ComponentModel.Design.ComponentDesigner.AssociatedComponents"/>)
    /// are used so that when the 
    /// timescale is selected in the Visual Studio Property Grid Toolbox, all
    /// the rows in its <see cref="TimeScale.Rows"/> collection
    /// will also be selectable in the Property Grid Toolbox.
    /// </para>
    /// </remarks>
    internal class TimeScaleDesigner : ControlDesigner
    {
        /// <summary>
        /// Overridden to display the rows contained in TimeScale.Rows in the Property Grid Toolbox.
        /// </summary>
        public override ICollection AssociatedComponents
        {
            get
            {
                TimeScale ts = this.Control as TimeScale;
                if (ts != null)
                {
                    // Returning the Rows collection lets each row be selected in the Property Grid
                    // along with the timescale.
                    return ts.Rows;
                }
                else
                {
                    // Falls back to the base list when the designed control is not a TimeScale.
                    return base.AssociatedComponents;
                }
            }
        }
    }

    /// <summary>
    /// CollectionEditor for TimeScaleRowCollection.
    /// </summary>
    internal class TimeScaleRowCollectionEditor : CollectionEditor
    {
        /// <summary>
        /// The type passed in is the collection type being edited, and it is handed on unchanged to
        /// CollectionEditor.
        /// </summary>
        public TimeScaleRowCollectionEditor(Type type) : base(type) { }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            TimeScaleRowCollection c = value as TimeScaleRowCollection;
            // The editor opens only when rows are hand-managed; under any other RowPolicy the
            // timescale owns its rows, so editing is refused before the dialog appears. A null
            // collection or one not attached to a TimeScale skips the check.
            if (c != null && c.TimeScale != null && c.TimeScale.RowPolicy != TimeScaleRowPolicy.Manual)
            {
                throw new NotSupportedException("Cannot modify rows of a TimeScale if RowPolicy is not Manual.");
            }
            return base.EditValue(context, provider, value);
        }
    }
}
