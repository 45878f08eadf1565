/*
 * Keeps an ordered list of Link items that can be found by position or, ignoring case, by each
 * item's Name or Id. Add, Insert and the remove methods attach items, keep each item's Index equal
 * to its list position, and then raise ItemAdd, ItemInsert, ItemRemove or ItemsClear. Edits to
 * item properties reach listeners through ItemChange, which each Link raises via its parent.
 * IndexOfKey is the one lookup path and returns the stored Index, so it relies on those indexes
 * being current.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Bribevia.Windows.Forms.DynamicHelp {
	[DefaultEvent("ItemChange"), DefaultProperty("Item")]
	public class LinkCollection : CollectionBase
	{
		public event EventHandler<LinkCollectionItemEventArgs> ItemAdd;
		public event EventHandler<LinkCollectionItemEventArgs> ItemInsert;
		public event EventHandler<LinkCollectionItemEventArgs> ItemRemove;
		public event EventHandler<LinkCollectionItemEventArgs> ItemsClear;
		public event EventHandler<LinkCollectionItemChangeEventArgs> ItemChange;
		
		public LinkCollection() {
		}
		
		public Link Add() {
			Link item = new Link();
			this.Add(item);
			return item;
		}
		
		public Link Add(string name) {
			Link item = new Link();
			// The name is set while the item has no parent, so the setter skips its check and
			// Add(Link) tests uniqueness instead.
			item.Name = name;
			this.Add(item);
			return item;
		}
		
		public int Add(Link item) {
			if (item == null) throw new ArgumentNullException("item");
			
			// An empty name yields -1 here, so any number of unnamed links can be added, while a
			// name equal to another item's name or Id is refused.
			int existing = IndexOfKey(item.Name);
			
			if (existing != -1) {
				throw new ArgumentException(My.Resources.Resources.errorKeyIsNotUnique, "item");
			}
			
			int retval;
			
			try {
				InnerList.Add(item);
				item.SetParent(this);
				// An appended item's position is Count - 1, e.g. the third item gets index 2, so
				// no renumbering is needed.
				item.SetIndex(InnerList.Count - 1);
				this.InvokeItemAdd(new LinkCollectionItemEventArgs(item));
				retval = item.Index;
			} catch {
				throw;
			}
			return retval;
		}
		
		/// <summary>
		/// Adds in enumeration order; a non-Link element raises InvalidCastException and a
		/// duplicate name raises ArgumentException, with the items before it already added.
		/// </summary>
		public void AddRange(ICollection value) {
			if (value == null) throw new ArgumentNullException("value");
			object o;
			IEnumerator enumerator = value.GetEnumerator();
			while ((enumerator.MoveNext())) {
				o = enumerator.Current;
				if (o is Link) {
					try {
						this.Add((Link) o);
					} catch {
						throw;
					}
				} else {
					throw new InvalidCastException();
				}
			}
		}
		
		public void Insert(int index, Link item) {
			if (item == null) throw new ArgumentNullException("item");
			if (IndexOfKey(item.Name) != -1) {
				throw new ArgumentException(My.Resources.Resources.errorKeyIsNotUnique, "item");
			}
			try {
				InnerList.Insert(index, item);
				item.SetParent(this);
				// Inserting shifts every later item, so all indexes are recomputed before
				// listeners see the event.
				this.CalculateIndexes();
				this.InvokeItemInsert(new LinkCollectionItemEventArgs(item));
			} catch {
				throw;
			}
		}
		
		public void RemoveAt(int index) {
			try {
				Link item = (Link) InnerList[index];
				InnerList.Remove(item);
				// Removal shifts later items down one place, so indexes are renumbered before
				// ItemRemove is raised.
				this.CalculateIndexes();
				this.InvokeItemRemove(new LinkCollectionItemEventArgs(item));
			} catch {
				throw;
			}
		}
		
		public bool RemoveByKey(string key) {
			if (key == null) throw new ArgumentNullException("key");
			
			int index = IndexOfKey(key);
			
			// Only a found index reaches RemoveAt; an unknown key returns false instead of
			// throwing.
			if (index >= 0 & index <= Count - 1) {
				this.RemoveAt(index);
				return true;
			}
			return false;
		}
		
		public void Clear() {
			try {
				InnerList.Clear();
				// ItemsClear carries a null Item because no single link is involved.
				this.InvokeItemsClear(new LinkCollectionItemEventArgs(null));
			} catch {
				throw;
			}
		}
		
		public Link this[int index] {
			get {
				try {
					return (Link) InnerList[index];
				} catch {
					throw;
				}
			}
		}
		
		public Link this[string key] {
			get {
				if (key == null) throw new ArgumentNullException("key");
				
				int index = IndexOfKey(key);
				
				if (index == -1) {
					throw new KeyNotFoundException();
				}
				
				return (Link) InnerList[index];
			}
		}
		
		public bool ContainsKey(string key) {
			return !(IndexOfKey(key) == -1);
		}
		
		public int IndexOfKey(string key) {
			if (key == null) return -1;
			if (key.Length == 0) return -1;
			
			// Both sides are lowered with the invariant culture, so matching does not depend on
			// the current locale.
			key = key.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			
			IEnumerator enumerator = InnerList.GetEnumerator();
			while ((enumerator.MoveNext())) {
				Link item = (Link) (enumerator.Current);
				if (item.Name.ToLower(System.Globalization.CultureInfo.InvariantCulture) == key | item.Id.ToLower(System.Globalization.CultureInfo.InvariantCulture) == key) {
					// Returns the item's stored Index, not a loop counter; the two agree only
					// while Add and CalculateIndexes keep them in step.
					return item.Index;
				}
			}
			return -1;
		}
		
		protected internal void InvokeItemAdd(LinkCollectionItemEventArgs e) {
			if (ItemAdd != null) {
				ItemAdd(this, e);
			}
		}
		
		protected internal void InvokeItemRemove(LinkCollectionItemEventArgs e) {
			if (ItemRemove != null) {
				ItemRemove(this, e);
			}
		}
		
		protected internal void InvokeItemsClear(LinkCollectionItemEventArgs e) {
			if (ItemsClear != null) {
				ItemsClear(this, e);
			}
		}
		
		protected internal void InvokeItemChange(LinkCollectionItemChangeEventArgs e) {
			if (ItemChange != null) {
				ItemChange(this, e);
			}
		}
		
		protected internal void InvokeItemInsert(LinkCollectionItemEventArgs e) {
			if (ItemInsert != null) {
				ItemInsert(this, e);
			}
		}
		
		/// <summary>
		/// Numbers items from 0 in list order: qq counts each visited item, so items A, B, C get 0,
		/// 1, 2.
		/// </summary>
		protected void CalculateIndexes() {
			int qq = 0;
			Link item;
			IEnumerator enumerator = InnerList.GetEnumerator();
			while ((enumerator.MoveNext())) {
				item = (Link) (enumerator.Current);
				qq +=  1;
				item.SetIndex(qq - 1);
			}
		}
	}
}
