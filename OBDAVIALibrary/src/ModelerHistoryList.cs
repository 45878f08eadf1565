/*
 * Builds a list of ModelerHistory items, either empty or with one item for each row left in a
 * SafeDataReader; the constructors are private, so callers go through the two static factories.
 */
using System;
using Csla;
using Csla.Data;

namespace OBDAVIA.Library
{
	[Serializable()]
	public class ModelerHistoryList : BusinessBindingListBase<ModelerHistoryList, ModelerHistory>
	{
		public static ModelerHistoryList GetModelerHistoryList()
		{
			return new ModelerHistoryList();
		}

		public static ModelerHistoryList GetModelerHistoryList(SafeDataReader dr)
		{
			return new ModelerHistoryList(dr);
		}

		private ModelerHistoryList(SafeDataReader dr)
		{
			// Reads the reader to its end and does not close it.
			while (dr.Read())
			{
				this.Add(ModelerHistory.GetModelerHistory(dr));
			}
		}

		private ModelerHistoryList()
		{
		}
	}
}
