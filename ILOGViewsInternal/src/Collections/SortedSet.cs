/*
 * Backs the set with a SortedList, so enumeration yields elements in key order. That order comes
 * from the supplied comparer or, when none is given, from each key's IComparable implementation.
 * Copying clones the source's SortedList, which keeps its comparer and shares the element objects.
 */
using global::System;

namespace ILOG.Views.Internal.Collections
{
	using global::System.ComponentModel;
	using global::System.Collections;

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class SortedSet : BaseSet, ICloneable
	{
		public SortedSet()
			: base(new SortedList()) {
		}

		public SortedSet(IComparer comparer)
			: base(new SortedList(comparer)) {
		}

		public SortedSet(int initialCapacity)
			: base(new SortedList(initialCapacity)) {
		}

		public SortedSet(IComparer comparer, int initialCapacity)
			: base(new SortedList(comparer, initialCapacity)) {
		}

		public SortedSet(SortedSet source)
			: base((IDictionary)((SortedList) source.Dictionary).Clone()) {
		}

		public Object Clone() => new SortedSet(this);
	}
}
