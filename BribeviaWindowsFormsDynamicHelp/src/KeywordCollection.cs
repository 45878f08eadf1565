/*
 * A list of Keyword items keyed case-insensitively by either Name or Id, with events for add,
 * insert, remove, clear and property change. Stored keywords are given this collection as Parent
 * and their list position as Index. Insert and RemoveAt renumber the whole list so those indexes
 * stay equal to positions, which IndexOfKey relies on. Adds and inserts reject a name already used
 * as any item's name or id, and exceptions are recorded with ProjectData.SetProjectError and
 * rethrown.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using Microsoft.VisualBasic.CompilerServices;
using Bribevia.Windows.Forms.DynamicHelp.My.Resources;

namespace Bribevia.Windows.Forms.DynamicHelp
{
	
	[DefaultEvent("ItemChange"), DefaultProperty("Item")]
	public class KeywordCollection : CollectionBase
	{
		
        public event System.EventHandler<KeywordCollectionItemEventArgs> ItemAdd;

        public event System.EventHandler<KeywordCollectionItemEventArgs> ItemInsert;

        public event System.EventHandler<KeywordCollectionItemEventArgs> ItemRemove;

        public event System.EventHandler<KeywordCollectionItemEventArgs> ItemsClear;

        public event System.EventHandler<KeywordCollectionItemChangeEventArgs> ItemChange;
		public KeywordCollection()
		{
		}
		public Keyword Add()
		{
			Keyword item = new Keyword();
			Add(item);
			return item;
		}
		public Keyword Add(string name)
		{
			Keyword item = new Keyword();
			item.Name = name;
			Add(item);
			return item;
		}
        /// <summary>
        /// The key check runs before anything is stored, so a rejected keyword leaves the list and
        /// its own Parent unchanged. Example: with three keywords present, the new one gets Index 3
        /// and 3 is returned.
        /// </summary>
        public int Add(Keyword item)
        {
			if ( item == null)
				throw new System.ArgumentNullException("item");
			int retval;
			// check for unique key
			int aIndex = IndexOfKey(item.Name);
			if (aIndex != -1)
			{
				throw new System.ArgumentException(Resources.errorKeyIsNotUnique, "item");
			}
			try
			{
                InnerList.Add(item);
				item.SetParent(this);
                item.SetIndex(InnerList.Count - 1);
				InvokeItemAdd(new KeywordCollectionItemEventArgs(item));
                retval = item.Index;
			}
			catch ( Exception ex)
			{
				ProjectData.SetProjectError(ex);
				throw;
			}
			return retval;
		}
		/// <summary>
		/// Each element must be a Keyword; the first bad element or duplicate throws, and earlier
		/// elements remain added.
		/// </summary>
		public void AddRange(ICollection value)
		{
			if ( value == null)
				throw new System.ArgumentNullException("value");
			foreach ( object item in value)
			{
				if (item is Keyword)
				{
					try
					{
                        Add((Keyword)item);
					}
					catch ( Exception ex)
					{
						ProjectData.SetProjectError(ex);
						throw;
					}
				}
				else
				{
					throw new InvalidCastException();
				}
			}
		}
		/// <summary>
		/// Inserting shifts later keywords up by one. Example: inserting K at 1 into [A, B] gives
		/// A=0, K=1, B=2 after renumbering.
		/// </summary>
		public void Insert(int index, Keyword item)
		{
			if ( item == null)
				throw new System.ArgumentNullException("item");
			// check for unique key
			if (IndexOfKey(item.Name) != -1)
				throw new System.ArgumentException(Resources.errorKeyIsNotUnique, "item");
			try
			{
				InnerList.Insert(index, item);
				item.SetParent(this);
                CalculateIndexes();
				InvokeItemInsert(new KeywordCollectionItemEventArgs(item));
			}
			catch ( Exception ex)
			{
				ProjectData.SetProjectError(ex);
				throw;
			}
		}
		/// <summary>
		/// ItemRemove fires after renumbering, so handlers see the remaining keywords already at
		/// their new indexes.
		/// </summary>
		public void RemoveAt(int index)
		{
			try
			{
                Keyword ky = (Keyword)InnerList[index];
                InnerList.Remove(ky);
				CalculateIndexes();
                InvokeItemRemove(new KeywordCollectionItemEventArgs(ky));
			}
			catch ( Exception ex)
			{
				ProjectData.SetProjectError(ex);
				throw;
			}
		}
		/// <summary>
		/// Returns true only when a keyword's name or id matched and it was removed.
		/// </summary>
		public bool RemoveByKey(string key)
		{
			if ( key == null)
				throw new System.ArgumentNullException("key");
			int aIndex = IndexOfKey(key);
			if (aIndex >= 0 && aIndex <= (Count - 1))
			{
				RemoveAt(aIndex);
				return true;
			}
			return false;
		}
		/// <summary>
		/// ItemsClear carries a null Item.
		/// </summary>
		public void Clear()
		{
			try
			{
				InnerList.Clear();
				InvokeItemsClear(new KeywordCollectionItemEventArgs(null));
			}
			catch ( Exception ex)
			{
				ProjectData.SetProjectError(ex);
				throw;
			}
		}
        public Keyword this[int index]
		{
			get
			{
				try
				{
					return (Keyword) InnerList[index];
				}
				catch ( Exception ex)
				{
					ProjectData.SetProjectError(ex);
					throw;
				}
			}
		}
		public Keyword this[string key]
		{
			get
			{
				if ( key == null)
					throw new System.ArgumentNullException("key");
				// determine the index from the specified column key
				int aIndex = IndexOfKey(key);
				if (aIndex == -1)
					throw new KeyNotFoundException();
				// return the specified item from the collection
				return (Keyword) InnerList[aIndex];
			}
		}
        public bool ContainsKey(string key)
		{
			return IndexOfKey(key) != -1;
		}
        /// <summary>
        /// Null or empty keys give -1. Matching is case-insensitive through lowercasing on both
        /// sides, it checks the Name before the Id, and it returns the first matching keyword's
        /// stored Index.
        /// </summary>
        public int IndexOfKey(string key)
		{
			int retval;
			if ( key == null)
				return -1;
			// check for nothing or empty string
			if (key.Length == 0)
				return -1;
			// make the string lowercase
			key = key.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			// loop through all items and check the keys
			foreach ( Keyword item in InnerList)
			{
				if (Operators.CompareString(item.Name.ToLower(System.Globalization.CultureInfo.InvariantCulture), key, false) == 0 || Operators.CompareString(item.Id.ToLower(System.Globalization.CultureInfo.InvariantCulture), key, false) == 0)
				{
					retval = item.Index;
					return retval;
				}
			}
			return -1;
		}
        /// <summary>
        /// Each Invoke method reads its event into a local first, so the null check and the call
        /// use the same handler list.
        /// </summary>
        protected internal void InvokeItemAdd(KeywordCollectionItemEventArgs e)
		{
			var handler = ItemAdd;
			if (handler != null) handler(this, e);
		}
        protected internal void InvokeItemRemove(KeywordCollectionItemEventArgs e)
		{
            var handler = ItemRemove;
			if (handler != null) handler(this, e);
		}
        protected internal void InvokeItemsClear(KeywordCollectionItemEventArgs e)
		{
            var handler = ItemsClear;
			if (handler != null) handler(this, e);
		}
        protected internal void InvokeItemChange(KeywordCollectionItemChangeEventArgs e)
		{
            var handler = ItemChange;
			if (handler != null) handler(this, e);
		}
        protected internal void InvokeItemInsert(KeywordCollectionItemEventArgs e)
		{
			var handler = ItemInsert;
			if (handler != null) handler(this, e);
		}
        /// <summary>
        /// Rewrites every keyword's Index to its position, starting at 0.
        /// </summary>
        protected void CalculateIndexes()
		{
			int aIndex = 0;
			foreach ( Keyword item in InnerList)
                item.SetIndex(aIndex++);
		}
	}
}
