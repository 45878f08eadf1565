/*
 * Wraps String.Split and removes empty entries in two passes. The first counts the empties; with
 * none, the split array is returned as is, and otherwise the non-empty parts are copied into an
 * exactly sized array. Example: "a,,b," split on ',' gives "a", "", "b", "" and then "a", "b".
 */
using global::System;

namespace ILOG.Views.Internal
{
	using global::System.ComponentModel;

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class StringUtil
	{
		StringUtil() {
		}

		/// <summary>
		/// Only zero-length parts are dropped, so a part holding just spaces, such as " ", is kept.
		/// </summary>
		public static String[] Split(String s, params char[] delimiters) {
			String[] array = s.Split(delimiters);
			// first pass counts empty strings
			int emptyCount = 0;
			for (int i = 0; i < array.Length; i++) {
				if (array[i].Length == 0)
					emptyCount++;
			}
			if (emptyCount == 0)
				return array;
			String[] result = new String[array.Length - emptyCount];
			// second pass copies the relevant items
			int j = 0;
			for (int i = 0; i < array.Length; i++) {
				if (array[i].Length > 0)
					result[j++] = array[i];
			}
			return result;
		}
	}
}
