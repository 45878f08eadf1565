namespace ILOG.Views.Gantt.Windows.Forms.Design {
	using System;
	using System.ComponentModel.Design;

	// UI Type editor for collection of DateIndicator objects.
	internal class DateIndicatorCollectionEditor : CollectionEditor {
		// Constructs a DateIndicatorCollectionEditor.
		public DateIndicatorCollectionEditor(Type type) : base(type) {
		}

		// Creates an instance of the type that this System.ComponentModel.Design.CollectionEditor can edit.
		protected override Type CreateCollectionItemType() {
			return typeof(DateIndicator);
		}
    
		// Gets the data types that this collection editor can contain. 
		protected override Type[] CreateNewItemTypes() {
            // Both indicator kinds can be added from the editor's drop-down.
            Type[] types = new Type[2];
            types[0] = typeof(DateIndicator);
            types[1] = typeof(CurrentDateIndicator);
            return types;
		}
	}
}
