/*
 * Event data for a change to a Keyword property, giving the keyword and the changed property's
 * name, as raised by Keyword.InvokeItemChange.
 */
namespace Bribevia.Windows.Forms.DynamicHelp
{
    public class KeywordCollectionItemChangeEventArgs : KeywordCollectionItemEventArgs
    {
        private string mPropertyName;
        /// <summary>
        /// Being private, this constructor keeps the property name from being left unset.
        /// </summary>
        private KeywordCollectionItemChangeEventArgs() : base(null)
        {
        }
        public KeywordCollectionItemChangeEventArgs(Keyword item, string propertyName) : base(item)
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
