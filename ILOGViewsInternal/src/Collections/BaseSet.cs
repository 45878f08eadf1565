/*
 * Implements a set of objects on top of a dictionary passed in by a subclass. Each element is
 * stored as both key and value, so membership uses the dictionary's key lookup and enumeration
 * walks its values. Null is stored under a private sentinel key. A running sum of key hash codes
 * is updated on every add and remove, so GetHashCode needs no scan. Equals compares counts first
 * and then checks that each element of the other set is present here.
 */
using global::System;

namespace ILOG.Views.Internal.Collections
{
	using global::System.ComponentModel;
	using global::System.Collections;

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal abstract class BaseSet : ICollection
	{
		/// <summary>
		/// Stands in for null as a key, because Hashtable and SortedList reject null keys. The
		/// value stored with it is still null, so enumeration and CopyTo yield null for that
		/// element.
		/// </summary>
		private static readonly Object _NullKey = new Object();

        IDictionary _dictionary;
        /// <summary>
        /// Sum of the key hash codes of the current elements. Addition does not depend on order, so
        /// two sets holding the same keys get the same value.
        /// </summary>
        int _hashCode = 0;

        protected BaseSet(IDictionary dictionary) {
        	_dictionary = dictionary;
        }

        internal IDictionary Dictionary => _dictionary;

        public int Count => _dictionary.Count;

        /// <summary>
        /// When the element, or null, is already present, returns false and leaves both the
        /// dictionary and the hash sum unchanged.
        /// </summary>
        public bool Add(Object v) {
			Object key = (v == null) ? _NullKey : v;
            if (! _dictionary.Contains(key)) {
                _dictionary.Add(key, v);
                _hashCode += key.GetHashCode();
                return true;
            }
            return false;

        }

        public void Remove(Object v) {
            Object key = (v == null) ? _NullKey :  v;
			if (_dictionary.Contains(key)) {
				_dictionary.Remove(key);
				// Subtracts the same key hash that Add added, which keeps the sum in step with the
				// contents.
				_hashCode -= key.GetHashCode();
			}
        }

        public void Clear() {
			_hashCode = 0;
			_dictionary.Clear();
		}

        public bool Contains(Object v) {
			Object k = (v == null) ? _NullKey : v;
            return _dictionary.Contains(k);
        }

        public IEnumerator GetEnumerator() => _dictionary.Values.GetEnumerator();

        public override int GetHashCode() => _hashCode;

        public bool IsSynchronized => false;

        public Object SyncRoot => this;

        public void CopyTo(Array array, int index) => _dictionary.Values.CopyTo(array, index);

        public override bool Equals(Object that) {
			// A matching count plus each of the other set's elements being found here means both
			// sets hold the same elements, since neither holds duplicates.
			if (that is BaseSet && Count == ((BaseSet) that).Count) {
				IEnumerator thatIterator = ((BaseSet) that).GetEnumerator();
				try {
					while (thatIterator.MoveNext()) {
						Object o = thatIterator.Current;
						if (!Contains(o))
							return false;
					}

					return true;
				}
				finally {
					IDisposable d = thatIterator as IDisposable;
					if (d != null)
						d.Dispose();
				}
			}
			return false;
		}
    }
}
