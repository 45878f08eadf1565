using System.Collections;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;

namespace ILOG.Views.Windows.Forms.Design
{
    /// <summary>
    /// Designer of the <see cref="TreeTable"/>: a smart tag panel to edit the columns and the
    /// behaviour of the table, and the sited columns copied and deleted with the table.
    /// </summary>
    internal class TreeTableDesigner : ControlDesigner
    {
        DesignerActionListCollection actionLists;

        public TreeTableDesigner()
        {
        }

        /// <summary>
        /// The table handles the mouse and its painting itself, so these events are hidden.
        /// </summary>
        protected override void PostFilterEvents(IDictionary events)
        {
            base.PostFilterEvents(events);
            events.Remove("Click");
            events.Remove("Paint");
            events.Remove("DoubleClick");
        }

        /// <summary>
        /// The columns that have a site go with the table when it is copied or deleted.
        /// </summary>
        public override ICollection AssociatedComponents
        {
            get
            {
                ArrayList list = new ArrayList();
                ICollection baseComponents = base.AssociatedComponents;
                if (baseComponents != null)
                    list.InsertRange(0, baseComponents);
                foreach (TableColumn column in ((TreeTable)Control).Columns)
                {
                    if (column.Site != null)
                        list.Add(column);
                }
                return list;
            }
        }

        public override DesignerActionListCollection ActionLists
        {
            get
            {
                if (actionLists == null)
                {
                    actionLists = new DesignerActionListCollection();
                    actionLists.Add(new TreeTableActionList((TreeTable)Control, this));
                }
                return actionLists;
            }
        }
    }
}
