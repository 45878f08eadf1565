/*
 * A smart-tag panel for a TreeTable in the form designer. GetSortedActionItems lists two method
 * items and five property items by member name, and the designer action framework binds each name
 * to the matching member of this class. The properties read the table directly but write through
 * descriptors from GetPropertyByName. ResetDefaultColumns wraps table.ResetColumns in changing and
 * changed notifications. The table and designer are fixed by the constructor and used by every
 * member.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;

namespace ILOG.Views.Windows.Forms.Design
{
    /// <summary>
    /// The smart tag panel of a <see cref="TreeTable"/>: edit or reset the columns, and switch the
    /// mouse interactions of the table.
    /// </summary>
    internal class TreeTableActionList : DesignerActionList
    {
        TreeTable table;
        /// <summary>
        /// Only EditColumns uses the designer; it passes it to EditorServiceContext.EditValue.
        /// </summary>
        ControlDesigner designer;

        public TreeTableActionList(TreeTable table, ControlDesigner designer)
            : base(table)
        {
            this.table = table;
            this.designer = designer;
        }

        /// <summary>
        /// Gets the property of the table of that name; a wrong name throws at once.
        /// </summary>
        protected PropertyDescriptor GetPropertyByName(string propName)
        {
            PropertyDescriptor pd = TypeDescriptor.GetProperties(table)[propName];
            // A null descriptor means no property of the table has this name, so any setter or
            // ResetDefaultColumns with a misspelt name fails here.
            if (pd == null)
                throw new System.ArgumentException("Matching TreeTable property not found!", propName);
            return pd;
        }

        // The setters go through the property descriptors, so the designer records the changes
        // (undo, serialization).

        public bool CanResizeRows
        {
            get { return table.CanResizeRows; }
            set { GetPropertyByName("CanResizeRows").SetValue(table, value); }
        }

        public bool CanResizeColumns
        {
            get { return table.CanResizeColumns; }
            set { GetPropertyByName("CanResizeColumns").SetValue(table, value); }
        }

        public bool CanMoveColumns
        {
            get { return table.CanMoveColumns; }
            set { GetPropertyByName("CanMoveColumns").SetValue(table, value); }
        }

        public bool RowHeadersVisible
        {
            get { return table.RowHeadersVisible; }
            set { GetPropertyByName("RowHeadersVisible").SetValue(table, value); }
        }

        public bool ReadOnly
        {
            get { return table.ReadOnly; }
            set { GetPropertyByName("ReadOnly").SetValue(table, value); }
        }

        public override DesignerActionItemCollection GetSortedActionItems()
        {
            DesignerActionItemCollection items = new DesignerActionItemCollection();
            // Each item is bound by the name string, so renaming EditColumns or
            // ResetDefaultColumns without changing the string breaks the item; the trailing true
            // also offers the action as a designer verb.
            items.Add(new DesignerActionMethodItem(this, "EditColumns",
                "Edit Columns...", "Appearance", true));
            items.Add(new DesignerActionMethodItem(this, "ResetDefaultColumns",
                "Reset Default Columns", "Appearance", true));
            // Each name must match a public property of this class, here ReadOnly, which forwards
            // to the table through its descriptor.
            items.Add(new DesignerActionPropertyItem("ReadOnly", "Read Only", "Behavior",
                "Disable editing the cells of the table"));
            items.Add(new DesignerActionPropertyItem("RowHeadersVisible", "Show Row Headers", "Appearance",
                "Show the headers at the left of the rows"));
            items.Add(new DesignerActionPropertyItem("CanResizeRows", "Enable Resizing Rows", "Behavior",
                "Enable resizing rows of the table with the mouse pointer"));
            items.Add(new DesignerActionPropertyItem("CanResizeColumns", "Enable Resizing Columns", "Behavior",
                "Enable resizing columns of the table with the mouse pointer"));
            items.Add(new DesignerActionPropertyItem("CanMoveColumns", "Enable Moving Columns", "Behavior",
                "Enable changing the order of columns with the mouse pointer"));
            return items;
        }

        private void EditColumns()
        {
            ILOG.Views.Internal.EditorServiceContext.EditValue(designer, table, "Columns");
        }

        /// <summary>
        /// Puts back the columns the table makes for its model, with change notifications so the
        /// designer records it.
        /// </summary>
        private void ResetDefaultColumns()
        {
            IComponentChangeService changeService =
                (IComponentChangeService)GetService(typeof(IComponentChangeService));
            PropertyDescriptor pd = GetPropertyByName("Columns");
            // When no change service is found, the columns are still reset, but no notifications
            // are raised.
            if (changeService != null)
                changeService.OnComponentChanging(table, pd);
            // Changing is raised before the reset and changed after it, so the designer sees the
            // columns both before and after the change.
            table.ResetColumns();
            if (changeService != null)
                changeService.OnComponentChanged(table, pd, null, null);
        }
    }
}
