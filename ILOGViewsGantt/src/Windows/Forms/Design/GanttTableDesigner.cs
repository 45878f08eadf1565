/*
 * Gives the GanttTable control a design-time smart-tag panel. The designer builds its action list
 * once and caches it, and the action list puts a "Choose Data Model" entry, tied to its own
 * GanttModel property, before the entries inherited from TreeTableActionList.
 */
namespace ILOG.Views.Gantt.Windows.Forms.Design {
    using System.Windows.Forms.Design;
    using System.ComponentModel;
    using System.ComponentModel.Design;

    using ILOG.Views.Windows.Forms.Design;
	using ILOG.Views.Gantt.Data;
	using ILOG.Views.Windows.Forms;

    class GanttTableDesigner : TreeTableDesigner {

        DesignerActionListCollection actionLists;

        public override DesignerActionListCollection ActionLists {
            get {
                // Created on first access and then reused, so each call returns the same
                // collection.
                if (actionLists == null) {
                    actionLists = new DesignerActionListCollection();
                    actionLists.Add(new GanttTableActionList((GanttTable)this.Control, this));
                }
                return actionLists;
            }
        }
    }

    internal class GanttTableActionList : TreeTableActionList {
        GanttTable chart;

        public GanttTableActionList(GanttTable table, ControlDesigner designer)
            : base(table, designer) {
            this.chart = table;
        }

        public IGanttModel GanttModel {
            get { return chart.GanttModel; }
            set {
                // Assigns through the control's property descriptor instead of setting
                // chart.GanttModel directly.
                PropertyDescriptor p = GetPropertyByName("GanttModel");
                p.SetValue(chart, value);
            }
        }

        public override DesignerActionItemCollection GetSortedActionItems() {
            DesignerActionItemCollection l = base.GetSortedActionItems();
            // Index 0 places this entry first. The member name "GanttModel" must match the
            // property declared above, because the designer binds the entry to it by name.
            l.Insert(0, new DesignerActionPropertyItem("GanttModel", "Choose Data Model",
                "Data", "Sets the Gantt data model displayed by the control"));
            return l;
        }
    }
}
