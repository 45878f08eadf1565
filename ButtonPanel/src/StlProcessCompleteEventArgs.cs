using System;

namespace ButtonPanel
{
	/// <summary>
	/// Sent to each STLProcessCompleteEvent listener once Print has saved the toolpath file. A
	/// listener that records a part summary for the file returns its ID in PartSummaryInfoID;
	/// the panel keeps the last positive one and hands it on when the part is added to the pack.
	/// </summary>
	public class StlProcessCompleteEventArgs : EventArgs
	{
		private string _cmbPath;
		private int _partSummaryInfoID;

		public StlProcessCompleteEventArgs(string cmbPath)
		{
			_cmbPath = cmbPath;
			_partSummaryInfoID = 0;
		}

		public string CmbPath
		{
			get { return _cmbPath; }
		}

		public int PartSummaryInfoID
		{
			get { return _partSummaryInfoID; }
			set { _partSummaryInfoID = value; }
		}
	}
}
