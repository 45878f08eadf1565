/*
 * A list of HelpContext items keyed case-insensitively by either Name or Id, which raises events
 * when items are added, inserted, removed, cleared or changed. Each stored item gets a
 * back-reference to the collection through SetParent and its position through SetIndex. Insert and
 * RemoveAt renumber every item with CalculateIndexes, and IndexOfKey returns those stored indexes
 * as list positions. Add and Insert refuse a name that already matches an existing name or id, and
 * exceptions on the main paths are recorded with ProjectData.SetProjectError and then rethrown.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using Microsoft.VisualBasic.CompilerServices;

namespace Bribevia.Windows.Forms.DynamicHelp
{
	[DefaultEvent("ItemChange"), DefaultProperty("Item")]
	public class HelpContextCollection : CollectionBase
	{
		
		public event System.EventHandler<HelpContextCollectionItemEventArgs> ItemAdd;
		
		public event System.EventHandler<HelpContextCollectionItemEventArgs> ItemInsert;
		
		public event System.EventHandler<HelpContextCollectionItemEventArgs> ItemRemove;
		
		public event System.EventHandler<HelpContextCollectionItemEventArgs> ItemsClear;
		
		public event System.EventHandler<HelpContextCollectionItemChangeEventArgs> ItemChange;
		public HelpContextCollection()
		{
		}
		public HelpContext Add()
		{
			var item = new HelpContext();
			Add(item);
			return item;
		}
		public HelpContext Add(string name)
		{
			HelpContext item = new HelpContext();
			item.Name = name;
			Add(item);
			return item;
		}
        /// <summary>
        /// Returns the new position; parent and index are set before ItemAdd fires, so handlers see
        /// the final state. Example: adding to a two-item collection sets Index to 2 and returns 2.
        /// </summary>
        public int Add(HelpContext item)
        {
			if ( item == null)
				throw new System.ArgumentNullException("item");
			int retval;
			// check for unique key
			int aIndex = IndexOfKey(item.Name);
			// An empty name makes IndexOfKey return -1, so any number of unnamed contexts can be
			// added.
			if (aIndex != -1)
			{
				throw new System.ArgumentException(My.Resources.Resources.errorKeyIsNotUnique, "item");
			}
			try
			{
                InnerList.Add(item);
				item.SetParent(this);
                item.SetIndex(InnerList.Count - 1);
				InvokeItemAdd(new HelpContextCollectionItemEventArgs(item));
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
		/// Stops at the first non-HelpContext element or duplicate key; the items added before that
		/// point stay in the collection.
		/// </summary>
		public void AddRange(ICollection value)
		{
			if ( value == null)
				throw new System.ArgumentNullException("value");
			foreach ( object item in value)
			{
				if (item is HelpContext)
				{
					try
					{
                        Add((HelpContext)item);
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
		/// An out-of-range index makes InnerList.Insert throw before the item's parent is set.
		/// Example: inserting X at 0 into [A, B] renumbers them X=0, A=1, B=2.
		/// </summary>
		public void Insert(int index, HelpContext item)
		{
			if ( item == null)
				throw new System.ArgumentNullException("item");
			// check for unique key
			if (IndexOfKey(item.Name) != -1)
				throw new System.ArgumentException(My.Resources.Resources.errorKeyIsNotUnique, "item");
			try
			{
                InnerList.Insert(index, item);
				item.SetParent(this);
                CalculateIndexes();
				InvokeItemInsert(new HelpContextCollectionItemEventArgs(item));
			}
			catch ( Exception ex)
			{
				ProjectData.SetProjectError(ex);
				throw;
			}
		}
		/// <summary>
		/// The item is looked up by position and then removed by reference; the items after it move
		/// down one place when CalculateIndexes renumbers them.
		/// </summary>
		public void RemoveAt(int index)
		{
            try
            {
                var item = ((HelpContext)InnerList[index]);
                InnerList.Remove(item);
                CalculateIndexes();
                InvokeItemRemove(new HelpContextCollectionItemEventArgs(item));
            }
			catch ( Exception ex)
			{
				ProjectData.SetProjectError(ex);
				throw;
			}
		}
		public bool RemoveByKey(string key)
		{
			if ( key == null)
				throw new System.ArgumentNullException("key");
			int aIndex = IndexOfKey(key);
			// Returns false when no item's name or id matches the key.
			if (aIndex >= 0 && aIndex <= (Count - 1))
			{
				RemoveAt(aIndex);
				return true;
			}
			return false;
		}
		/// <summary>
		/// ItemsClear fires with a null Item, because no single item applies.
		/// </summary>
		public void Clear()
		{
			try
			{
				InnerList.Clear();
				InvokeItemsClear(new HelpContextCollectionItemEventArgs(null));
			}
			catch ( Exception ex)
			{
				ProjectData.SetProjectError(ex);
				throw;
			}
		}
		public HelpContext this[int index]
		{
			get
			{
				try
				{
					return (HelpContext) InnerList[index];
				}
				catch ( Exception ex)
				{
					ProjectData.SetProjectError(ex);
					throw;
				}
			}
		}
		/// <summary>
		/// An unknown key throws KeyNotFoundException rather than returning null.
		/// </summary>
		public HelpContext this[string key]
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
				return (HelpContext) InnerList[aIndex];
			}
		}
		public bool ContainsKey(string key)
		{
			return IndexOfKey(key) != -1;
		}
		/// <summary>
		/// Null or empty keys give -1. Otherwise the key is lowercased and compared ordinally with
		/// each item's lowercased Name and then its Id; the first match returns its stored Index,
		/// which is only right while the indexes are current.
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
			foreach ( HelpContext item in InnerList)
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
		/// The handler is copied to a local, so a subscriber leaving between the null check and the
		/// call cannot cause a null invocation.
		/// </summary>
		protected internal void InvokeItemAdd(HelpContextCollectionItemEventArgs e)
		{
            var handler = ItemAdd;
			if (handler != null) handler(this, e);
		}
		protected internal void InvokeItemRemove(HelpContextCollectionItemEventArgs e)
		{
            var handler = ItemRemove;
			if (handler != null) handler(this, e);
		}
		protected internal void InvokeItemsClear(HelpContextCollectionItemEventArgs e)
		{
            var handler = ItemsClear;
			if (handler != null) handler(this, e);
		}
		protected internal void InvokeItemChange(HelpContextCollectionItemChangeEventArgs e)
		{
			var handler = ItemChange;
			if (handler != null) handler(this, e);
		}
		protected internal void InvokeItemInsert(HelpContextCollectionItemEventArgs e)
		{
            var handler = ItemInsert;
			if (handler != null) handler(this, e);
		}
		/// <summary>
		/// Numbers the items 0, 1, 2, … in list order, so each item's Index matches its position.
		/// </summary>
		protected void CalculateIndexes()
		{
			int aIndex = 0;
			foreach ( HelpContext item in InnerList)
				item.SetIndex(aIndex++);
		}
	}
}
