/*
 * Specializes the Gantt sheet designer for schedule sheets by supplying
 * ResourceRowControllerConverter in two places: the designer reports it for the RowController
 * property in the property grid, and CreateActionList builds a ResourceSheetActionList whose
 * RowController carries the same converter in the smart-tag panel. Storing the row controller and
 * reconnecting it stay in the base classes.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.Design.WebControls;
using System.Web.UI.WebControls;
using ILOG.Views.Internal;
using ILOG.Views.Gantt.Windows.Forms;

namespace ILOG.Views.Gantt.Web.UI.Design
{
    internal class ScheduleSheetDesigner : GanttSheetDesigner
    {
        protected override Type GetRowControllerConverterType()
        {
            return typeof(ResourceRowControllerConverter);
        }

        public override GanttSheetActionList CreateActionList()
        {
            return new ResourceSheetActionList((GanttSheet)Component, this);
        }
    }

    internal class ResourceSheetActionList : GanttSheetActionList
    {
        public ResourceSheetActionList(GanttSheet ctrl, GanttSheetDesigner designer)
            : base(ctrl, designer)
        {
        }

        /// <summary>
        /// Overridden only to put this converter attribute on the smart-tag item; get and set pass
        /// straight to the base.
        /// </summary>
        [
        TypeConverterAttribute(typeof(ResourceRowControllerConverter))
        ]
        public override string RowController
        {
            get
            {
                return base.RowController;
            }
            set
            {
                base.RowController = value;
            }
        }
    }
}
