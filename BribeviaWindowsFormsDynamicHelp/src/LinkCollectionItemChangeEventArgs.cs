/*
 * Event data for an item edit: the Link raising it plus the name of the changed property, such as
 * "Caption".
 */
namespace Bribevia.Windows.Forms.DynamicHelp {
	public class LinkCollectionItemChangeEventArgs : LinkCollectionItemEventArgs
	{
		
		private string mPropertyName;
		
		/// <summary>
		/// Hidden, so callers must supply an item.
		/// </summary>
		private LinkCollectionItemChangeEventArgs() : base(null) {}
		
		public LinkCollectionItemChangeEventArgs(Link item, string propertyName) : base(item) {
			mPropertyName = propertyName;
		}
		
		public string PropertyName {
				get {
					return mPropertyName;
				}
		}
	}
}
