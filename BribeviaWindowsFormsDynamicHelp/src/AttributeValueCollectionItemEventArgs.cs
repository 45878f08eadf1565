/*
 * Event data naming the AttributeValue that was added, inserted or removed; for ItemsClear the
 * Item is null.
 */
using System;

namespace Bribevia.Windows.Forms.DynamicHelp
{
    public class AttributeValueCollectionItemEventArgs : EventArgs
    {
        private AttributeValue mItem;

        private AttributeValueCollectionItemEventArgs()
        {
        }

        public AttributeValueCollectionItemEventArgs(AttributeValue item)
        {
            this.mItem = item;
        }

        public AttributeValue Item
        {
            get
            {
                return this.mItem;
            }
        }
    }
}
