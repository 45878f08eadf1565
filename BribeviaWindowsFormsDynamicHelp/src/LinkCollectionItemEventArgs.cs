/*
 * Carries the Link an add, insert or remove event refers to; for ItemsClear, Item is null.
 */
using System;

namespace Bribevia.Windows.Forms.DynamicHelp {
	public class LinkCollectionItemEventArgs : EventArgs
	{
		
		private Link mItem;
		
		private LinkCollectionItemEventArgs() : base() {}
		
		public LinkCollectionItemEventArgs(Link item) : base() {
			mItem = item;
		}
		
		public Link Item {
				get {
					return mItem;
				}
		}
	}
}
