/*
 * Event data for an edit to one AttributeValue, carrying the item and the name of the changed
 * property, which AttributeValue passes as "Name" or "Value".
 */
namespace Bribevia.Windows.Forms.DynamicHelp
{
    public class AttributeValueCollectionItemChangeEventArgs : AttributeValueCollectionItemEventArgs
    {
        private string mPropertyName;

        private AttributeValueCollectionItemChangeEventArgs()
            : base(null)
        {
        }

        public AttributeValueCollectionItemChangeEventArgs(AttributeValue item, string propertyName)
            : base(item)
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
