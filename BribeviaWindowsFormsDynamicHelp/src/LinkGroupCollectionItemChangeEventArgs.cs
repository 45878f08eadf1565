/*
 * Event data for a group edit: the LinkGroup raising it plus the name of the changed property,
 * such as "Priority".
 */
namespace Bribevia.Windows.Forms.DynamicHelp {
	public class LinkGroupCollectionItemChangeEventArgs : LinkGroupCollectionItemEventArgs
	{
		
		private string mPropertyName;
		
		/// <summary>
		/// Private, so an instance always names its group.
		/// </summary>
		private LinkGroupCollectionItemChangeEventArgs() : base(null) {}
		
		public LinkGroupCollectionItemChangeEventArgs(LinkGroup item, string propertyName) : base(item) {
			mPropertyName = propertyName;
		}
		
		public string PropertyName {
				get {
					return mPropertyName;
				}
		}
	}
}
