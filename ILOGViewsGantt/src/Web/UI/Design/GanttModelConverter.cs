/*
 * Supplies the type converter for the GanttModel designer property by naming IGanttModel as the
 * component type that ObjectReferenceConverter works with.
 */
namespace ILOG.Views.Gantt.Web.UI.Design {
    using System;
    using ILOG.Views.Gantt.Data;
    using ILOG.Views.Internal;

    internal class GanttModelConverter : ObjectReferenceConverter {

        /// <summary>
        /// Its only override: the base class receives typeof(IGanttModel) and does the rest.
        /// </summary>
        protected override Type GetComponentType() {
            return typeof(IGanttModel);
        }

    } // class GanttModelConverter
} // namespace ILOG.Views.Gantt.Web.UI.Design
