/*
 * Names the LinkGroup an add, insert or remove event concerns; for ItemsClear, Item is null.
 */
using System;

namespace Bribevia.Windows.Forms.DynamicHelp {
	public class LinkGroupCollectionItemEventArgs : EventArgs
	{
		
		private LinkGroup mItem;
		
		private LinkGroupCollectionItemEventArgs() : base() {}
		
		public LinkGroupCollectionItemEventArgs(LinkGroup item) : base() {
			mItem = item;
		}
		
		public LinkGroup Item {
				get {
					return mItem;
				}
		}
	}
}
