/*
 * Keeps an ordered list of LinkGroup items reachable by position or, ignoring case, by each
 * group's Name or Id. Adding, inserting and removing attach groups, keep each group's Index equal
 * to its list position, and then raise ItemAdd, ItemInsert, ItemRemove or ItemsClear. Groups
 * report their own property edits through ItemChange via their parent reference. IndexOfKey drives
 * every key lookup and uniqueness test and returns the stored Index, so it depends on those
 * indexes staying in step with the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Bribevia.Windows.Forms.DynamicHelp {
	[DefaultEvent("ItemChange"), DefaultProperty("Item")]
	public class LinkGroupCollection : CollectionBase
	{
		public event EventHandler<LinkGroupCollectionItemEventArgs> ItemAdd;
		public event EventHandler<LinkGroupCollectionItemEventArgs> ItemInsert;
		public event EventHandler<LinkGroupCollectionItemEventArgs> ItemRemove;
		public event EventHandler<LinkGroupCollectionItemEventArgs> ItemsClear;
		public event EventHandler<LinkGroupCollectionItemChangeEventArgs> ItemChange;
		
		public LinkGroupCollection() {
		}
		
		public LinkGroup Add() {
			LinkGroup item = new LinkGroup();
			this.Add(item);
			return item;
		}
		
		public LinkGroup Add(string name) {
			LinkGroup item = new LinkGroup();
			// Set while the group has no parent, so the name is only checked once Add(LinkGroup)
			// runs.
			item.Name = name;
			this.Add(item);
			return item;
		}
		
		public int Add(LinkGroup item) {
			if (item == null) throw new ArgumentNullException("item");
			
			// Empty names give -1, so many unnamed groups may coexist, but a name matching any
			// group's name or Id is rejected.
			int existing = IndexOfKey(item.Name);
			
			if (existing != -1) {
				throw new ArgumentException(My.Resources.Resources.errorKeyIsNotUnique, "item");
			}
			
			int retval;
			
			try {
				InnerList.Add(item);
				item.SetParent(this);
				// The appended group sits at Count - 1, e.g. index 0 in an empty collection, so
				// other groups keep their indexes.
				item.SetIndex(InnerList.Count - 1);
				this.InvokeItemAdd(new LinkGroupCollectionItemEventArgs(item));
				retval = item.Index;
			} catch {
				throw;
			}
			return retval;
		}
		
		/// <summary>
		/// Adds one element at a time; a non-LinkGroup raises InvalidCastException and a duplicate
		/// name raises ArgumentException, leaving the earlier elements added.
		/// </summary>
		public void AddRange(ICollection value) {
			if (value == null) throw new ArgumentNullException("value");
			object o;
			IEnumerator enumerator = value.GetEnumerator();
			while ((enumerator.MoveNext())) {
				o = enumerator.Current;
				if (o is LinkGroup) {
					try {
						this.Add((LinkGroup) o);
					} catch {
						throw;
					}
				} else {
					throw new InvalidCastException();
				}
			}
		}
		
		public void Insert(int index, LinkGroup item) {
			if (item == null) throw new ArgumentNullException("item");
			if (IndexOfKey(item.Name) != -1) {
				throw new ArgumentException(My.Resources.Resources.errorKeyIsNotUnique, "item");
			}
			try {
				InnerList.Insert(index, item);
				item.SetParent(this);
				// Groups after the insertion point move up one, so all indexes are renumbered
				// before ItemInsert fires.
				this.CalculateIndexes();
				this.InvokeItemInsert(new LinkGroupCollectionItemEventArgs(item));
			} catch {
				throw;
			}
		}
		
		public void RemoveAt(int index) {
			try {
				LinkGroup item = (LinkGroup) InnerList[index];
				InnerList.Remove(item);
				// Later groups move down one, so indexes are renumbered before ItemRemove fires.
				this.CalculateIndexes();
				this.InvokeItemRemove(new LinkGroupCollectionItemEventArgs(item));
			} catch {
				throw;
			}
		}
		
		public bool RemoveByKey(string key) {
			if (key == null) throw new ArgumentNullException("key");
			
			int index = IndexOfKey(key);
			
			// An unknown key gives -1, fails this test and returns false rather than throwing.
			if (index >= 0 & index <= Count - 1) {
				this.RemoveAt(index);
				return true;
			}
			return false;
		}
		
		public void Clear() {
			try {
				InnerList.Clear();
				// No single group is involved, so the event's Item is null.
				this.InvokeItemsClear(new LinkGroupCollectionItemEventArgs(null));
			} catch {
				throw;
			}
		}
		
		public LinkGroup this[int index] {
			get {
				try {
					return (LinkGroup) InnerList[index];
				} catch {
					throw;
				}
			}
		}
		
		public LinkGroup this[string key] {
			get {
				if (key == null) throw new ArgumentNullException("key");
				
				int index = IndexOfKey(key);
				
				if (index == -1) {
					throw new KeyNotFoundException();
				}
				
				return (LinkGroup) InnerList[index];
			}
		}
		
		public bool ContainsKey(string key) {
			return !(IndexOfKey(key) == -1);
		}
		
		public int IndexOfKey(string key) {
			if (key == null) return -1;
			if (key.Length == 0) return -1;
			
			// Lowered with the invariant culture on both sides, so case-insensitive matching is
			// the same in every locale.
			key = key.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			
			IEnumerator enumerator = InnerList.GetEnumerator();
			while ((enumerator.MoveNext())) {
				LinkGroup item = (LinkGroup) (enumerator.Current);
				if (item.Name.ToLower(System.Globalization.CultureInfo.InvariantCulture) == key | item.Id.ToLower(System.Globalization.CultureInfo.InvariantCulture) == key) {
					// The stored Index is returned, which matches the list position only because
					// Add and CalculateIndexes keep it updated.
					return item.Index;
				}
			}
			return -1;
		}
		
		protected internal void InvokeItemAdd(LinkGroupCollectionItemEventArgs e) {
			if (ItemAdd != null) {
				ItemAdd(this, e);
			}
		}
		
		protected internal void InvokeItemRemove(LinkGroupCollectionItemEventArgs e) {
			if (ItemRemove != null) {
				ItemRemove(this, e);
			}
		}
		
		protected internal void InvokeItemsClear(LinkGroupCollectionItemEventArgs e) {
			if (ItemsClear != null) {
				ItemsClear(this, e);
			}
		}
		
		protected internal void InvokeItemChange(LinkGroupCollectionItemChangeEventArgs e) {
			if (ItemChange != null) {
				ItemChange(this, e);
			}
		}
		
		protected internal void InvokeItemInsert(LinkGroupCollectionItemEventArgs e) {
			if (ItemInsert != null) {
				ItemInsert(this, e);
			}
		}
		
		/// <summary>
		/// Walks the list in order and gives each group its zero-based position: with four groups,
		/// qq runs 1 to 4 and the indexes become 0 to 3.
		/// </summary>
		protected void CalculateIndexes() {
			int qq = 0;
			LinkGroup item;
			IEnumerator enumerator = InnerList.GetEnumerator();
			while ((enumerator.MoveNext())) {
				item = (LinkGroup) (enumerator.Current);
				qq +=  1;
				item.SetIndex(qq - 1);
			}
		}
	}
}
