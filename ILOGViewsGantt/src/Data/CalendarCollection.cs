using System;

namespace ILOG.Views.Gantt.Data {

	/// <summary>
	/// This class is used by an instance of <see cref="ProjectSchedulingModel"/> to store a collection of calendars.
	/// </summary>
	public class CalendarCollection : System.Collections.CollectionBase {

		/// <summary>
		/// This event is triggered when the collection is modified.
		/// </summary>
		public event System.EventHandler CollectionChanged;

		// Parent Gantt model
		ProjectSchedulingModel _model;

		/// <summary>
		/// The model is kept so removals can be checked against the project calendar and the
		/// model's resources and activities.
		/// </summary>
		internal CalendarCollection(ProjectSchedulingModel model) {
			this._model = model;
		}

		/// <summary>
		/// Only base calendars may be stored. Every insertion path calls this before changing the
		/// list.
		/// </summary>
		private void CheckBase(WorkCalendar value) {
			if (value.IsBaseCalendar == false) {
				throw new System.ArgumentException("calendar must be a base calendar");
			}
		}
		/// <summary>
		/// The whole array is checked before anything is inserted, so one non-base calendar leaves
		/// the collection unchanged.
		/// </summary>
		private void CheckBase(WorkCalendar[] value) {
			for (int i = 0; i < value.Length; i++) {
				CheckBase(value[i]);
			}
		}

		/// <summary>
		/// Returns the <code>index</code>-th element of the list.
		/// </summary>
		public WorkCalendar this[int index] {
			get { return (WorkCalendar)this.List[index]; }
			set {
				// Replacing an element counts as removing the old one. The new value must be a
				// base calendar, and the calendar it displaces must not be in use.
				this.CheckBase(value);
				this.CheckRemove((WorkCalendar)List[index]);
				this.List[index] = value;
			}
		}

		/// <summary>
		/// Searches the activity and all its descendants depth-first. It stops at the first
		/// activity whose own calendar is the given one.
		/// </summary>
		private bool CheckActivity(SchedulingActivity a, WorkCalendar cal) {
			if (a.Calendar == cal) {
				return true;
			}
			foreach (SchedulingActivity sa in a.ChildActivities) {
				if (CheckActivity(sa, cal)) {
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// This is the set version of the search above. It stops as soon as any activity in the
		/// subtree uses one of the given calendars.
		/// </summary>
		private bool CheckActivity(SchedulingActivity a, WorkCalendar[] cals) {
			if (ContainsCal(cals, a.Calendar)) {
				return true;
			}
			foreach (SchedulingActivity sa in a.ChildActivities) {
				if (CheckActivity(sa, cals)) {
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// A resource refers to a base calendar through the base of its own calendar, so that base
		/// is compared rather than the resource calendar itself.
		/// </summary>
		private bool CheckResource(SchedulingResource a, WorkCalendar cal) {
			if (a.Calendar.BaseCalendar == cal) {
				return true;
			}
			foreach (SchedulingResource sa in a.ChildResources) {
				if (CheckResource(sa, cal)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// This is the set version of the resource search. It walks child resources recursively and
		/// stops at the first match.
		/// </summary>
		private bool CheckResource(SchedulingResource a, WorkCalendar[] cals) {
			if (ContainsCal(cals, a.Calendar.BaseCalendar)) {
				return true;
			}
			foreach (SchedulingResource sa in a.ChildResources) {
				if (CheckResource(sa, cals)) {
					return true;
				}
			}
			return false;
		}
		private bool ContainsCal(WorkCalendar[] cals, WorkCalendar cal) {
			for (int c = 0; c < cals.Length; c++) {
				if (cals[c] == cal) {
					return true;
				}
			}
			return false;
		}

		//checks if a set of calendars can be removed
		private void CheckRemove(WorkCalendar[] cals) {
			if (ContainsCal(cals, _model.Calendar)) {
				throw new System.ArgumentException("Cannot remove project calendar from collection");
			}
			foreach (SchedulingResource resource in _model.Resources) {
				if (CheckResource(resource, cals)) {
					throw new System.ArgumentException("calendar is used by a resource");
				}
			}
			foreach (SchedulingActivity activity in _model.Activities) {
				if (CheckActivity(activity, cals)) {
					throw new System.ArgumentException("calendar is used by an activity");
				}
			}
		}

		//checks if a calendar can be removed
		private void CheckRemove(WorkCalendar cal) {
			if (cal == _model.Calendar) {
				throw new System.ArgumentException("Cannot remove project calendar from collection");
			}
			foreach (SchedulingActivity activity in _model.Activities) {
				if (CheckActivity(activity, cal)) {
					throw new System.ArgumentException("calendar is used by an activity");
				}
			}
			foreach (SchedulingResource resource in _model.Resources) {
				if (CheckResource(resource, cal)) {
					throw new System.ArgumentException("calendar is used by a resource");
				}
			}
		}

		/// <summary>
		/// This method triggers the <see cref="CollectionChanged"/> event.  Override this method to add your own mechanism to track calendar collection changes.
		/// </summary>
		/// <param name="e">The argument of the event that will be triggered</param>
		protected virtual void OnCollectionChanged(EventArgs e) {
			if (CollectionChanged != null) {
				CollectionChanged(this, e);
			}
		}
		/// <summary>
		/// Appends a calendar to the collection.
		/// </summary>
		/// <param name="value">The calendar to append </param>
		/// <returns>The index of the calendar</returns>
		public int Add(WorkCalendar value) {
			this.CheckBase(value);
			return List.Add(value);
		}
		/// <summary>
		/// Appends an array of calendars to the collection.
		/// </summary>
		/// <param name="value">An array of WorkCalendar</param>
		public void AddRange(WorkCalendar[] value) {
			// Appending is inserting at Count, so the base-calendar check in InsertRange covers
			// this path too.
			this.InsertRange(Count, value);
		}
		/// <summary>
		/// Appends a collection of calendars to the collection.
		/// </summary>
		/// <param name="value">A calendar collection</param>
		public void AddRange(CalendarCollection value) {
			// The other collection is copied into a typed array so it can pass through the same
			// checked InsertRange.
			WorkCalendar[] cals = new WorkCalendar[value.Count];
			value.CopyTo(cals, 0);
			this.InsertRange(Count, cals);
		}
		/// <summary>
		/// Checks whether the collection contains a given calendar..
		/// </summary>
		/// <param name="value">The calendar to look for.</param>
		/// <returns>True if the collection contains the calendar.</returns>
		public bool Contains(WorkCalendar value) {
			return List.Contains(value);
		}
		/// <summary>
		/// Copies the collection to a one dimension array.
		/// </summary>
		/// <param name="array">The array to copy to</param>
		/// <param name="index">The starting index of the copy</param>
		public void CopyTo(object[] array, int index) {
			List.CopyTo(array, index);
		}
		/// <summary>
		/// Returns the index in the collection of a given calendar.
		/// </summary>
		/// <param name="value">The calendar to look for</param>
		/// <returns>The index of the calendar, -1 if the element cannot be found. </returns>
		public int IndexOf(WorkCalendar value) {
			return List.IndexOf(value);
		}
		/// <summary>
		/// Inserts a calendar in the collection.
		/// </summary>
		/// <param name="index">Where to insert the item</param>
		/// <param name="value">The calendar to insert</param>
		public void Insert(int index, WorkCalendar value) {
			this.CheckBase(value);
			List.Insert(index, value);
		}
		/// <summary>
		/// Removes a calendar from the collection.
		/// </summary>
		/// <exception cref="System.ArgumentException">If this calendar is the model' main calendar or if the calendar is used by one or several resources or activities.</exception>
		/// <param name="value">The calendar to remove.</param>
		public void Remove(WorkCalendar value) {
			this.CheckRemove(value);
			List.Remove(value);
		}
		/// <summary>
		/// Removes a set of calendars from the collection.
		/// </summary>
		/// <exception cref="System.ArgumentException">If any calendar to remove is the model' main calendar or is used by one or several resources or activities.</exception>
		/// <param name="count">The number of calendars to remove.</param>
		/// <param name="index">The index of the first item to remove.</param>
		public void RemoveRange(int index, int count) {
			// The doomed range is copied out first so CheckRemove can inspect it before the list
			// changes. For example, index 2 and count 3 check elements 2, 3 and 4.
			WorkCalendar[] cals = new WorkCalendar[count];
			InnerList.CopyTo(index, cals, 0, count);
			// If this throws, nothing has been removed yet.
			CheckRemove(cals);
			InnerList.RemoveRange(index, count);
			OnCollectionChanged(EventArgs.Empty);
		}
		/// <summary>
		/// Inserts a set of calendars into the collection.
		/// </summary>
		/// <param name="index">Where to insert the calendars.</param>
		/// <param name="value">The calendars to store in the collection.</param>
		public void InsertRange(int index, WorkCalendar[] value) {
			this.CheckBase(value);
			InnerList.InsertRange(index, value);
			OnCollectionChanged(EventArgs.Empty);
		}
	}
}
