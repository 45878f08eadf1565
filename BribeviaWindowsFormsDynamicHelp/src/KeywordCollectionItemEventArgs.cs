/*
 * Event data naming the Keyword that a collection added, inserted or removed; for the cleared
 * event the Item is null.
 */
using System;

namespace Bribevia.Windows.Forms.DynamicHelp
{
    public class KeywordCollectionItemEventArgs : EventArgs
    {
        private Keyword mItem;
        private KeywordCollectionItemEventArgs()
        {
            mItem = null;
        }
        public KeywordCollectionItemEventArgs(Keyword item)
        {
            mItem = item;
        }
        public Keyword Item
        {
            get
            {
                return mItem;
            }
        }
    }
}
