/*
 * A named keyword that can belong to one KeywordCollection. It receives a brace-formatted GUID as
 * its Id when created, and the collection sets its Index and Parent. Renaming a keyword inside a
 * collection is checked against the names and ids already there, and a successful rename notifies
 * the collection's ItemChange and then the keyword's own Changed event.
 */
using System.ComponentModel;
using Bribevia.Windows.Forms.DynamicHelp.My.Resources;

namespace Bribevia.Windows.Forms.DynamicHelp
{
    
	[DefaultProperty("Name"), DefaultEvent("Changed")]
	public class Keyword
	{
		
		private int mIndex;
		private string mName;
		private string mId;
	    private object mTag;
		private KeywordCollection mParent;
		
		public event System.EventHandler<KeywordCollectionItemChangeEventArgs> Changed;
		public Keyword()
		{
			mIndex = -1;
            mName = "";
            mId = System.Guid.NewGuid().ToString("B");
		}
        /// <summary>
        /// Works only after the keyword has been added to a collection, because mParent is null
        /// until then.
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
        [DefaultValue("")]
        public string Name
		{
			get
			{
				return mName;
			}
			set
			{
				if ( value == null)
					throw new System.ArgumentNullException("value");
				// A keyword outside any collection can take any non-null name, and no change event
				// is raised.
				if (mParent == null)
				{
					this.mName = value;
				}
				else
				{
				int aIndex = mParent.IndexOfKey(value);
				// Matching its own index lets a keyword be renamed to a different casing of its
				// current name without counting as a duplicate. Example: "Print" to "PRINT".
				if (aIndex == -1 || aIndex == mIndex)
				{
                    this.mName = value;
					InvokeItemChange("Name");
				}
				else
				{
					throw new System.ArgumentException(Resources.errorKeyIsNotUnique, "value");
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
        public KeywordCollection Parent
		{
			get
			{
				return mParent;
			}
		}
        [Browsable(false), DefaultValue(null)]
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
        protected internal void SetParent(KeywordCollection parent)
		{
			mParent = parent;
		}
        /// <summary>
        /// The parent collection is notified first, then the keyword's own subscribers, all with
        /// the same event object.
        /// </summary>
        protected internal void InvokeItemChange(string propertyName)
		{
            KeywordCollectionItemChangeEventArgs aArgs = new KeywordCollectionItemChangeEventArgs(this, propertyName);
			if (mParent != null)
				mParent.InvokeItemChange(aArgs);
			var handler = Changed;
			if (handler != null) handler(this, aArgs);
		}
	}
}
