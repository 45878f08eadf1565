/*
 * Stable top-down merge sort that sorts an ArrayList or array in place through IList with a
 * caller-supplied IComparer. Each Sort call allocates one scratch array the size of the list, and
 * every recursion level shares it but touches only its own index range.
 */
using global::System;
using global::System.Collections;

namespace ILOG.Views.Internal
{
	internal class MergeSort
	{
		private Object[] tempArray;
		private IList array;
		private IComparer comparer;

		private MergeSort(IList array, IComparer comparer) {
			this.comparer = comparer;
			this.array = array;
			this.tempArray = new Object[array.Count];
		}
		
		/// <summary>
		/// An empty list gives right = −1, so the instance Sort returns at once.
		/// </summary>
		public static void Sort(ArrayList array, IComparer comparer) {
			MergeSort ms = new MergeSort(array, comparer);
			ms.Sort(0, array.Count - 1);
			ms.tempArray = null;
			ms.comparer = null;
		}

		public static void Sort(Array array, IComparer comparer) {
			MergeSort ms = new MergeSort(array, comparer);
			ms.Sort(0, array.Length - 1);
			ms.tempArray = null;
			ms.comparer = null;
		}

		/// <summary>
		/// Sorts the inclusive range left..right. Taking from the left half on ties (&lt;= 0) keeps
		/// equal elements in their original order. Leftover right-half items are not copied because
		/// they already sit in place. For example, with halves 0..3 and 4..7, if the left half runs
		/// out when rigthArrayIndex is 6, temp holds merged items 0..5 and positions 6..7 already
		/// hold the largest right-half items.
		/// </summary>
		protected void Sort(int left, int right) {
			if (left < right) {
				int middle = (left + right)/2;
				this.Sort(left, middle);
				this.Sort(middle + 1, right);

				int currentTempIndex = left;
				int leftArrayIndex   = left;
				int rigthArrayIndex  = middle + 1;
 
				while (leftArrayIndex <= middle && rigthArrayIndex <= right) {
					if (comparer.Compare(array[leftArrayIndex], array[rigthArrayIndex]) <= 0)
						tempArray[currentTempIndex++] = array[leftArrayIndex++];
					else
						tempArray[currentTempIndex++] = array[rigthArrayIndex++];
				}
				
				while (leftArrayIndex <= middle)
					tempArray[currentTempIndex++] = array[leftArrayIndex++];

				for (currentTempIndex = left; currentTempIndex < rigthArrayIndex; currentTempIndex++)
					array[currentTempIndex] = tempArray[currentTempIndex];
			}
		}
	}
}
