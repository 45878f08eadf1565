using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using ILOG.Views.Internal.Collections;

namespace ILOG.Views.Gantt.Data
{
    /// <summary>
    /// This component propagates data from a <see cref="System.Data.DataSet">DataSet</see>
    /// to a Gantt diagram model (<see cref="ILOG.Views.Gantt.IGanttModel">IGanttModel</see>).
    /// </summary>
    /// <seealso cref="ILOG.Views.Gantt.Data.GenericGanttModelAdapter">GenericGanttModelAdapter</seealso>
    [ToolboxItem(false), DefaultProperty("GanttModel"), Obsolete("This class is obsolete. Please use the GenericGanttModelAdapter class instead.")]
    public abstract class BaseGanttModelAdapter : Component
    {
        /// <summary>
        /// Initializes a new instance of <see cref="ILOG.Views.Gantt.Data.GanttModelAdapter">GanttModelAdapter</see>.
        /// </summary>
        protected BaseGanttModelAdapter()
        {
            // The comparers keep a reference back to this adapter, so subclass overrides of
            // GetActivityIndex and GetResourceIndex decide the sort order.
            _activityComparer = new ActivityIndexComparer(this);
            _resourceComparer = new ResourceIndexComparer(this);
        }

        /// <summary>
        /// Gets or sets the Gantt data model connected to the adapter.
        /// </summary>
        /// <remarks>
        /// <para>If the model is a component, it will be cleared when it is disposed.</para>
        /// </remarks>
        [DefaultValue(null), Description("The Gantt data model connected to the adapter.")]
        public IGanttModel GanttModel
        {
            get { return _model; }
            set
            {
                // Unhooks from the old model before replacing it, so that disposing a model that
                // was dropped cannot clear the model that replaced it.
                if (_model is IComponent)
                    ((IComponent) _model).Disposed -= new EventHandler(DetachModel);
                _model = value;
                if (_model is IComponent)
                    ((IComponent) _model).Disposed += new EventHandler(DetachModel);
            }
        }

        private void DetachModel(object sender, EventArgs e)
        {
            // Called when the model component is disposed. It clears the reference and unhooks the
            // handler through the setter.
            GanttModel = null;
        }

		/// <summary>
		/// Gets or sets  whether or not <see cref="Update"/> calls <see cref="DataSet.AcceptChanges"/>.
		/// The default value is true.
		/// </summary>
		[DefaultValue(true), Description("Whether or not Update will call DataSet.AcceptChanges."), Category("Update")]
		public bool AcceptChangesDuringUpdate
		{
			get { return _acceptChangesDuringUpdate; }
			set { _acceptChangesDuringUpdate = value; }
		}

        #region Find

        private IActivity FindActivity(string id)
        {
            // Null and empty IDs both mean "no object". They are never passed to the model lookup.
            if (id == null || id.Length == 0)
                return null;
            // Throws if no model is set. Only Fill and Update check for that.
            return GanttModel.FindActivity(id);
        }

        private IResource FindResource(string id)
        {
            if (id == null || id.Length == 0)
                return null;
            return GanttModel.FindResource(id);
        }

        private IActivity FindActivity(DataRow row)
        {
            return FindActivity(row, DataRowVersion.Current);
        }

        private IResource FindResource(DataRow row)
        {
            return FindResource(row, DataRowVersion.Current);
        }

        private IConstraint FindConstraint(DataRow row)
        {
            return FindConstraint(row, DataRowVersion.Current);
        }

        private IReservation FindReservation(DataRow row)
        {
            return FindReservation(row, DataRowVersion.Current);
        }

        private IActivity FindToActivity(DataRow row)
        {
            return FindToActivity(row, DataRowVersion.Current);
        }

        private IActivity FindFromActivity(DataRow row)
        {
            return FindFromActivity(row, DataRowVersion.Current);
        }

        private IActivity FindReservationActivity(DataRow row)
        {
            return FindReservationActivity(row, DataRowVersion.Current);
        }

        private string GetParentActivityID(DataRow row)
        {
            return GetParentActivityID(row, DataRowVersion.Current);
        }

        private string GetParentResourceID(DataRow row)
        {
            return GetParentResourceID(row, DataRowVersion.Current);
        }

        private int GetActivityIndex(DataRow row)
        {
            return GetActivityIndex(row, DataRowVersion.Current);
        }

        private int GetResourceIndex(DataRow row)
        {
            return GetResourceIndex(row, DataRowVersion.Current);
        }

        /// <summary>
        /// Retrieves an activity from how it is identified in a <see cref="System.Data.DataRow">DataRow</see>.
        /// </summary>
        /// <param name="row">The data row where the activity is identified.</param>
        /// <param name="version">The version of the data in the data row to consider (Current, Original, etc.).</param>
        /// <returns>The activity identified by row, or null if no activity can be found.</returns>
        protected virtual IActivity FindActivity(DataRow row, DataRowVersion version)
        {
            string id = GetActivityID(row, version);
            return FindActivity(id);
        }

        /// <summary>
        /// Retrieves a resource from how it is identified in a <see cref="System.Data.DataRow">DataRow</see>.
        /// </summary>
        /// <param name="row">The data row where the resource is identified.</param>
        /// <param name="version">The version of the data in the data row to consider (Current, Original, etc.).</param>
        /// <returns>The resource identified by row, or null if no resource can be found.</returns>
        protected virtual IResource FindResource(DataRow row, DataRowVersion version)
        {
            string id = GetResourceID(row, version);
            return FindResource(id);
        }

        /// <summary>
        /// Retrieves a reservation from how it is identified in a <see cref="System.Data.DataRow">DataRow</see>.
        /// </summary>
        /// <param name="row">The data row where the reservation is identified.</param>
        /// <param name="version">The version of the data in the data row to consider (Current, Original, etc.).</param>
        /// <returns>The reservation identified by row, or null if no reservation can be found.</returns>
        protected virtual IReservation FindReservation(DataRow row, DataRowVersion version)
        {
            // A reservation is identified by its activity together with its resource. Only the
            // reservations of that activity are searched, and the first one whose resource ID
            // matches is returned.
            string activityID = GetReservationActivityID(row, version);
            IActivity activity = FindActivity(activityID);
            if (activity != null)
            {
                string resourceID = GetReservationResourceID(row, version);
                foreach (IReservation reservation in activity.Reservations)
                    if (reservation.Resource.ID == resourceID)
                        return reservation;
            }
            return null;
        }

        /// <summary>
        /// Retrieves a constraint from how it is identified in a <see cref="System.Data.DataRow">DataRow</see>.
        /// </summary>
        /// <param name="row">The data row where the constraint is identified.</param>
        /// <param name="version">The version of the data in the data row to consider (Current, Original, etc.).</param>
        /// <returns>The constraint identified by row, or null if no constraint can be found.</returns>
        protected virtual IConstraint FindConstraint(DataRow row, DataRowVersion version)
        {
            // A constraint is identified by its From and To activities. The first constraint
            // between them is returned, so a second constraint linking the same two activities can
            // never be found this way.
            string fromActivityID = GetConstraintFromActivityID(row, version);
            IActivity fromActivity = FindActivity(fromActivityID);
            if (fromActivity != null)
            {
                string toActivityID = GetConstraintToActivityID(row, version);
                foreach (IConstraint constraint in fromActivity.FromConstraints)
                    if (constraint.ToActivity.ID == toActivityID)
                        return constraint;
            }
            return null;
        }

        /// <summary>
        /// Retrieves an activity from how it is identified in a <see cref="System.Data.DataRow">DataRow</see>.
        /// </summary>
        /// <param name="row">The data row where the activity is identified.</param>
        /// <param name="version">The version of the data in the data row to consider (Current, Original, etc.).</param>
        /// <remarks>
        /// <para>This method just retrieves the From activity of a constraint. It does not check if the constraint exists.</para>
        /// </remarks>
        /// <returns>The from activity of a constraint identified by row, or null if no activity can be found.</returns>
        protected virtual IActivity FindFromActivity(DataRow row, DataRowVersion version)
        {
            string id = GetConstraintFromActivityID(row, version);
            return FindActivity(id);
        }

        /// <summary>
        /// Retrieves an activity from how it is identified in a <see cref="System.Data.DataRow">DataRow</see>.
        /// </summary>
        /// <param name="row">The data row where the activity is identified.</param>
        /// <param name="version">The version of the data in the data row to consider (Current, Original, etc.).</param>
        /// <remarks>
        /// <para>This method just retrieves the To activity of a constraint. It does not check if the constraint exists.</para>
        /// </remarks>
        /// <returns>The to activity of a constraint identified by row, or <c>null</c> if no activity can be found.</returns>
        protected virtual IActivity FindToActivity(DataRow row, DataRowVersion version)
        {
            string id = GetConstraintToActivityID(row, version);
            return FindActivity(id);
        }

        /// <summary>
        /// Retrieves an activity from how it is identified in a <see cref="System.Data.DataRow">DataRow</see>.
        /// </summary>
        /// <param name="row">The data row where the activity is identified.</param>
        /// <param name="version">The version of the data in the data row to consider (Current, Original, etc.).</param>
        /// <returns>The activity identified by row, or <c>null</c> if no activity can be found.</returns>
        protected virtual IActivity FindReservationActivity(DataRow row, DataRowVersion version)
        {
            string id = GetReservationActivityID(row, version);
            return FindActivity(id);
        }

        #endregion

        #region Identification

        /// <summary>
        /// Returns whether one constraint is identified by a <see cref="System.Data.DataRow">DataRow</see>.
        /// </summary>
        /// <param name="constraint">The constraint to test.</param>
        /// <param name="row">The data row to test.</param>
        /// <returns><c>true</c> if row identifies constraint, and false otherwise.</returns>
        protected virtual bool HasSameFromAndToActivities(IConstraint constraint, DataRow row)
        {
            string fromActivityID = GetConstraintFromActivityID(row, DataRowVersion.Current);
            string toActivityID = GetConstraintToActivityID(row, DataRowVersion.Current);
            return constraint.FromActivity.ID == fromActivityID && constraint.ToActivity.ID == toActivityID;
        }

        /// <summary>
        /// Returns whether one reservation is identified by a <see cref="System.Data.DataRow">DataRow</see>.
        /// </summary>
        /// <remarks>
        /// <para>If <c>HasSameActivity(reservation, row)</c> is true and
        /// <c>HasSameResource(reservation, row)</c> is false, the reservation
        /// will be moved to another resource.</para>
        /// </remarks>
        /// <param name="reservation">The reservation to test.</param>
        /// <param name="row">The data row to test.</param>
        /// <returns>true if row identifies reservation, and false otherwise.</returns>
        protected virtual bool HasSameActivity(IReservation reservation, DataRow row)
        {
            string activityID = GetReservationActivityID(row, DataRowVersion.Current);
			return reservation.Activity.ID == activityID;
        }
        #endregion

        #region Comparers

        /// <summary>
        /// Gets an <see cref="System.Collections.IComparer">IComparer</see> for activities added into the model.
        /// </summary>
        /// <remarks>
        /// <para><c>GetComparerForActivities</c> is called during the call to the <c>Update</c> method.
        /// New Activities can be added at a specific place in their parent activities lists.
        /// If many activities are added to the same parent, the order in which the activities are added can be important.
        /// For example, suppose you add two new activities: A and B.
        /// The index (see <see cref="ILOG.Views.Gantt.Data.GenericGanttModelAdapter.ActivityIndexMapping">ActivityIndexMapping</see>)
        /// of B (computed from the data row) is set to 0.
        /// The index of A is set to -1 (whch means that A should be placed at the end of the activity collection).
        /// If A is added before B, we will get... B , A.
        /// If B is added before A, we will get A, B.
        /// In this case, you can implement a comparer for activities that first returns activities whose index is >= 0, and return 0 instead of negative values.
        /// This comparer would the assure that B is added before A.</para>
        /// </remarks>
        /// <returns>An <see cref="System.Collections.IComparer">IComparer</see>, or null if no comparer is needed.</returns>
        protected virtual IComparer GetComparerForActivities()
        {
            return _activityComparer;
        }

        /// <summary>
        /// Gets an <see cref="System.Collections.IComparer">IComparer</see> for resources added into the model.
        /// </summary>
        /// <remarks>
        /// <para><c>GetComparerForResources</c> is called during the call to the <c>Update</c> method.
        /// New Resources can be added at a specific place in their parent resources lists.
        /// If many resources are added to the same parent, the order in which the resources are added can be important.
        /// For example, suppose you add two new resources: A and B.
        /// The index (see <see cref="ILOG.Views.Gantt.Data.GenericGanttModelAdapter.ResourceIndexMapping">ResourceIndexMapping</see>)
        /// of B (computed from the data row) is set to 0.
        /// The index of A is set to -1 (whch means that A should be placed at the end of the resource collection).
        /// If A is added before B, we will get... B, A.
        /// If B is added before A, we will get A, B.
        /// In this case, you can implement a comparer for resources that first returns resources whose index is >= 0, and return 0 instead of negative values.
        /// This comparer would the assure that B is added before A.</para>
        /// </remarks>
        /// <returns>An <see cref="System.Collections.IComparer">IComparer</see>, or null if no comparer is needed.</returns>
        protected virtual IComparer GetComparerForResources()
        {
            return _resourceComparer;
        }
        #endregion

        #region MappingObject

        /// <summary>
        /// Retrieves an activity ID from a <see cref="System.Data.DataRow">DataRow</see>.
        /// </summary>
        /// <param name="row">The data row from which the value comes.</param>
        /// <param name="version">The version of the data in the data row to consider (Current, Original, etc.).</param>
        /// <returns>The activity ID.</returns>
        /// <SeeAlso cref="ILOG.Views.Gantt.Data.BaseGanttModelAdapter"/>
        protected virtual string GetActivityID(DataRow row, DataRowVersion version)
        {
            // Every member that throws NotImplementedException here must be overridden before Fill
            // or Update touches the matching table.
            throw new NotImplementedException("BaseGanttModelAdapter.GetActivityID method not implemented !");
        }

        /// <summary>
        /// Retrieves a resource ID from a <see cref="System.Data.DataRow">DataRow</see>.
        /// </summary>
        /// <param name="row">The data row from which the value comes.</param>
        /// <param name="version">The version of the data in the data row to consider (Current, Original, etc.).</param>
        /// <returns>The resource ID.</returns>
        /// <SeeAlso cref="ILOG.Views.Gantt.Data.BaseGanttModelAdapter"/>
        protected virtual string GetResourceID(DataRow row, DataRowVersion version)
        {
            throw new NotImplementedException("BaseGanttModelAdapter.GetResourceID method not implemented !");
        }

        /// <summary>
        /// Retrieves an activity ID from a <see cref="System.Data.DataRow">DataRow</see>.
        /// </summary>
        /// <remarks>The activity ID must identify the parent activity of a reservation.</remarks>
        /// <param name="row">The data row from which the value comes.</param>
        /// <param name="version">The version of the data in the data row to consider (Current, Original, etc.).</param>
        /// <returns>The activity ID.</returns>
        /// <SeeAlso cref="ILOG.Views.Gantt.Data.BaseGanttModelAdapter"/>
        protected virtual string GetReservationActivityID(DataRow row, DataRowVersion version)
        {
            throw new NotImplementedException("BaseGanttModelAdapter.GetReservationActivityID method not implemented !");
        }

        /// <summary>
        /// Retrieves a resource ID  from a <see cref="System.Data.DataRow">DataRow</see>.
        /// </summary>
        /// <remarks>The resource ID must identify the reserved resource of a reservation.</remarks>
        /// <param name="row">The data row from which the value comes.</param>
        /// <param name="version">The version of the data in the data row to consider (Current, Original, etc.).</param>
        /// <returns>The resource ID.</returns>
        /// <SeeAlso cref="ILOG.Views.Gantt.Data.BaseGanttModelAdapter"/>
        protected virtual string GetReservationResourceID(DataRow row, DataRowVersion version)
        {
            throw new NotImplementedException("BaseGanttModelAdapter.GetReservationResourceID method not implemented !");
        }

        /// <summary>
        /// Retrieves the from activity ID of a constraint activity from a <see cref="System.Data.DataRow">DataRow</see>.
        /// </summary>
        /// <param name="row">The data row from which the value comes.</param>
        /// <param name="version">The version of the data in the data row to consider (Current, Original, etc.).</param>
        /// <returns>The from activity ID.</returns>
        /// <SeeAlso cref="ILOG.Views.Gantt.Data.BaseGanttModelAdapter"/>
        protected virtual string GetConstraintFromActivityID(DataRow row, DataRowVersion version)
        {
            throw new NotImplementedException("BaseGanttModelAdapter.GetConstraintFromActivityID method not implemented !");
        }

        /// <summary>
        /// Retrieves the to activity ID of a constraint activity from a <see cref="System.Data.DataRow">DataRow</see>.
        /// </summary>
        /// <param name="row">The data row from which the value comes.</param>
        /// <param name="version">The version of the data in the data row to consider (Current, Original, etc.).</param>
        /// <returns>The to activity ID.</returns>
        /// <SeeAlso cref="ILOG.Views.Gantt.Data.BaseGanttModelAdapter"/>
        protected virtual string GetConstraintToActivityID(DataRow row, DataRowVersion version)
        {
            throw new NotImplementedException("BaseGanttModelAdapter.GetConstraintToActivityID method not implemented !");
        }


        /// <summary>
        /// Populates an activity's properties from a <see cref="System.Data.DataRow">DataRow</see>.
        /// </summary>
        /// <param name="row">The data row from which the property values are read.</param>
        /// <param name="activity">The activity object to populate.</param>
        /// <param name="index">The index used to compute the Index property.</param>
        /// <SeeAlso cref="ILOG.Views.Gantt.Data.BaseGanttModelAdapter"/>
        protected virtual void FillActivity(DataRow row, IActivity activity, int index)
        {
            throw new NotImplementedException("BaseGanttModelAdapter.FillActivity method not implemented !");
        }

        /// <summary>
        /// Populates a resource's properties from a <see cref="System.Data.DataRow">DataRow</see>.
        /// </summary>
        /// <param name="row">The data row from which the property values are read.</param>
        /// <param name="resource">The resource object to populate.</param>
        /// <param name="index">The index used to compute the Index property.</param>
        /// <SeeAlso cref="ILOG.Views.Gantt.Data.BaseGanttModelAdapter"/>
        protected virtual void FillResource(DataRow row, IResource resource, int index)
        {
            throw new NotImplementedException("BaseGanttModelAdapter.FillResource method not implemented !");
        }

        /// <summary>
        /// Populates a constraint's properties from a <see cref="System.Data.DataRow">DataRow</see>.
        /// </summary>
        /// <param name="row">The data row from which the property values are read.</param>
        /// <param name="constraint">The constraint object to populate.</param>
        /// <SeeAlso cref="ILOG.Views.Gantt.Data.BaseGanttModelAdapter"/>
        protected virtual void FillConstraint(DataRow row, IConstraint constraint)
        {
            throw new NotImplementedException("BaseGanttModelAdapter.FillConstraint method not implemented !");
        }

        /// <summary>
        /// Populates a reservation's properties from a <see cref="System.Data.DataRow">DataRow</see>.
        /// </summary>
        /// <param name="row">The data row from which the property values are read.</param>
        /// <param name="reservation">The reservation object to populate.</param>
        /// <SeeAlso cref="ILOG.Views.Gantt.Data.BaseGanttModelAdapter"/>
        protected virtual void FillReservation(DataRow row, IReservation reservation)
        {
            throw new NotImplementedException("BaseGanttModelAdapter.FillReservation method not implemented !");
        }

        /// <summary>
        /// Updates an activity's properties from a <see cref="System.Data.DataRow">DataRow</see>.
        /// </summary>
        /// <param name="activity">The activity object to update.</param>
        /// <param name="row">The data row from which the property values are read.</param>
        /// <SeeAlso cref="ILOG.Views.Gantt.Data.BaseGanttModelAdapter"/>
        protected virtual void UpdateActivity(IActivity activity, DataRow row)
        {
            throw new NotImplementedException("BaseGanttModelAdapter.UpdateActivity method not implemented !");
        }

        /// <summary>
        /// Updates a resource's properties from a <see cref="System.Data.DataRow">DataRow</see>.
        /// </summary>
        /// <param name="resource">The resource object to update.</param>
        /// <param name="row">The data row from which the property values are read.</param>
        /// <SeeAlso cref="ILOG.Views.Gantt.Data.BaseGanttModelAdapter"/>
        protected virtual void UpdateResource(IResource resource, DataRow row)
        {
            throw new NotImplementedException("BaseGanttModelAdapter.UpdateResource method not implemented !");
        }

        /// <summary>
        /// Updates a constraint's properties from a <see cref="System.Data.DataRow">DataRow</see>.
        /// </summary>
        /// <param name="constraint">The constraint object to update.</param>
        /// <param name="row">The data row from which the property values are read.</param>
        /// <SeeAlso cref="ILOG.Views.Gantt.Data.BaseGanttModelAdapter"/>
        protected virtual void UpdateConstraint(IConstraint constraint, DataRow row)
        {
            throw new NotImplementedException("BaseGanttModelAdapter.UpdateConstraint method not implemented !");
        }

        /// <summary>
        /// Updates a reservation's properties from a <see cref="System.Data.DataRow">DataRow</see>.
        /// </summary>
        /// <param name="reservation">The reservation object to update.</param>
        /// <param name="row">The data row from which the property values are read.</param>
        /// <SeeAlso cref="ILOG.Views.Gantt.Data.BaseGanttModelAdapter"/>
        protected virtual void UpdateReservation(IReservation reservation, DataRow row)
        {
            throw new NotImplementedException("BaseGanttModelAdapter.UpdateReservation method not implemented !");
        }

        /// <summary>
        /// Retrieves the ID of the parent activity from a <see cref="System.Data.DataRow">DataRow</see>.
        /// </summary>
        /// <param name="row">The data row from which the value comes.</param>
        /// <param name="version">The version of the data in the data row to consider (Current, Original, etc.).</param>
        /// <returns>The activity ID.</returns>
        /// <SeeAlso cref="ILOG.Views.Gantt.Data.BaseGanttModelAdapter"/>
        protected virtual string GetParentActivityID(DataRow row, DataRowVersion version)
        {
            // A null parent ID places the object at the top level of the model.
            return null;
        }

        /// <summary>
        /// Retrieves the ID of the parent resource from a <see cref="System.Data.DataRow">DataRow</see>.
        /// </summary>
        /// <param name="row">The data row from which the value comes.</param>
        /// <param name="version">The version of the data in the data row to consider (Current, Original, etc.).</param>
        /// <returns>The resource ID.</returns>
        /// <SeeAlso cref="ILOG.Views.Gantt.Data.BaseGanttModelAdapter"/>
        protected virtual string GetParentResourceID(DataRow row, DataRowVersion version)
        {
            return null;
        }

        /// <summary>
        /// Retrieves the index of an activity in it its parent activity from a <see cref="System.Data.DataRow">DataRow</see>.
        /// </summary>
        /// <param name="row">The data row from which the value comes.</param>
        /// <param name="version">The version of the data in the data row to consider (Current, Original, etc.).</param>
        /// <returns>The index of an activity in its parent activity.</returns>
        /// <SeeAlso cref="ILOG.Views.Gantt.Data.BaseGanttModelAdapter"/>
        protected virtual int GetActivityIndex(DataRow row, DataRowVersion version)
        {
            // -1 means "append at the end of the parent collection". Both the comparers and the
            // Update insertion logic give this value that meaning.
            return -1;
        }

        /// <summary>
        /// Retrieves the index of a resource in its parent resource from a <see cref="System.Data.DataRow">DataRow</see>.
        /// </summary>
        /// <param name="row">The data row from which the value comes.</param>
        /// <param name="version">The version of the data in the data row to consider (Current, Original, etc.).</param>
        /// <returns>The index of a resource in its parent resource.</returns>
        /// <SeeAlso cref="ILOG.Views.Gantt.Data.BaseGanttModelAdapter"/>
        protected virtual int GetResourceIndex(DataRow row, DataRowVersion version)
        {
            return -1;
        }
        #endregion

        #region DataSet's Tables

        /// <summary>
        /// Gets the table of activities in the <see cref="System.Data.DataSet">DataSet</see>.
        /// </summary>
        /// <param name="dataset">The data set.</param>
        /// <returns>The table of activities, or null if no such table exists.</returns>
        /// <SeeAlso cref="ILOG.Views.Gantt.Data.BaseGanttModelAdapter"/>
        protected virtual DataTable GetTableForActivities(DataSet dataset)
        {
            // Each table getter returns null by default, so Fill, Update and the Check methods
            // skip that table until a subclass overrides the getter.
            return null;
        }

        /// <summary>
        /// Gets the table of resourcess in the <see cref="System.Data.DataSet">DataSet</see>.
        /// </summary>
        /// <param name="dataset">The data set.</param>
        /// <returns>The table of resources, or null if no such table exists.</returns>
        /// <SeeAlso cref="ILOG.Views.Gantt.Data.BaseGanttModelAdapter"/>
        protected virtual DataTable GetTableForResources(DataSet dataset)
        {
            return null;
        }

        /// <summary>
        /// Gets the table of constraints in the <see cref="System.Data.DataSet">DataSet</see>.
        /// </summary>
        /// <param name="dataset">The data set.</param>
        /// <returns>The table of constraints, or null if no such table exists.</returns>
        /// <SeeAlso cref="ILOG.Views.Gantt.Data.BaseGanttModelAdapter"/>
        protected virtual DataTable GetTableForConstraints(DataSet dataset)
        {
            return null;
        }

        /// <summary>
        /// Gets the table of reservations in the <see cref="System.Data.DataSet">DataSet</see>.
        /// </summary>
        /// <param name="dataset">The data set.</param>
        /// <returns>The table of reservations, or null if no such table exists.</returns>
        /// <SeeAlso cref="ILOG.Views.Gantt.Data.BaseGanttModelAdapter"/>
        protected virtual DataTable GetTableForReservations(DataSet dataset)
        {
            return null;
        }
        #endregion


        #region Fill
        // Filling a table from a diagram

        private void FillActivities(IActivityCollection activities, DataTable table, Hashtable htable)
        {
            int index = 0;
            foreach (IActivity activity in activities)
            {
                // If two rows resolve to the same activity, the later row wins the table entry and
                // the earlier one is left as it is.
                DataRow row = htable[activity] as DataRow;
                if (row == null)
                    row = table.NewRow();
                // The index counts position among siblings and starts again at 0 in each child
                // collection.
                FillActivity(row, activity, index++);
                // Only a row that was just created is detached, so existing rows are never added a
                // second time.
                if (row.RowState == DataRowState.Detached)
                    table.Rows.Add(row);
                // Recursion writes the whole activity tree into one flat table, with parents
                // written before their children.
                if (activity.ChildActivities.Count != 0)
                    FillActivities(activity.ChildActivities, table, htable);
            }
        }

        private void FillActivities(DataTable table)
        {
            // BeginLoadData turns off notifications, index upkeep and constraint checks until
            // EndLoadData is called. If a Fill method throws before then, the table stays in load
            // mode.
            table.BeginLoadData();
            Hashtable htable = new Hashtable();
            ArrayList deleted = new ArrayList();
            // Rows are matched to model objects by their Current ID. Rows that match nothing are
            // deleted, but only after the loop ends, because calling Delete on an Added row
            // removes it from the Rows collection while it is being enumerated.
            foreach (DataRow row in table.Rows)
            {
                if (row.RowState == DataRowState.Deleted)
                    continue;
                IActivity activity = FindActivity(row);
                if (activity != null)
                    htable[activity] = row;
                else
                    deleted.Add(row);
            }
            foreach (DataRow deletedRow in deleted)
                deletedRow.Delete();
            // Matched rows are reused so that their row state and any columns FillActivity does
            // not write are kept. Objects with no row get a new row.
            FillActivities(_model.Activities, table, htable);
            table.EndLoadData();
        }

        private void FillResources(IResourceCollection resources, DataTable table, Hashtable htable)
        {
            int index = 0;
            foreach (IResource resource in resources)
            {
                DataRow row = htable[resource] as DataRow;
                if (row == null)
                    row = table.NewRow();
                // The index counts position among sibling resources and restarts at 0 in each
                // child collection.
                FillResource(row, resource, index++);
                if (row.RowState == DataRowState.Detached)
                    table.Rows.Add(row);
                // The resource tree is written flat into the table, with parents before their
                // children.
                if (resource.ChildResources.Count != 0)
                    FillResources(resource.ChildResources, table, htable);
            }
        }

        private void FillResources(DataTable table)
        {
            table.BeginLoadData();
            Hashtable htable = new Hashtable();
            ArrayList deleted = new ArrayList();
            foreach (DataRow row in table.Rows)
            {
                if (row.RowState == DataRowState.Deleted)
                    continue;
                IResource resource = FindResource(row);
                if (resource != null)
                    htable[resource] = row;
                else
                    deleted.Add(row);
            }
            foreach (DataRow deletedRow in deleted)
                deletedRow.Delete();
            FillResources(_model.Resources, table, htable);
            table.EndLoadData();
        }

        private void FillConstraints(IConstraintCollection constraints, DataTable table, Hashtable htable)
        {
            foreach (IConstraint constraint in constraints)
            {
                DataRow row = htable[constraint] as DataRow;
                if (row == null)
                    row = table.NewRow();
                FillConstraint(row, constraint);
                if (row.RowState == DataRowState.Detached)
                    table.Rows.Add(row);
            }

        }

        private void FillConstraints(DataTable table)
        {
            table.BeginLoadData();
            Hashtable htable = new Hashtable();
            ArrayList deleted = new ArrayList();
            foreach (DataRow row in table.Rows)
            {
                if (row.RowState == DataRowState.Deleted)
                    continue;
                IConstraint constraint = FindConstraint(row);
                if (constraint != null)
                    htable[constraint] = row;
                else
                    deleted.Add(row);
            }
            foreach (DataRow deletedRow in deleted)
                deletedRow.Delete();
            // Constraints come from the model's flat collection, so there is no recursion and no
            // index.
            FillConstraints(_model.Constraints, table, htable);
            table.EndLoadData();
        }

        private void FillReservations(IReservationCollection reservations, DataTable table, Hashtable htable)
        {
            foreach (IReservation reservation in reservations)
            {
                DataRow row = htable[reservation] as DataRow;
                if (row == null)
                    row = table.NewRow();
                FillReservation(row, reservation);
                if (row.RowState == DataRowState.Detached)
                    table.Rows.Add(row);
            }
        }

        private void FillReservations(DataTable table)
        {
            table.BeginLoadData();
            Hashtable htable = new Hashtable();
            ArrayList deleted = new ArrayList();
            foreach (DataRow row in table.Rows)
            {
                if (row.RowState == DataRowState.Deleted)
                    continue;
                IReservation reservation = FindReservation(row);
                if (reservation != null)
                    htable[reservation] = row;
                else
                    deleted.Add(row);
            }
            foreach (DataRow deletedRow in deleted)
                deletedRow.Delete();
            // Reservations come from the model's flat collection, so there is no recursion and no
            // index.
            FillReservations(_model.Reservations, table, htable);
            table.EndLoadData();
        }

        /// <summary>
        /// Fills a data set with Gantt diagram data.
        /// </summary>
        /// <param name="dataset">The data set to fill.</param>
        /// <SeeAlso cref="ILOG.Views.Gantt.Data.BaseGanttModelAdapter"/>
        public void Fill(DataSet dataset)
        {
            // The model is checked before any table is touched, so nothing is deleted when there
            // is no model.
            if (_model == null)
                throw new NullReferenceException("GanttModelAdapter.Fill: GanttModel cannot be null !");

            DataTable table;

            // Each table is optional. A null table is skipped, so a subclass can map only part of
            // the model.
            table = GetTableForActivities(dataset);
            if (table != null)
                FillActivities(table);

            table = GetTableForResources(dataset);
            if (table != null)
                FillResources(table);

            table = GetTableForConstraints(dataset);
            if (table != null)
                FillConstraints(table);

            table = GetTableForReservations(dataset);
            if (table != null)
                FillReservations(table);
        }
        #endregion

        #region Update
        // Updating a Gantt diagram from a table

        private void UpdateActivities(DataTable table)
        {
            // A set, so that an activity reached through more than one deleted row is removed only
            // once.
            HashSet deleted = new HashSet();
            ArrayList added = new ArrayList();
            Hashtable ids = new Hashtable();

            foreach (DataRow row in table.Rows)
            {
                switch (row.RowState)
                {
                    case DataRowState.Added:
                        IActivity addedActivity = _model.NewActivity();
                        UpdateActivity(addedActivity, row);
                        added.Add(new DictionaryEntry(row, addedActivity));
                        // Only activities with a non-empty ID can be found as parents of other new
                        // rows.
                        if (addedActivity.ID != null && addedActivity.ID.Length != 0)
                            ids[addedActivity.ID] = addedActivity;
                        break;
                    case DataRowState.Deleted:
                        // Deleted and Modified rows are matched using their Original version,
                        // because the Current values of a deleted row cannot be read and an edited
                        // ID would not match the model.
                        IActivity deletedActivity = FindActivity(row, DataRowVersion.Original);
                        if (deletedActivity != null)
                            deleted.Add(deletedActivity);
                        break;
                    case DataRowState.Modified:
                        IActivity modifiedActivity = FindActivity(row, DataRowVersion.Original);
                        if (modifiedActivity != null)
                        {
                            UpdateActivity(modifiedActivity, row);
                            // Modified activities join the added list so their parent and position
                            // are read again from the row after the updates.
                            added.Add(new DictionaryEntry(row, modifiedActivity));
                        }
                        break;
                }
            }

            ICollection baseSet = deleted;
            IActivity[] deletedArray = new IActivity[baseSet.Count];
            baseSet.CopyTo(deletedArray, 0);
            // Deletions are applied before any insertion or move, so the indexes read from the
            // rows are counted against collections that no longer hold the deleted activities.
            GanttModelUtil.RemoveActivities(deletedArray, false, false);

            {
                // The comparer decides the order in which positions are applied. The default
                // comparer places explicit indexes before appended rows, so an appended row cannot
                // push an explicit index out of place.
                IComparer comparer = GetComparerForActivities();
                if (comparer != null)
                    added.Sort(comparer);
                foreach (DictionaryEntry entry in added)
                {
                    DataRow row = entry.Key as DataRow;
                    IActivity activity = entry.Value as IActivity;
                    IActivity parent = null;
                    string parentID = GetParentActivityID(row);
                    if (parentID != null && parentID.Length != 0)
                    {
                        parent = _model.FindActivity(parentID);
						// A parent added in this same Update is not yet in the model while its
						// children are placed, so it is also looked up among the IDs of activities
						// newly created from Added rows. Modified rows cannot have such a parent
						// and fall back to the top level.
						if (parent == null && row.RowState == DataRowState.Added)
							parent = ids[parentID] as IActivity;
                    }
                    IActivityCollection collection =
                        (parent != null) ? parent.ChildActivities : _model.Activities;
                    int index = GetActivityIndex(row);
					// -1 appends. Any other index is capped at the collection count, so an index
					// past the end also appends. Example: with 3 children, index 7 becomes 3.
					// Indexes below -1 are passed on as they are.
					index = (index == -1) ? collection.Count : Math.Min(index, collection.Count);
					// New activities are not yet in any collection, so they are inserted.
					// Activities that already exist are moved, which may also change their parent.
					if (row.RowState == DataRowState.Added)
						collection.Insert(index, activity);
					else
						_model.MoveActivity(activity, parent, index);
                }
            }
        }

        private void UpdateResources(DataTable table)
        {
            HashSet deleted = new HashSet();
            ArrayList added = new ArrayList();
			Hashtable ids = new Hashtable();

            foreach (DataRow row in table.Rows)
            {
                switch (row.RowState)
                {
                    case DataRowState.Added:
                        IResource addedResource = _model.NewResource();
                        UpdateResource(addedResource, row);
                        added.Add(new DictionaryEntry(row, addedResource));
						if (addedResource.ID != null && addedResource.ID.Length != 0)
							ids[addedResource.ID] = addedResource;
                        break;
                    case DataRowState.Deleted:
                        IResource deletedResource = FindResource(row, DataRowVersion.Original);
                        if (deletedResource != null)
                            deleted.Add(deletedResource);
                        break;
                    case DataRowState.Modified:
                        IResource modifiedResource = FindResource(row, DataRowVersion.Original);
                        if (modifiedResource != null)
                        {
                            UpdateResource(modifiedResource, row);
                            added.Add(new DictionaryEntry(row, modifiedResource));
                        }
                        break;
                }
            }

            ICollection baseSet = deleted;
            IResource[] deletedArray = new IResource[baseSet.Count];
            baseSet.CopyTo(deletedArray, 0);
            // Deletions come before any insertion or move, so the row indexes are counted against
            // collections that no longer hold the deleted resources.
            GanttModelUtil.RemoveResources(deletedArray, false, false);

            {
                IComparer comparer = GetComparerForResources();
                if (comparer != null)
                    added.Sort(comparer);
                foreach (DictionaryEntry entry in added)
                {
                    DataRow row = entry.Key as DataRow;
                    IResource resource = entry.Value as IResource;
                    IResource parent = null;
                    string parentID = GetParentResourceID(row);
                    if (parentID != null && parentID.Length != 0)
                    {
                        parent = _model.FindResource(parentID);
						// A parent resource created from another Added row in this pass is not in
						// the model yet, so it is found through the IDs collected above.
						if (parent == null && row.RowState == DataRowState.Added)
							parent = ids[parentID] as IResource;
                    }
                    IResourceCollection collection =
                        (parent != null) ? parent.ChildResources : _model.Resources;
                    int index = GetResourceIndex(row);
					// -1 appends. Larger indexes are capped at the collection count, for example
					// index 7 with 3 children becomes 3.
					index = (index == -1) ? collection.Count : Math.Min(index, collection.Count);
					// New resources are inserted. Resources that already exist are moved, which
					// may also change their parent.
					if (row.RowState == DataRowState.Added)
						collection.Insert(index, resource);
					else
						_model.MoveResource(resource, parent, index);
                }
            }
        }

        private void UpdateConstraints(DataTable table)
        {
            foreach (DataRow row in table.Rows)
            {
                switch (row.RowState)
                {
                    case DataRowState.Added:
                        IActivity fromActivity = FindFromActivity(row);
                        IActivity toActivity = FindToActivity(row);
                        // A constraint row whose From or To activity is not in the model is
                        // skipped and gives no error.
                        if (fromActivity != null && toActivity != null)
                        {
                            IConstraint constraint =
                                _model.NewConstraint(fromActivity, toActivity, ConstraintType.EndToStart);
                            UpdateConstraint(constraint, row);
                            _model.Constraints.Add(constraint);
                        }
                        break;
                    case DataRowState.Deleted:
                        IConstraint deletedConstraint = FindConstraint(row, DataRowVersion.Original);
                        if (deletedConstraint != null)
                            _model.Constraints.Remove(deletedConstraint);
                        break;
                    case DataRowState.Modified:
                        IConstraint modifiedConstraint = FindConstraint(row, DataRowVersion.Original);
                        if (modifiedConstraint != null)
                        {
                            // A constraint's end activities are fixed when it is created, so
                            // changing either one means removing the old constraint and building a
                            // new one. If the new end activities cannot be found, the old
                            // constraint is removed anyway and nothing replaces it.
                            if (!HasSameFromAndToActivities(modifiedConstraint, row))
                            {
                                _model.Constraints.Remove(modifiedConstraint);
                                fromActivity = FindFromActivity(row);
                                toActivity = FindToActivity(row);
                                if (fromActivity != null && toActivity != null)
                                {
                                    modifiedConstraint = _model.NewConstraint(fromActivity, toActivity, ConstraintType.EndToStart);
                                    UpdateConstraint(modifiedConstraint, row);
                                    _model.Constraints.Add(modifiedConstraint);
                                }
                            }
                            else
                            {
                                UpdateConstraint(modifiedConstraint, row);
                            }
                        }
                        break;
                }
            }
        }

        private void UpdateReservations(DataTable table)
        {
            // A placeholder resource for new reservations. It is never added to the model. If
            // UpdateReservation leaves it as the reservation's resource, the row named no resource
            // and the reservation is dropped rather than added.
            IResource temporaryResource = _model.NewResource();

            foreach (DataRow row in table.Rows)
            {
                switch (row.RowState)
                {
                    case DataRowState.Added:
                        IActivity activity = FindReservationActivity(row);
                        if (activity != null)
                        {
                            IReservation addedReservation = _model.NewReservation(activity, temporaryResource);
                            UpdateReservation(addedReservation, row);
                            // Adds the reservation only if UpdateReservation replaced the
                            // placeholder resource with a real one.
                            if (addedReservation.Resource != temporaryResource)
                                _model.Reservations.Add(addedReservation);
                        }
                        break;
                    case DataRowState.Deleted:
                        IReservation deletedReservation = FindReservation(row, DataRowVersion.Original);
                        if (deletedReservation != null)
                            _model.Reservations.Remove(deletedReservation);
                        break;
                    case DataRowState.Modified:
                        IReservation modifiedReservation = FindReservation(row, DataRowVersion.Original);
                        if (modifiedReservation != null)
                        {
                            // A reservation that moved to another activity is removed and rebuilt,
                            // because it is attached to its activity when it is created. A change
                            // of resource alone is left to UpdateReservation.
                            if (!HasSameActivity(modifiedReservation, row))
                            {
                                _model.Reservations.Remove(modifiedReservation);
                                activity = FindReservationActivity(row);
                                if (activity != null)
                                {
                                    modifiedReservation = _model.NewReservation(activity, temporaryResource);
                                    UpdateReservation(modifiedReservation, row);
                                    if (modifiedReservation.Resource != temporaryResource)
                                        _model.Reservations.Add(modifiedReservation);
                                }
                            }
                            else
                            {
                                UpdateReservation(modifiedReservation, row);
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Updates a Gantt diagram from the changes in a data set.
        /// </summary>
        /// <param name="dataset">The data set.</param>
        /// <SeeAlso cref="ILOG.Views.Gantt.Data.BaseGanttModelAdapter"/>
        public void Update(DataSet dataset)
        {
            // Throws before any table is read, so a missing model leaves the data set untouched.
            if (_model == null)
                throw new NullReferenceException("GanttModelAdapter.Update : GanttModel cannot be null !");

            DataTable table;

            // Activities and resources are handled before constraints and reservations, because
            // the latter look up activities and resources by ID, including ones added in this same
            // call.
            table = GetTableForActivities(dataset);
            if (table != null)
                UpdateActivities(table);

            table = GetTableForResources(dataset);
            if (table != null)
                UpdateResources(table);

            table = GetTableForConstraints(dataset);
            if (table != null)
                UpdateConstraints(table);

            table = GetTableForReservations(dataset);
            if (table != null)
                UpdateReservations(table);

            // This runs after all four tables are applied. It marks every row Unchanged, so a
            // second Update without further edits changes nothing. If it is turned off, the same
            // Added rows would create duplicates on the next Update.
            if (AcceptChangesDuringUpdate)
                dataset.AcceptChanges();
        }
        #endregion

        #region CheckRows

        /// <summary>
        /// Deletes all unchanged rows in the <see cref="System.Data.DataSet">DataSet</see>.
        /// </summary>
        /// <param name="dataset">The data set to modify.</param>
        /// <remarks>
        /// <para>This method is useful if you disable <c>AcceptChangesDuringUpdate</c> to test
        /// which rows has been modified by the user.</para>
        /// </remarks>
        /// <SeeAlso cref="ILOG.Views.Gantt.Data.BaseGanttModelAdapter"/>
        public void CheckUnchangedRows(DataSet dataset)
        {
            DataTable table;

            table = GetTableForActivities(dataset);
            if (table != null)
                CheckUnchangedRows(table);

            table = GetTableForResources(dataset);
            if (table != null)
                CheckUnchangedRows(table);

            table = GetTableForConstraints(dataset);
            if (table != null)
                CheckUnchangedRows(table);

            table = GetTableForReservations(dataset);
            if (table != null)
                CheckUnchangedRows(table);
        }

        internal static void CheckUnchangedRows(DataTable table)
        {
            // Select returns a copy of the rows as an array, so calling Delete on them does not
            // change the collection being enumerated.
            DataRow[] rows = table.Select("", "", DataViewRowState.Unchanged);
            if (rows == null || rows.Length == 0)
                return;
            foreach (DataRow row in rows)
                row.Delete();
        }

        /// <summary>
        /// Updates all modified rows in the <see cref="System.Data.DataSet">DataSet</see> whose values
        /// have not been changed from their original values to <c>Unchanged</c>.
        /// </summary>
        /// <param name="dataset">The data set to modify.</param>
        /// <remarks>
        /// <para>This method is useful if you disable <c>AcceptChangesDuringUpdate</c> to test
        /// which rows has been modified by the user.</para>
        /// </remarks>
        /// <SeeAlso cref="ILOG.Views.Gantt.Data.BaseGanttModelAdapter"/>
        public void CheckModifiedRows(DataSet dataset)
        {
            DataTable table;

            table = GetTableForActivities(dataset);
            if (table != null)
                CheckModifiedRows(table);

            table = GetTableForResources(dataset);
            if (table != null)
                CheckModifiedRows(table);

            table = GetTableForConstraints(dataset);
            if (table != null)
                CheckModifiedRows(table);

            table = GetTableForReservations(dataset);
            if (table != null)
                CheckModifiedRows(table);
        }

        internal static void CheckModifiedRows(DataTable table)
        {
            DataRow[] rows = table.Select("", "", DataViewRowState.ModifiedCurrent);
            if (rows == null || rows.Length == 0)
                return;
            foreach (DataRow row in rows)
            {
                bool hasDifferences = false;
                foreach (DataColumn column in row.Table.Columns)
                {
                    // A column that is null in the Original version counts as changed, and so does
                    // DBNull when its value differs. A row is returned to Unchanged only when
                    // every column equals its Original value.
                    object original = (row.HasVersion(DataRowVersion.Original)) ? row[column, DataRowVersion.Original] : null;
                    if (original == null || !original.Equals(row[column]))
                    {
                        hasDifferences = true;
                        break;
                    }
                }
                // AcceptChanges on a single row resets only that row to Unchanged, so later Update
                // calls skip it.
                if (!hasDifferences)
                    row.AcceptChanges();
            }
        }
        #endregion

        #region Comparers
        private abstract class IndexInParentComparer : IComparer
        {
            public IndexInParentComparer(BaseGanttModelAdapter adapter)
            {
                _adapter = adapter;
            }
            /// <summary>
            /// Both arguments must be DictionaryEntry values whose Key is a DataRow, which is what
            /// UpdateActivities and UpdateResources put in their "added" lists; any other object
            /// throws an InvalidCastException.
            /// </summary>
            public int Compare(object o1, object o2)
            {
                DataRow row1 = ((DictionaryEntry) o1).Key as DataRow;
                DataRow row2 = ((DictionaryEntry) o2).Key as DataRow;
                int index1 = GetIndex(row1);
                int index2 = GetIndex(row2);
                // Rows with a negative index (-1 means "append at end") sort after every explicit
                // index, so explicit positions are inserted first. Example: indexes 0 and -1
                // compare as 0 and int.MaxValue, so the index-0 row is placed before the appended
                // one.
                if (index1 < 0)
                    index1 = int.MaxValue;
                if (index2 < 0)
                    index2 = int.MaxValue;
                // Equal indexes compare as 0, and ArrayList.Sort is not stable, so rows with the
                // same index, or two appended rows, can come out in any order.
                return index1.CompareTo(index2);
            }
            protected abstract int GetIndex(DataRow row);
            protected BaseGanttModelAdapter _adapter;
        }

        private class ActivityIndexComparer : IndexInParentComparer
        {
            public ActivityIndexComparer(BaseGanttModelAdapter adapter) : base(adapter)
            {
            }
            protected override int GetIndex(DataRow row)
            {
                return _adapter.GetActivityIndex(row);
            }
        }

        private class ResourceIndexComparer : IndexInParentComparer
        {
            public ResourceIndexComparer(BaseGanttModelAdapter adapter) : base(adapter)
            {
            }
            protected override int GetIndex(DataRow row)
            {
                return _adapter.GetResourceIndex(row);
            }
        }

        #endregion

        #region Fields
        private IGanttModel _model;
        private ActivityIndexComparer _activityComparer;
        private ResourceIndexComparer _resourceComparer;
        private bool _acceptChangesDuringUpdate = true;
        #endregion
    }
}
