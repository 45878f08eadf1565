/*
 * Event data naming the HelpContext that a collection added, inserted or removed; for the cleared
 * event the Item is null.
 */
using System;

namespace Bribevia.Windows.Forms.DynamicHelp
{
    public class HelpContextCollectionItemEventArgs : EventArgs
    {
        private HelpContext mItem;
        private HelpContextCollectionItemEventArgs()
        {
            mItem = null;
        }
        public HelpContextCollectionItemEventArgs(HelpContext item)
        {
            mItem = item;
        }
        public HelpContext Item
        {
            get
            {
                return mItem;
            }
        }
    }
}
