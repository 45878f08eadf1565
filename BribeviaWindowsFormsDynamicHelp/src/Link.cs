/*
 * Holds one help link's data (group, topic id, href, caption and link type) plus a name and a
 * braced GUID id that act as lookup keys in an owning LinkCollection. The collection attaches the
 * link through SetParent and keeps its position current through SetIndex; until then Index is -1
 * and Parent is null. Every setter except Tag calls InvokeItemChange, which raises the parent's
 * ItemChange first and then this link's own Changed event.
 */
using System;
using System.ComponentModel;

namespace Bribevia.Windows.Forms.DynamicHelp {
	[DefaultEvent("Changed"), DefaultProperty("Name")]
	public class Link
	{
		private int mIndex;
		public event EventHandler<LinkCollectionItemChangeEventArgs> Changed;
		
		public Link() : base() {
			mIndex = -1;
			mLinkGroup = "";
			mTopicId = "";
			mCaption = "";
			
			mName = "";
			// Format "B" wraps the GUID digits in braces, so each new link has a distinct key that
			// IndexOfKey can match even while Name is still empty.
			mId = Guid.NewGuid().ToString("B");
		}
		
		/// <summary>
		/// Works only once the link is in a collection: the parent removes it by Id, which
		/// IndexOfKey matches as well as names.
		/// </summary>
		public void Remove() {
			mParent.RemoveByKey(mId);
		}
		
		[Browsable(false)]
		public int Index {
			get {
				return mIndex;
			}
		}
		
		private string mLinkGroup;
		private string mTopicId;
		private string mHref;
		private string mCaption;
		private LinkType mLinkType;
		
		private string mName;
		private string mId;
		private object mTag;
		private LinkCollection mParent;
		
		
		[DefaultValue(typeof(string), "")]
		public string Name {
				get {
					return mName;
				}
				set {
					if (value == null) throw new ArgumentNullException("value");
					// Outside a collection any non-null name is accepted, with no uniqueness check
					// and no change event.
					if (mParent == null) {
						mName = value;
					} else {
						int existing = mParent.IndexOfKey(value);
						// The name passes when no item has it as name or id, or when the match is
						// this link itself, so changing only the case, e.g. "home" to "Home", is
						// allowed.
						if (existing == -1 | existing == mIndex) {
							mName = value;
							this.InvokeItemChange("Name");
						} else {
							throw new ArgumentException(My.Resources.Resources.errorKeyIsNotUnique, "value");
						}
					}
				}
		}
		
		
		[Browsable(false)]
		public string Id {
			get {
				return mId;
			}
		}
		
		
		[Browsable(false)]
		public LinkCollection Parent {
			get {
				return mParent;
			}
		}
		
		
		[Browsable(false), DefaultValue(typeof(object), "Nothing")]
		public object Tag {
				get {
					return mTag;
				}
				set {
					mTag = value;
				}
		}
		
		
		
		protected internal void SetIndex(int index) {
			mIndex = index;
		}
		
		protected internal void SetId(string id) {
			mId = id;
		}
		
		protected internal void SetParent(LinkCollection parent) {
			mParent = parent;
		}
		
		protected internal void InvokeItemChange(string propertyName) {
			
			// A single args object, carrying this link and the property name, is passed to both
			// the parent's and this link's handlers.
			LinkCollectionItemChangeEventArgs e = new LinkCollectionItemChangeEventArgs(this, propertyName);
			
			if (mParent != null) {
				mParent.InvokeItemChange(e);
			}
			
			if (Changed != null) {
				Changed(this, e);
			}
		}
		
		
		public string LinkGroup {
			get {
				return mLinkGroup;
			}
			set {
				mLinkGroup = value;
				this.InvokeItemChange("LinkGroup");
			}
		}
		
		public string TopicId {
			get {
				return mTopicId;
			}
			set {
				mTopicId = value;
				this.InvokeItemChange("TopicId");
			}
		}
		
		public string Href {
			get {
				return mHref;
			}
			set {
				mHref = value;
				this.InvokeItemChange("Href");
			}
		}
		
		public string Caption {
			get {
				return mCaption;
			}
			set {
				mCaption = value;
				this.InvokeItemChange("Caption");
			}
		}
		
		
		public LinkType LinkType {
			get {
				return mLinkType;
			}
			set {
				mLinkType = value;
				this.InvokeItemChange("LinkType");
			}
		}
	}
}
