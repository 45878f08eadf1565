/*
 * Holds one link group's glyph and priority plus a name and a braced GUID id used as keys in an
 * owning LinkGroupCollection, which sets Parent and Index. Glyph, Priority and in-collection Name
 * edits call InvokeItemChange, raising the collection's ItemChange before the group's own Changed
 * event. Load fills the fields straight from an XML element, so it skips the name uniqueness check
 * and raises no events.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace Bribevia.Windows.Forms.DynamicHelp {
	[DefaultEvent("Changed"), DefaultProperty("Name")]
	public class LinkGroup
	{
		private int mIndex;
		public event EventHandler<LinkGroupCollectionItemChangeEventArgs> Changed;
		
		public LinkGroup() : base() {
			mIndex = -1;
			mGlyph = "";
			
			mName = "";
			mId = Guid.NewGuid().ToString("B");
		}
		
		/// <summary>
		/// Needs the group to be in a collection: the parent removes it by Id, which IndexOfKey
		/// matches alongside names.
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
		
		private string mGlyph;
		private int mPriority;
		
		private string mName;
		private string mId;
		private object mTag;
		private LinkGroupCollection mParent;
		
		
		[DefaultValue(typeof(string), "")]
		public string Name {
				get {
					return mName;
				}
				set {
					if (value == null) throw new ArgumentNullException("value");
					// With no parent any non-null name is taken, unchecked and without an event.
					if (mParent == null) {
						mName = value;
					} else {
						int existing = mParent.IndexOfKey(value);
						// Allowed when no other group holds this value as name or id; a match at
						// this group's own index, e.g. renaming "Main" to "MAIN", also passes.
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
		public LinkGroupCollection Parent {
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
		
		protected internal void SetParent(LinkGroupCollection parent) {
			mParent = parent;
		}
		
		protected internal void InvokeItemChange(string propertyName) {
			
			LinkGroupCollectionItemChangeEventArgs e = new LinkGroupCollectionItemChangeEventArgs(this, propertyName);
			
			if (mParent != null) {
				mParent.InvokeItemChange(e);
			}
			
			if (Changed != null) {
				Changed(this, e);
			}
		}
		
		public string Glyph {
			get {
				return mGlyph;
			}
			set {
				mGlyph = value;
				this.InvokeItemChange("Glyph");
			}
		}
		
		
		public int Priority {
			get {
				return mPriority;
			}
			set {
				mPriority = value;
				this.InvokeItemChange("Priority");
			}
		}
		
		/// <summary>
		/// Reads the ID, Title and Priority attributes, replacing the generated Id with the
		/// element's value; Priority text goes through the Visual Basic runtime's ToInteger
		/// conversion.
		/// </summary>
		protected internal virtual bool Load(System.Xml.XmlElement element) {
			System.Xml.XmlElement x;
			System.Xml.XmlElement xmlProj = element;
			mId = xmlProj.GetAttribute("ID");
			mName = xmlProj.GetAttribute("Title");
			mPriority = Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(xmlProj.GetAttribute("Priority"));
			
			IEnumerator enumerator1 = xmlProj.ChildNodes.GetEnumerator();
			while ((enumerator1.MoveNext())) {
				x = enumerator1.Current as System.Xml.XmlElement;
				// Text, comment and other non-element children become null under the as cast and
				// are skipped.
				if (x == null) continue;
				string value = x.Name.ToLower(System.Globalization.CultureInfo.InvariantCulture);
				// Names are compared in lower case, so Glyph or GLYPH also match; with several
				// glyph elements the last one's Static attribute wins.
				if (value == "glyph") {
						mGlyph = x.GetAttribute("Static");
				}
			}
			
			xmlProj = null;
			
			// Every path that gets this far reports success.
			return true;
		}
	}
}
