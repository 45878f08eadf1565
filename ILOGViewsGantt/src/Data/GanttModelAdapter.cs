/*
 * Connects the typed GanttDataSet tables to a Gantt model by filling in the hooks of
 * BaseGanttModelAdapter. The table getters pick the typed table for each kind of object. The ID,
 * parent and index getters read one column of a row in a requested row version. Fill methods copy
 * a model object into its row and then raise RowFilled; Update methods copy a row back into the
 * model object and then raise RowUpdated, so handlers see the finished copy. UseDurationColumn
 * decides whether an activity's interval is rebuilt from its duration or from its end time.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Runtime.CompilerServices;
using System.Diagnostics;

namespace ILOG.Views.Gantt.Data
{
	/// <include file='../code_doc/gantt/data/GanttModelAdapter.xml' path='doc/Class[@name="GanttModelAdapter"]/summary/node()' />
	[Obsolete("This class is obsolete. Please use the GenericGanttModelAdapter class instead.")]
	[ToolboxItem(false)]
	[Description("Enables to connect a GanttDataSet and a Gantt data model.")]
	public class GanttModelAdapter : BaseGanttModelAdapter
	{
		/// <include file='../code_doc/gantt/data/GanttModelAdapter.xml' path='doc/EventHandler[@name="RowFilled"]/summary/node()' />
		[Category("Fill")]
		[Description("Occurs when a data row is being filled.")]
		public event GanttModelAdapterEventHandler RowFilled;

		/// <include file='../code_doc/gantt/data/GanttModelAdapter.xml' path='doc/EventHandler[@name="RowUpdated"]/summary/node()' />
		[Category("Update")]
		[Description("Occurs when the Gantt model has been updated using a table row.")]
		public event GanttModelAdapterEventHandler RowUpdated;

		/// <include file='../code_doc/gantt/data/GanttModelAdapter.xml' path='doc/Method[@name="OnRowFilled"]/*' />
		protected virtual void OnRowFilled(GanttModelAdapterEventArgs e) {
			// Raised after the copy, so a handler can read or extend the row and the object
			// carried in the event arguments. With no subscribers nothing happens.
			if (RowFilled != null) {
				RowFilled(this, e);
			}
		}

		/// <include file='../code_doc/gantt/data/GanttModelAdapter.xml' path='doc/Method[@name="OnRowUpdated"]/*' />
		protected virtual void OnRowUpdated(GanttModelAdapterEventArgs e) {
			// Same pattern as OnRowFilled, raised at the end of each Update method once the model
			// object holds the row's values.
			if (RowUpdated != null) {
				RowUpdated(this, e);
			}
		}

		/// <include file='../code_doc/gantt/data/GanttModelAdapter.xml' path='doc/Property[@name="UseDurationColumn"]/*' />
		[Category("Update")]
		[DefaultValue(true)]
		[Description("Indicates which column of the GanttDataSet must be used to compute time interval.")]
		public bool UseDurationColumn {
			get {
				return _useDuration;
			}

			set {
				_useDuration = value;
			}
		}

		/// <include file='../code_doc/gantt/data/GanttModelAdapter.xml' path='doc/NoMethod[@name="GetID"]/*' />
		protected override string GetActivityID(DataRow row, DataRowVersion version) {
			// The cast requires the row to come from the GanttDataSet activities table; a row from
			// any other table throws InvalidCastException. Each typed-table cast below has the
			// same requirement.
			DataColumn idColumn = ((GanttDataSet.ActivitiesDataTable)row.Table).IDColumn;
			return GetDataRowString(row, idColumn, version);
		}

		/// <include file='../code_doc/gantt/data/GanttModelAdapter.xml' path='doc/NoMethod[@name="GetID"]/*' />
		protected override string GetResourceID(DataRow row, DataRowVersion version) {
			DataColumn idColumn = ((GanttDataSet.ResourcesDataTable)row.Table).IDColumn;
			return GetDataRowString(row, idColumn, version);
		}

		/// <include file='../code_doc/gantt/data/GanttModelAdapter.xml' path='doc/NoMethod[@name="GetActivityID"]/*' />
		protected override string GetReservationActivityID(DataRow row, DataRowVersion version) {
			DataColumn activityIDColumn = ((GanttDataSet.ReservationsDataTable)row.Table).ActivityIDColumn;
			return GetDataRowString(row, activityIDColumn, version);
		}

		/// <include file='../code_doc/gantt/data/GanttModelAdapter.xml' path='doc/NoMethod[@name="GetResourceID"]/*' />
		protected override string GetReservationResourceID(DataRow row, DataRowVersion version) {
			DataColumn resourceIDColumn = ((GanttDataSet.ReservationsDataTable)row.Table).ResourceIDColumn;
			return GetDataRowString(row, resourceIDColumn, version);
		}

		/// <include file='../code_doc/gantt/data/GanttModelAdapter.xml' path='doc/NoMethod[@name="GetFromActivityID"]/*' />
		protected override string GetConstraintFromActivityID(DataRow row, DataRowVersion version) {
			DataColumn constraintFromActivityIDColumn = ((GanttDataSet.ConstraintsDataTable)row.Table).FromActivityIDColumn;
			return GetDataRowString(row, constraintFromActivityIDColumn, version);
		}

		/// <include file='../code_doc/gantt/data/GanttModelAdapter.xml' path='doc/NoMethod[@name="GetToActivityID"]/*' />
		protected override string GetConstraintToActivityID(DataRow row, DataRowVersion version) {
			DataColumn constraintToActivityIDColumn = ((GanttDataSet.ConstraintsDataTable)row.Table).ToActivityIDColumn;
			return GetDataRowString(row, constraintToActivityIDColumn, version);
		}

		/// <include file='../code_doc/gantt/data/GanttModelAdapter.xml' path='doc/NoMethod[@name="GetParentID"]/*' />
		protected override string GetParentActivityID(DataRow row, DataRowVersion version) {
			DataColumn parentIDColumn = ((GanttDataSet.ActivitiesDataTable)row.Table).ParentIDColumn;
			return GetDataRowString(row, parentIDColumn, version);
		}

		/// <include file='../code_doc/gantt/data/GanttModelAdapter.xml' path='doc/NoMethod[@name="GetParentID"]/*' />
		protected override string GetParentResourceID(DataRow row, DataRowVersion version) {
			DataColumn parentIDColumn = ((GanttDataSet.ResourcesDataTable)row.Table).ParentIDColumn;
			return GetDataRowString(row, parentIDColumn, version);
		}

		/// <include file='../code_doc/gantt/data/GanttModelAdapter.xml' path='doc/NoMethod[@name="GetActivityIndex"]/*' />
		protected override int GetActivityIndex(DataRow row, DataRowVersion version) {
			DataColumn indexInParentColumn = ((GanttDataSet.ActivitiesDataTable)row.Table).IndexInParentColumn;
			// A null index cell maps to -1. Otherwise the cell is unboxed straight to int, so the
			// column must hold Int32 values.
			if (row.IsNull(indexInParentColumn, version)) {
				return -1;
			} 
			return (int)row[indexInParentColumn, version];
		}

		/// <include file='../code_doc/gantt/data/GanttModelAdapter.xml' path='doc/NoMethod[@name="GetResourceIndex"]/*' />
		protected override int GetResourceIndex(DataRow row, DataRowVersion version) {
			DataColumn indexInParentColumn = ((GanttDataSet.ResourcesDataTable)row.Table).IndexInParentColumn;
			if (row.IsNull(indexInParentColumn, version)) {
				return -1;
			} 
			return (int)row[indexInParentColumn, version];
		}

		/// <include file='../code_doc/gantt/data/GanttModelAdapter.xml' path='doc/NoMethod[@name="GetTableForActivities"]/*' />
		protected override DataTable GetTableForActivities(DataSet dataset) {
			// The dataset must be a GanttDataSet; the other table getters make the same cast.
			return ((GanttDataSet)dataset).Activities;
		}

		/// <include file='../code_doc/gantt/data/GanttModelAdapter.xml' path='doc/NoMethod[@name="GetTableForResources"]/*' />
		protected override DataTable GetTableForResources(DataSet dataset) {
			return ((GanttDataSet)dataset).Resources;
		}

		/// <include file='../code_doc/gantt/data/GanttModelAdapter.xml' path='doc/NoMethod[@name="GetTableForConstaints"]/*' />
		protected override DataTable GetTableForConstraints(DataSet dataset) {
			return ((GanttDataSet)dataset).Constraints;
		}

		/// <include file='../code_doc/gantt/data/GanttModelAdapter.xml' path='doc/NoMethod[@name="GetTableForReservations"]/*' />
		protected override DataTable GetTableForReservations(DataSet dataset) {
			return ((GanttDataSet)dataset).Reservations;
		}

		/// <include file='../code_doc/gantt/data/GanttModelAdapter.xml' path='doc/NoMethod[@name="FillActivity"]/*' />
		protected override void FillActivity(DataRow row, IActivity activity, int index) {
			// Writes both Duration and EndTime, so either UseDurationColumn setting can rebuild
			// the interval from this row. Duration is stored as TimeSpan ticks, so a 2-hour
			// activity holds 72,000,000,000.
			GanttDataSet.ActivitiesRow activityRow = (GanttDataSet.ActivitiesRow)row;
			activityRow.ID = activity.ID;
			activityRow.Name = activity.Name;
			activityRow.StartTime = activity.StartTime;
			activityRow.Duration = activity.Duration.Ticks;
			activityRow.EndTime = activity.EndTime;
			activityRow.Info = activity.Info;
			activityRow.Milestone = activity.Milestone;
			activityRow.WorkComplete = Convert.ToSingle(activity.WorkComplete);
			// The caller's index is stored so GetActivityIndex can read it back later.
			activityRow.IndexInParent = index;
			// A root activity gets an empty string rather than a null cell.
			activityRow.ParentID = (activity.Parent != null ? activity.Parent.ID : "");
			// AllowSummary is written only for BaseActivity; for other IActivity implementations
			// the column keeps whatever it held.
			if (activity is BaseActivity) {
				activityRow.AllowSummary = ((BaseActivity)activity).AllowSummary;
			}
			GanttModelAdapterEventArgs args = new GanttModelAdapterEventArgs(row, activity);
			OnRowFilled(args);
		}

		/// <include file='../code_doc/gantt/data/GanttModelAdapter.xml' path='doc/NoMethod[@name="FillResource"]/*' />
		protected override void FillResource(DataRow row, IResource resource, int index) {
			GanttDataSet.ResourcesRow resourceRow = (GanttDataSet.ResourcesRow)row;
			resourceRow.ID = resource.ID;
			resourceRow.Name = resource.Name;
			resourceRow.Info = resource.Info;
			resourceRow.MaxUnits = Convert.ToSingle(resource.MaxUnits);
			resourceRow.IndexInParent = index;
			resourceRow.ParentID = (resource.Parent != null ? resource.Parent.ID : "");
			GanttModelAdapterEventArgs args = new GanttModelAdapterEventArgs(row, resource);
			OnRowFilled(args);
		}

		/// <include file='../code_doc/gantt/data/GanttModelAdapter.xml' path='doc/NoMethod[@name="FillConstraint"]/*' />
		protected override void FillConstraint(DataRow row, IConstraint constraint) {
			GanttDataSet.ConstraintsRow constraintRow = (GanttDataSet.ConstraintsRow)row;
			// Assumes both end activities are set; the row refers to them only by their IDs.
			constraintRow.FromActivityID = constraint.FromActivity.ID;
			constraintRow.ToActivityID = constraint.ToActivity.ID;
			// Stored as the enum member's name, which UpdateConstraint parses back with
			// Enum.Parse.
			constraintRow.Type = constraint.Type.ToString();
			constraintRow.Info = constraint.Info;
			GanttModelAdapterEventArgs args = new GanttModelAdapterEventArgs(row, constraint);
			OnRowFilled(args);
		}

		/// <include file='../code_doc/gantt/data/GanttModelAdapter.xml' path='doc/NoMethod[@name="FillReservation"]/*' />
		protected override void FillReservation(DataRow row, IReservation reservation) {
			GanttDataSet.ReservationsRow reservationRow = (GanttDataSet.ReservationsRow)row;
			reservationRow.ActivityID = reservation.Activity.ID;
			reservationRow.ResourceID = reservation.Resource.ID;
			reservationRow.Units = reservation.Units;
			reservationRow.Info = reservation.Info;
			GanttModelAdapterEventArgs args = new GanttModelAdapterEventArgs(row, reservation);
			OnRowFilled(args);
		}

		/// <include file='../code_doc/gantt/data/GanttModelAdapter.xml' path='doc/NoMethod[@name="UpdateActivity"]/*' />
		protected override void UpdateActivity(IActivity activity, DataRow row) {
			GanttDataSet.ActivitiesRow activityRow = (GanttDataSet.ActivitiesRow)row;
			// Only the activity's own fields are copied back; its parent and index are not changed
			// here.
			activity.ID = activityRow.ID;
			activity.Name = activityRow.Name;
			// With the duration column, the row's EndTime is ignored: StartTime 9:00 and Duration
			// 36,000,000,000 ticks give 9:00 to 10:00. Otherwise the interval runs from StartTime
			// to EndTime, and Duration is ignored.
			if (UseDurationColumn) {
				activity.TimeInterval = new DateTimeInterval(activityRow.StartTime, new TimeSpan(activityRow.Duration));
			} else {
				activity.TimeInterval = new DateTimeInterval(activityRow.StartTime, activityRow.EndTime);
			}
			activity.Info = activityRow.Info;
			activity.Milestone = activityRow.Milestone;
			activity.WorkComplete = Convert.ToSingle(activityRow.WorkComplete);
			if (activity is BaseActivity) {
				((BaseActivity)activity).AllowSummary = activityRow.AllowSummary;
			}
			GanttModelAdapterEventArgs args = new GanttModelAdapterEventArgs(row, activity);
			OnRowUpdated(args);
		}

		/// <include file='../code_doc/gantt/data/GanttModelAdapter.xml' path='doc/NoMethod[@name="UpdateResource"]/*' />
		protected override void UpdateResource(IResource resource, DataRow row) {
			GanttDataSet.ResourcesRow resourceRow = (GanttDataSet.ResourcesRow)row;
			resource.ID = resourceRow.ID;
			resource.Name = resourceRow.Name;
			resource.Info = resourceRow.Info;
			resource.MaxUnits = Convert.ToSingle(resourceRow.MaxUnits);
			GanttModelAdapterEventArgs args = new GanttModelAdapterEventArgs(row, resource);
			OnRowUpdated(args);
		}

		/// <include file='../code_doc/gantt/data/GanttModelAdapter.xml' path='doc/NoMethod[@name="UpdateConstraint"]/*' />
		protected override void UpdateConstraint(IConstraint constraint, DataRow row) {
			GanttDataSet.ConstraintsRow constraintRow = (GanttDataSet.ConstraintsRow)row;
			// This Enum.Parse overload is case-sensitive and throws ArgumentException for a name
			// that is not a ConstraintType member. The constraint's end activities are left
			// unchanged.
			constraint.Type = (ConstraintType) Enum.Parse(typeof(ConstraintType), constraintRow.Type);
			constraint.Info = constraintRow.Info;
			GanttModelAdapterEventArgs args = new GanttModelAdapterEventArgs(row, constraint);
			OnRowUpdated(args);
		}

		/// <include file='../code_doc/gantt/data/GanttModelAdapter.xml' path='doc/NoMethod[@name="UpdateReservation"]/*' />
		protected override void UpdateReservation(IReservation reservation, DataRow row) {
			GanttDataSet.ReservationsRow reservationRow = (GanttDataSet.ReservationsRow)row;
			// Re-points the reservation to the resource the model finds under the row's ID; the
			// activity link is not changed here.
			reservation.Resource = GanttModel.FindResource(reservationRow.ResourceID);
			reservation.Units = reservationRow.Units;
			reservation.Info = reservationRow.Info;
			GanttModelAdapterEventArgs args = new GanttModelAdapterEventArgs(row, reservation);
			OnRowUpdated(args);
		}

		/// <summary>
		/// Reading row[column, version] throws VersionNotFoundException when the row lacks that
		/// version, for example the Original version of a newly added row. A null cell comes back
		/// as DBNull.Value, whose ToString is the empty string, the same value FillActivity writes
		/// as a root's ParentID.
		/// </summary>
		string GetDataRowString(DataRow row, DataColumn column, DataRowVersion version) {
			object val = row[column, version];
			if (val == null) {
				return null;
			} else {
				return val.ToString();
			}
		}

		/// <include file='../code_doc/gantt/data/GanttModelAdapter.xml' path='doc/ClassMethod[@name="CheckUnchangedRows"]/*' />
		public static void CheckUnchangedRows(GanttDataSet dataset) {
			// Runs the base check on the four tables in the order activities, resources,
			// constraints, reservations.
			BaseGanttModelAdapter.CheckUnchangedRows(dataset.Activities);
			BaseGanttModelAdapter.CheckUnchangedRows(dataset.Resources);
			BaseGanttModelAdapter.CheckUnchangedRows(dataset.Constraints);
			BaseGanttModelAdapter.CheckUnchangedRows(dataset.Reservations);
		}

		/// <include file='../code_doc/gantt/data/GanttModelAdapter.xml' path='doc/ClassMethod[@name="CheckModifiedRows"]/*' />
		public static void CheckModifiedRows(GanttDataSet dataset) {
			// Same table order as CheckUnchangedRows, for the base modified-rows check.
			BaseGanttModelAdapter.CheckModifiedRows(dataset.Activities);
			BaseGanttModelAdapter.CheckModifiedRows(dataset.Resources);
			BaseGanttModelAdapter.CheckModifiedRows(dataset.Constraints);
			BaseGanttModelAdapter.CheckModifiedRows(dataset.Reservations);
		}

		/// <summary>
		/// Starts true to match the DefaultValue(true) attribute on UseDurationColumn, which the
		/// designer compares against when deciding whether to write the property out.
		/// </summary>
		bool _useDuration = true;
	}
}
