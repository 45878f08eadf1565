/*
 * Event data for showing a help link: the Href is fixed when the object is created, and a handler
 * can set CancelDefault, which starts false, for the code that raised the event to read
 * afterwards.
 */
using System;

namespace Bribevia.Windows.Forms.DynamicHelp
{
    public class ShowingHelpEventArgs : EventArgs
    {
        private string mHref;
        private bool mCancelDefault;
        public ShowingHelpEventArgs(string href)
        {
            mHref = href;
        }
        public string Href
        {
            get
            {
                return mHref;
            }
        }
        public bool CancelDefault
        {
            get
            {
                return mCancelDefault;
            }
            set
            {
                mCancelDefault = value;
            }
        }
    }
}
