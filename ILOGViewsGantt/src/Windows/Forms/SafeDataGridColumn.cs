/*
 * A text-box column style whose reading and writing of row values only forwards to
 * DataGridTextBoxColumn; the overrides add no logic of their own, and the class carries a
 * ReflectionPermission assertion declared on it.
 */
using System.Windows.Forms;
using System.Security.Permissions;

namespace ILOG.Views.Gantt.Windows.Forms {
    // Custom subclass of DataGridTextBoxColumn to avoid
    // security issues using .NET 1.0 on Windows 2000.
    [
    ReflectionPermission(SecurityAction.Assert, Unrestricted = true)
    ]
    class SafeDataGridColumn : DataGridTextBoxColumn {

        protected override object GetColumnValueAtRow(
            CurrencyManager source, int rowNum) {
            return base.GetColumnValueAtRow(source, rowNum);
        }

        protected override void SetColumnValueAtRow(
            CurrencyManager source, int rowNum, object value) {
            base.SetColumnValueAtRow(source, rowNum, value);
        }

    }

}
