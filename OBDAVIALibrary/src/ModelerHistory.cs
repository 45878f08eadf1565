/*
 * Holds one history row read from the database through a SafeDataReader. Objects come only from
 * the two factories: one asks the data portal to create a child, the other builds from a reader
 * row. Reader-built objects are marked child and old, so CSLA treats them as existing rows owned
 * by a parent list.
 */
using System;
using Csla;
using Csla.Data;

namespace OBDAVIA.Library
{
	/// <summary>
	/// One entry of a modeler's status history.
	/// </summary>
	[Serializable()]
	public class ModelerHistory : BusinessBase<ModelerHistory>
	{
		private int modelerHistoryID;
		private string modelerName;
		private int jobID;
		private string queueID = string.Empty;
		private string status;
		private DateTime startTime;
		private DateTime endTime;
		private DateTime changed;
		/// <summary>
		/// Fixed at eight bytes because the reader copies exactly that many.
		/// </summary>
		private byte[] timestamp = new byte[8];

		/// <summary>
		/// CSLA uses this value to tell objects apart, so two histories with the same
		/// ModelerHistoryID are treated as the same object.
		/// </summary>
		protected override object GetIdValue()
		{
			return modelerHistoryID;
		}

		public int ModelerHistoryID
		{
			get { return modelerHistoryID; }
			set { modelerHistoryID = value; }
		}

		public string ModelerName
		{
			get { return modelerName; }
			set { modelerName = value; }
		}

		public int JobID
		{
			get { return jobID; }
			set { jobID = value; }
		}

		public string QueueID
		{
			get { return queueID; }
			set { queueID = value; }
		}

		public string Status
		{
			get { return status; }
			set { status = value; }
		}

		public DateTime StartTime
		{
			get { return startTime; }
			set { startTime = value; }
		}

		public DateTime EndTime
		{
			get { return endTime; }
			set { endTime = value; }
		}

		public DateTime Changed
		{
			get { return changed; }
			set { changed = value; }
		}

		internal static ModelerHistory GetModelerHistory()
		{
			// Goes through the data portal's child-create path, unlike the reader overload, which
			// calls the constructor directly.
			return DataPortal.CreateChild<ModelerHistory>();
		}

		internal static ModelerHistory GetModelerHistory(SafeDataReader dr)
		{
			return new ModelerHistory(dr);
		}

		/// <summary>
		/// Private, so callers must use the factory methods.
		/// </summary>
		private ModelerHistory()
		{
		}

		/// <summary>
		/// Column names must match the query that feeds this reader. Only the first 8 bytes of the
		/// timestamp column are copied.
		/// </summary>
		private ModelerHistory(SafeDataReader dr)
		{
			modelerHistoryID = dr.GetInt32("ModelerHistoryID");
			modelerName = dr.GetString("ModelerName");
			jobID = dr.GetInt32("JobID");
			queueID = dr.GetString("QueueID");
			status = dr.GetString("Status");
			startTime = dr.GetDateTime("StartTime");
			endTime = dr.GetDateTime("EndTime");
			changed = dr.GetDateTime("Changed");
			dr.GetBytes("ModelerHistoryLastModified", 0, timestamp, 0, 8);
			// MarkAsChild means the object is saved through its parent rather than on its own.
			MarkAsChild();
			// MarkOld clears the new and dirty state, so a row that was just loaded is not treated
			// as a new insert.
			MarkOld();
		}
	}
}
