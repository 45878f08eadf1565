using System;
using System.Collections;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace PrinterSelect
{
	/// <summary>
	/// Orders the rows of the printer list by one column, in the given direction. Volume and
	/// duration columns are compared by their value; text that holds no number sorts first.
	/// </summary>
	public class ListViewItemComparer : IComparer
	{
		private static readonly Regex _number = new Regex(@"[-+]?\d+(?:[.,]\d+)?");
		private static readonly Regex _duration = new Regex(@"^\s*(\d+)(?::(\d+))?(?::(\d+))?");

		private int _col;
		private SortOrder _order;
		private NumType _numType;

		public ListViewItemComparer(int col, SortOrder order, NumType numType)
		{
			_col = col;
			_order = order;
			_numType = numType;
		}

		public int Compare(object x, object y)
		{
			string sx = CellText((ListViewItem)x);
			string sy = CellText((ListViewItem)y);
			int result;
			switch (_numType)
			{
				case NumType.Volume:
					result = VolumeOf(sx).CompareTo(VolumeOf(sy));
					break;
				case NumType.Duration:
					result = MinutesOf(sx).CompareTo(MinutesOf(sy));
					break;
				default:
					result = String.Compare(sx, sy, StringComparison.CurrentCultureIgnoreCase);
					break;
			}
			return (_order == SortOrder.Descending) ? -result : result;
		}

		private string CellText(ListViewItem lvi)
		{
			return (_col < lvi.SubItems.Count) ? lvi.SubItems[_col].Text : "";
		}

		/// <summary>
		/// The first number of the text, read with either decimal mark; -1 for none.
		/// </summary>
		private static double VolumeOf(string s)
		{
			Match m = _number.Match(s);
			if (!m.Success)
			{
				return -1.0;
			}
			return Double.Parse(m.Value.Replace(',', '.'), CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// "h:mm" or "h:mm:ss" (anything after it ignored) in minutes; -1 for none.
		/// </summary>
		private static int MinutesOf(string s)
		{
			Match m = _duration.Match(s);
			if (!m.Success)
			{
				return -1;
			}
			int first = Int32.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
			if (!m.Groups[2].Success)
			{
				return first;
			}
			return (first * 60) + Int32.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture);
		}
	}
}
