/*
 * Designer collection editor for TimeGrid collections: items are typed as TimeGrid, and the add
 * list offers DefaultTimeGrid, WorkingTimesGrid and TimeRangeGrid.
 */
using System;
using System.ComponentModel.Design;
using ILOG.Views.Gantt; 

namespace ILOG.Views.Gantt.Windows.Forms.Design
{
	class TimeGridCollectionEditor : CollectionEditor
	{
		public TimeGridCollectionEditor(Type type)
			: base(type)
		{}
	
		protected override Type CreateCollectionItemType() {
			return typeof(TimeGrid);
		}

		protected override Type[] CreateNewItemTypes() {
			Type[] types = new Type[3];
			types[0] = typeof(DefaultTimeGrid);
			types[1] = typeof(WorkingTimesGrid);
			types[2] = typeof(TimeRangeGrid);
			return types;
		}
	}
}
