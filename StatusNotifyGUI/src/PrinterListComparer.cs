using System;
using System.Collections;
using System.Windows.Forms;

namespace StatusNotifyGUI
{
	/// <summary>
	/// Sorts the printer rows of StatusNotifyOptions by the text of one column. The direction
	/// flags are kept here, per column, so that each click on a header reverses the last order.
	/// The list starts sorted by name ascending, so NameAscending starts true and the first click
	/// on Name sorts descending; Type and Location start false so their first click sorts
	/// ascending.
	/// </summary>
	public class PrinterListComparer : IComparer
	{
		public static bool NameAscending = true;
		public static bool TypeAscending = false;
		public static bool LocationAscending = false;

		private int _col;
		private bool _asc;

		public PrinterListComparer(int col, bool asc)
		{
			_col = col;
			_asc = asc;
		}

		public int Compare(object x, object y)
		{
			ListViewItem a = (ListViewItem)x;
			ListViewItem b = (ListViewItem)y;
			string sa = (_col < a.SubItems.Count) ? a.SubItems[_col].Text : "";
			string sb = (_col < b.SubItems.Count) ? b.SubItems[_col].Text : "";
			int result = String.Compare(sa, sb, StringComparison.CurrentCultureIgnoreCase);
			return _asc ? result : -result;
		}
	}
}
