/*
 * Backs the set with a Hashtable, so lookups go by hash and enumeration order is unspecified. The
 * copy constructor and Clone wrap a shallow clone of the source's table, so both sets share
 * element objects but not storage.
 */
using global::System;

namespace ILOG.Views.Internal.Collections
{
	using global::System.ComponentModel;
	using global::System.Collections;

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class HashSet : BaseSet, ICloneable
	{
		public HashSet()
			: base(new Hashtable()) {
		}

		public HashSet(int initialCapacity)
			: base(new Hashtable(initialCapacity)) {
		}

		public HashSet(int initialCapacity, float loadFactor)
			: base(new Hashtable(initialCapacity, loadFactor)) {
		}

		public HashSet(HashSet source)
			: base((IDictionary)((Hashtable) source.Dictionary).Clone()) {
		}

		public Object Clone() => new HashSet(this);
	}
}
