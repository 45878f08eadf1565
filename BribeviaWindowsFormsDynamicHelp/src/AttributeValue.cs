/*
 * A named string value that can stand alone or live inside an AttributeValueCollection, which
 * gives it its parent, position and id through the protected internal setters. Once it is in a
 * collection, renaming goes through the collection's key lookup so names stay unique. Every change
 * to Name while it has a parent, and every change to Value, is reported first through the
 * collection's ItemChange event and then through the item's own Changed event. Index stays -1
 * until the item is added.
 */
using System;
using System.ComponentModel;

namespace Bribevia.Windows.Forms.DynamicHelp
{
    [DefaultProperty("Name")]
    [DefaultEvent("Changed")]
    public class AttributeValue
    {
        /// <summary>
        /// Position in the parent's list, kept in step by the collection because its IndexOfKey
        /// returns this stored value instead of counting.
        /// </summary>
        private int mIndex;
        private string mName;
        private string mId;
        private string mValue;
        private object mTag;
        private AttributeValueCollection mParent;

        public event EventHandler<AttributeValueCollectionItemChangeEventArgs> Changed;

        public AttributeValue()
        {
            mIndex = -1;
            mName = "";
            // Braced GUID text, which the collection's key lookup matches as well as Name.
            mId = Guid.NewGuid().ToString("B");
            mValue = "";
        }

        /// <summary>
        /// Only valid once the item has been added to a collection, since nothing else sets the
        /// parent.
        /// </summary>
        public void Remove()
        {
            mParent.RemoveByKey(mId);
        }

        [Browsable(false)]
        public int Index
        {
            get
            {
                return mIndex;
            }
        }

        [DefaultValue(typeof(string), "")]
        public string Name
        {
            get
            {
                return mName;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                if (mParent == null)
                {
                    mName = value;
                }
                else
                {
                    // IndexOfKey matches without regard to case, so a hit at this item's own index
                    // is accepted: renaming "Color" to "color" finds itself and succeeds, while a
                    // name held by another item throws.
                    int i = mParent.IndexOfKey(value);
                    if ((i == -1) | (i == mIndex))
                    {
                        mName = value;
                        this.InvokeItemChange("Name");
                    }
                    else
                    {
                        throw new ArgumentException(My.Resources.Resources.errorKeyIsNotUnique, "value");
                    }
                }
            }
        }

        [Browsable(false)]
        public string Id
        {
            get
            {
                return mId;
            }
        }

        [Browsable(false)]
        public AttributeValueCollection Parent
        {
            get
            {
                return mParent;
            }
        }

        [DefaultValue(typeof(object), "Nothing")]
        [Browsable(false)]
        public object Tag
        {
            get
            {
                return mTag;
            }
            set
            {
                mTag = value;
            }
        }

        protected internal void SetIndex(int index)
        {
            mIndex = index;
        }

        protected internal void SetId(string id)
        {
            mId = id;
        }

        protected internal void SetParent(AttributeValueCollection parent)
        {
            mParent = parent;
        }

        /// <summary>
        /// Collection handlers run before the item's own Changed handlers, and both receive the
        /// same event arguments.
        /// </summary>
        protected internal void InvokeItemChange(string propertyName)
        {
            AttributeValueCollectionItemChangeEventArgs e = new AttributeValueCollectionItemChangeEventArgs(this, propertyName);
            if (mParent != null)
            {
                mParent.InvokeItemChange(e);
            }
            EventHandler<AttributeValueCollectionItemChangeEventArgs> handler = Changed;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public string Value
        {
            get
            {
                return mValue;
            }
            set
            {
                mValue = value;
                this.InvokeItemChange("Value");
            }
        }
    }
}
