using System;
using System.Windows.Forms;

namespace SaveListView
{
	/// <summary>
	/// The layout of a list view kept between sessions: view mode, and the width and display
	/// order of each column. Saved with the control's settings (BinaryFormatter).
	/// </summary>
	[Serializable]
	public class ListViewSettings
	{
		private View _view;
		private int[] _widths;
		private int[] _displayIndices;

		public ListViewSettings()
		{
			_view = View.Details;
			_widths = new int[0];
			_displayIndices = new int[0];
		}

		/// <summary>
		/// Takes the current layout of the list view.
		/// </summary>
		public void SaveFormat(ListView lv)
		{
			_view = lv.View;
			int n = lv.Columns.Count;
			_widths = new int[n];
			_displayIndices = new int[n];
			for (int i = 0; i < n; i++)
			{
				_widths[i] = lv.Columns[i].Width;
				_displayIndices[i] = lv.Columns[i].DisplayIndex;
			}
		}

		/// <summary>
		/// Applies the saved layout. Returns false, changing nothing, when none was saved or it
		/// was saved for a list with another number of columns.
		/// </summary>
		public bool RestoreFormat(ListView lv)
		{
			if (_widths.Length == 0 || _widths.Length != lv.Columns.Count)
			{
				return false;
			}
			lv.View = _view;
			for (int i = 0; i < _widths.Length; i++)
			{
				lv.Columns[i].Width = _widths[i];
			}
			for (int i = 0; i < _displayIndices.Length; i++)
			{
				if (_displayIndices[i] >= 0 && _displayIndices[i] < _displayIndices.Length)
				{
					lv.Columns[i].DisplayIndex = _displayIndices[i];
				}
			}
			return true;
		}
	}
}
