/*
 * Keeps an ordered list of AttributeValue items keyed by name, rejecting an item whose name
 * matches an existing one without regard to case. Add, Insert, RemoveAt and Clear change the inner
 * list and then raise the matching event, while items report their own edits back through
 * InvokeItemChange. Each item stores its own position, which IndexOfKey returns directly, so
 * operations that move items renumber them with CalculateIndexes, and Add sets the appended item's
 * index. The string indexer, RemoveByKey and ContainsKey all go through IndexOfKey.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace Bribevia.Windows.Forms.DynamicHelp
{
    [DefaultProperty("Item")]
    [DefaultEvent("ItemChange")]
    public class AttributeValueCollection : CollectionBase
    {
        public event EventHandler<AttributeValueCollectionItemEventArgs> ItemAdd;

        public event EventHandler<AttributeValueCollectionItemEventArgs> ItemInsert;

        public event EventHandler<AttributeValueCollectionItemEventArgs> ItemRemove;

        public event EventHandler<AttributeValueCollectionItemEventArgs> ItemsClear;

        public event EventHandler<AttributeValueCollectionItemChangeEventArgs> ItemChange;

        public AttributeValueCollection()
        {
        }

        public AttributeValue Add()
        {
            AttributeValue anAttributeValue = new AttributeValue();
            this.Add(anAttributeValue);
            return anAttributeValue;
        }

        /// <summary>
        /// Name is assigned before the item has a parent, so it is not checked here;
        /// Add(AttributeValue) does the check and throws ArgumentException for a name already in
        /// use.
        /// </summary>
        public AttributeValue Add(string name, string value)
        {
            AttributeValue anAttributeValue = new AttributeValue();
            anAttributeValue.Name = name;
            anAttributeValue.Value = value;
            this.Add(anAttributeValue);
            return anAttributeValue;
        }

        public AttributeValue Add(string name)
        {
            AttributeValue anAttributeValue = new AttributeValue();
            anAttributeValue.Name = name;
            this.Add(anAttributeValue);
            return anAttributeValue;
        }

        /// <summary>
        /// Empty names never match in IndexOfKey, so any number of unnamed items can be added. The
        /// new item's index is the old count: with two items present it gets 2.
        /// </summary>
        public int Add(AttributeValue item)
        {
            int i;
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (this.IndexOfKey(item.Name) != -1)
            {
                throw new ArgumentException(My.Resources.Resources.errorKeyIsNotUnique, "item");
            }
            try
            {
                // Parent and index are set only after the list insert succeeds, so ItemAdd
                // handlers see the item already in place.
                this.InnerList.Add(item);
                item.SetParent(this);
                item.SetIndex(this.InnerList.Count - 1);
                this.InvokeItemAdd(new AttributeValueCollectionItemEventArgs(item));
                i = item.Index;
            }
            catch (Exception)
            {
                throw;
            }
            return i;
        }

        /// <summary>
        /// Items are added one at a time. A non-AttributeValue entry or a duplicate name stops the
        /// loop with an exception, and the items added before it stay in the collection.
        /// </summary>
        public void AddRange(ICollection value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            foreach (object item in value)
            {
                if (item is AttributeValue)
                {
                    try
                    {
                        this.Add((AttributeValue)item);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
                else
                {
                    throw new InvalidCastException();
                }
            }
        }

        public void Insert(int index, AttributeValue item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (this.IndexOfKey(item.Name) != -1)
            {
                throw new ArgumentException(My.Resources.Resources.errorKeyIsNotUnique, "item");
            }
            try
            {
                this.InnerList.Insert(index, item);
                item.SetParent(this);
                // Every item from the insert point on moves down by one, so the whole list is
                // renumbered: inserting x at 0 into [a, b] gives x 0, a 1, b 2.
                this.CalculateIndexes();
                this.InvokeItemInsert(new AttributeValueCollectionItemEventArgs(item));
            }
            catch (Exception)
            {
                throw;
            }
        }

        public new void RemoveAt(int index)
        {
            try
            {
                AttributeValue anAttributeValue = (AttributeValue)this.InnerList[index];
                // Renumbering keeps the stored indexes equal to positions: removing index 0 from
                // [a, b, c] leaves b at 0 and c at 1.
                this.InnerList.Remove(anAttributeValue);
                this.CalculateIndexes();
                this.InvokeItemRemove(new AttributeValueCollectionItemEventArgs(anAttributeValue));
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns false when the key matches no item's name or id. A null key throws instead.
        /// </summary>
        public bool RemoveByKey(string key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            int index = this.IndexOfKey(key);
            if ((index >= 0) & (index <= (this.Count - 1)))
            {
                this.RemoveAt(index);
                return true;
            }
            return false;
        }

        public new void Clear()
        {
            try
            {
                // ItemsClear is raised with a null Item because no single item is involved.
                this.InnerList.Clear();
                this.InvokeItemsClear(new AttributeValueCollectionItemEventArgs(null));
            }
            catch (Exception)
            {
                throw;
            }
        }

        public AttributeValue this[int index]
        {
            get
            {
                try
                {
                    return (AttributeValue)this.InnerList[index];
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// A missing key raises KeyNotFoundException, whereas the integer indexer throws the list's
        /// out-of-range error.
        /// </summary>
        public AttributeValue this[string key]
        {
            get
            {
                if (key == null)
                {
                    throw new ArgumentNullException("key");
                }
                int index = this.IndexOfKey(key);
                if (index == -1)
                {
                    throw new KeyNotFoundException();
                }
                return (AttributeValue)this.InnerList[index];
            }
        }

        /// <summary>
        /// Null and empty keys give false because IndexOfKey returns -1 for them.
        /// </summary>
        public bool ContainsKey(string key)
        {
            return !(this.IndexOfKey(key) == -1);
        }

        public int IndexOfKey(string key)
        {
            if (key == null)
            {
                return -1;
            }
            if (key.Length == 0)
            {
                return -1;
            }
            // The key and each item's Name and Id are lower-cased with the invariant culture, so
            // "Size", "SIZE" and "size" find the same item, and an item's Id text matches as well
            // as its name.
            key = key.ToLower(CultureInfo.InvariantCulture);
            foreach (AttributeValue anAttributeValue in this.InnerList)
            {
                if ((anAttributeValue.Name.ToLower(CultureInfo.InvariantCulture) == key) | (anAttributeValue.Id.ToLower(CultureInfo.InvariantCulture) == key))
                {
                    // The stored Index is returned, not a loop counter, so the result is only
                    // right while every stored index matches its position.
                    return anAttributeValue.Index;
                }
            }
            return -1;
        }

        protected internal void InvokeItemAdd(AttributeValueCollectionItemEventArgs e)
        {
            EventHandler<AttributeValueCollectionItemEventArgs> handler = ItemAdd;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected internal void InvokeItemRemove(AttributeValueCollectionItemEventArgs e)
        {
            EventHandler<AttributeValueCollectionItemEventArgs> handler = ItemRemove;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected internal void InvokeItemsClear(AttributeValueCollectionItemEventArgs e)
        {
            EventHandler<AttributeValueCollectionItemEventArgs> handler = ItemsClear;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Called by an item's InvokeItemChange before that item raises its own Changed event.
        /// </summary>
        protected internal void InvokeItemChange(AttributeValueCollectionItemChangeEventArgs e)
        {
            EventHandler<AttributeValueCollectionItemChangeEventArgs> handler = ItemChange;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected internal void InvokeItemInsert(AttributeValueCollectionItemEventArgs e)
        {
            EventHandler<AttributeValueCollectionItemEventArgs> handler = ItemInsert;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Assigns 0, 1, 2 and so on in list order; i is incremented first, so each item gets i -
        /// 1.
        /// </summary>
        protected void CalculateIndexes()
        {
            int i = 0;
            foreach (AttributeValue anAttributeValue in this.InnerList)
            {
                i += 1;
                anAttributeValue.SetIndex(i - 1);
            }
        }
    }
}
