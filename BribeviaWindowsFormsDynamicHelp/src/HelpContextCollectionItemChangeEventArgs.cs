/*
 * Event data for a change to a HelpContext property, carrying the item and the name of the
 * property that changed, as passed through HelpContextCollection.ItemChange.
 */
namespace Bribevia.Windows.Forms.DynamicHelp
{
    public class HelpContextCollectionItemChangeEventArgs : HelpContextCollectionItemEventArgs
    {
        private string mPropertyName;
        /// <summary>
        /// Being private, this constructor forces callers to supply both the item and the property
        /// name.
        /// </summary>
        private HelpContextCollectionItemChangeEventArgs() : base(null)
        {
        }
        public HelpContextCollectionItemChangeEventArgs(HelpContext item, string propertyName) : base(item)
        {
            mPropertyName = propertyName;
        }
        public string PropertyName
        {
            get
            {
                return mPropertyName;
            }
        }
    }
}
