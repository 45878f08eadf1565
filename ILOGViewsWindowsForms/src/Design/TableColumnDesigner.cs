using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;

using ILOG.Views.Internal;

namespace ILOG.Views.Windows.Forms.Design {
	/// <summary>
	/// Excessive inheritance is accepted because the behaviour comes from the base designer.
	/// </summary>
	[
	SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")
	]
	internal class TableColumnDesigner : FilterCutCopyPasteDeleteDesigner {

		/// <summary>
		/// Initializes a new instance of the TableColumnDesigner class.
		/// </summary>
		public TableColumnDesigner(){
		}

	}
}
