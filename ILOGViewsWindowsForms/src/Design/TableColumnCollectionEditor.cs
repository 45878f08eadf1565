using System;
using System.ComponentModel.Design;

namespace ILOG.Views.Windows.Forms.Design
{
    /// <summary>
    /// Collection editor of the columns of a table: adds plain columns, tree columns and image
    /// columns.
    /// </summary>
    internal class TableColumnCollectionEditor : CollectionEditor
    {
        public TableColumnCollectionEditor(Type type)
            : base(type)
        {
        }

        protected override Type CreateCollectionItemType()
        {
            return typeof(TableColumn);
        }

        protected override Type[] CreateNewItemTypes()
        {
            return new Type[] { typeof(TableColumn), typeof(TreeColumn), typeof(ImageTableColumn) };
        }
    }
}
