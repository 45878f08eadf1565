using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Globalization;
using System.Reflection;

using ILOG.Views.Gantt;

namespace ILOG.Views.Gantt.Data
{
    /// <summary>
    /// Enables to connect a DataSet and a Gantt data model.
    /// </summary>
    /// <remarks>Use the Fill and Update methods to fill a DataSet from a Gantt data model
    /// and to update the Gantt data model from a DataSet.
    /// The RowFilled and RowUpdated events are fired during the fill or update process.
    /// </remarks>
    [DesignerAttribute("ILOG.Views.Gantt.Data.Design.GenericGanttModelAdapterDesigner")]
    [DescriptionAttribute("Enables to connect a DataSet and a Gantt data model.")]
    [DefaultProperty("GanttModel")]
    public class GenericGanttModelAdapter : Component
    {
        /// <summary>
        /// Occurs when a data row is being filled.
        /// </summary>
        [DescriptionAttribute("Occurs when a data row is being filled.")]
        [CategoryAttribute("Fill")]
        public event GanttModelAdapterEventHandler RowFilled;
    
        /// <summary>
        /// Occurs when the Gantt model has been updated using a table row.
        /// </summary>
        [DescriptionAttribute("Occurs when the Gantt model has been updated using a table row.")]
        [CategoryAttribute("Update")]
        public event GanttModelAdapterEventHandler RowUpdated;
    
        /// <summary>
        /// Raises the <see cref="RowFilled" /> event with the specified
        /// arguments.
        /// </summary>
        /// <param name="e">A <see cref="GanttModelAdapterEventArgs" />.</param>
        protected virtual void OnRowFilled(GanttModelAdapterEventArgs e)
        {
            // The handler is read twice, so a handler removed on another thread between the check
            // and the call is still invoked, or the call may see null.
            if (RowFilled != null)
                RowFilled(this, e);
        }

        /// <summary>
        /// Raises the <see cref="RowUpdated" /> event with the specified
        /// arguments.
        /// </summary>
        /// <param name="e">A <see cref="GanttModelAdapterEventArgs" />.</param>
        protected virtual void OnRowUpdated(GanttModelAdapterEventArgs e)
        {
            // Same pattern as OnRowFilled. Overrides should call the base method so subscribers
            // still receive the event.
            if (RowUpdated != null)
                RowUpdated(this, e);
        }

        /// <summary>
        /// Represents a mapping between a table column and a Gantt model property.
        /// </summary>
        [TypeConverter(typeof(ColumnMappingConverter))]
        public class ColumnMapping
        {
            string _columnName;
            string _propertyName;
    
            /// <summary>
            /// The placeholder names give a mapping created from the designer's collection editor
            /// visible values to edit. They match no real column until changed.
            /// </summary>
            internal ColumnMapping()
            {
                _columnName = "ColumnName";
                _propertyName = "PropertyName";
            }
    
            /// <summary>
            /// Creates a new ColumnMapping.
            /// </summary>
            /// <param name="columnName">The name of the column.</param>
            /// <param name="propertyName">The name of the property.</param>
            public ColumnMapping(string columnName, string propertyName)
            {
                _columnName = columnName;
                _propertyName = propertyName;
            }
    
            /// <summary>
            /// Gets or sets the name of the column.
            /// </summary>
            public string ColumnName
            {
                get{ return _columnName; }
                set{ _columnName = value; }
            }

            /// <summary>
            /// Gets or sets the name of the property.
            /// </summary>
            public string PropertyName
            {
                get{ return _propertyName; }
                set{ _propertyName = value; }
            }
            
            /// <summary>
            /// Returns a string which represents this object.
            /// </summary>
            /// <returns>A string which represents this object.</returns>
            public override string ToString()
            {
                // This text is also what the converter returns for string, so it is what the
                // property grid shows for each entry.
                return "(" + _columnName + " <-> " + _propertyName + ")";
            }
        }

        // Contains the list of ColumnMappings for Activity properties.
        string _activitiesTableName = "";
        string _activityIDColumnName = "";
        string _activityParentIDColumnName = "";
        string _activityIndexColumnName = "";
        /// <summary>
        /// These mappings are applied in list order on both Fill and Update. A later mapping to the
        /// same column or property overwrites an earlier one.
        /// </summary>
        List<ColumnMapping> _activityProperties = new List<ColumnMapping>();
        
        private IGanttModel _model;
        private ActivityIndexComparer _activityComparer;
        private ResourceIndexComparer _resourceComparer;
        private bool _autoMilestone;

        /// <summary>
        /// Creates a new GenericGanttModelAdapter.
        /// </summary>
        public GenericGanttModelAdapter()
        {
            // One comparer per adapter is reused by every Update. Each comparer reads the
            // adapter's current index column name on every comparison.
            _activityComparer = new ActivityIndexComparer(this);
            _resourceComparer = new ResourceIndexComparer(this); 
        }

        /// <summary>
        /// Releases the unmanaged resources used by 
        /// the <see cref="GenericGanttModelAdapter" />, and optionally 
        /// releases the managed resources as well.
        /// </summary>
        /// <param name="disposing">If true, releases both managed 
        /// and unmanaged resources ; if false, releases only unmanaged 
        /// resources.</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Setting GanttModel to null also removes the Disposed handler from the model.
            GanttModel = null;
        }

        // ======================================================================
        // Properties
        // ======================================================================
#region Activities Mapping

        /// <summary>
        /// The name for the activities table.
        /// </summary>
        [DescriptionAttribute("The name for the activities table.")]
        [CategoryAttribute("Activities Mapping")]
        [DefaultValueAttribute("")]
        public string ActivitiesTableName
        {
            get { return _activitiesTableName; }
            set { _activitiesTableName = value; }
        }

        /// <summary>
        /// The name for the activity ID column.
        /// </summary>
        [DescriptionAttribute("The name for the activity ID column.")]
        [CategoryAttribute("Activities Mapping")]
        [DefaultValueAttribute("")]
        public string ActivityIDColumnName
        {
            get { return _activityIDColumnName; }
            set { _activityIDColumnName = value; }
        }
    
        /// <summary>
        /// The name for the activity parent ID column.
        /// </summary>
        [DescriptionAttribute("The name for the activity parent ID column.")]
        [CategoryAttribute("Activities Mapping")]
        [DefaultValueAttribute("")]
        public string ActivityParentIDColumnName
        {
            get { return _activityParentIDColumnName; }
            set { _activityParentIDColumnName = value; }
        }
        
        /// <summary>
        /// The name for the activity index column.
        /// </summary>
        [DescriptionAttribute("The name for the activity index column.")]
        [CategoryAttribute("Activities Mapping")]
        [DefaultValueAttribute("")]
        public string ActivityIndexColumnName
        {
            get { return _activityIndexColumnName; }
            set { _activityIndexColumnName = value; }
        }

        /// <summary>
        /// The mapping between activity properties and table columns.
        /// </summary>
        [DescriptionAttribute("The mapping between activity properties and table columns.")]
        [CategoryAttribute("Activities Mapping")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public List<ColumnMapping> ActivityProperties
        {
            get { return _activityProperties; }
        }
        /// <summary>
        /// The designer calls this by naming convention, so empty mapping lists are left out of
        /// generated code.
        /// </summary>
        private bool ShouldSerializeActivityProperties()
        {
            return (_activityProperties.Count != 0);
        }
#endregion

        // Contains the list of ColumnMappings for Resource properties.
        string _resourcesTableName = "";
        string _resourceIDColumnName = "";
        string _resourceParentIDColumnName = "";
        string _resourceIndexColumnName = "";
        List<ColumnMapping> _resourceProperties = new List<ColumnMapping>();
      
#region Resources Mapping

        /// <summary>
        /// The name for the resources table.
        /// </summary>
        [DescriptionAttribute("The name for the resources table.")]
        [CategoryAttribute("Resources Mapping")]
        [DefaultValueAttribute("")]
        public string ResourcesTableName
        {
            get { return _resourcesTableName; }
            set { _resourcesTableName = value; }
        }

        /// <summary>
        /// The name for the resource ID column.
        /// </summary>
        [DescriptionAttribute("The name for the resource ID column.")]
        [CategoryAttribute("Resources Mapping")]
        [DefaultValueAttribute("")]
        public string ResourceIDColumnName
        {
            get { return _resourceIDColumnName; }
            set { _resourceIDColumnName = value; }
        }
    
        /// <summary>
        /// The name for the resource parent ID column.
        /// </summary>
        [DescriptionAttribute("The name for the resource parent ID column.")]
        [CategoryAttribute("Resources Mapping")]
        [DefaultValueAttribute("")]
        public string ResourceParentIDColumnName
        {
            get { return _resourceParentIDColumnName; }
            set { _resourceParentIDColumnName = value; }
        }
        
        /// <summary>
        /// The name for the resource index column.
        /// </summary>
        [DescriptionAttribute("The name for the resource index column.")]
        [CategoryAttribute("Resources Mapping")]
        [DefaultValueAttribute("")]
        public string ResourceIndexColumnName
        {
            get { return _resourceIndexColumnName; }
            set { _resourceIndexColumnName = value; }
        }

        /// <summary>
        /// The mapping between resource properties and table columns.
        /// </summary>
        [DescriptionAttribute("The mapping between resource properties and table columns.")]
        [CategoryAttribute("Resources Mapping")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public List<ColumnMapping> ResourceProperties
        {
            get { return _resourceProperties; }
        }
        private bool ShouldSerializeResourceProperties()
        {
            return (_resourceProperties.Count != 0);
        }
#endregion

        // Contains the list of ColumnMappings for Constraint properties.
        string _constraintsTableName = "";
        string _constraintFromActivityIDColumnName = "";
        string _constraintToActivityIDColumnName = "";
        List<ColumnMapping> _constraintProperties = new List<ColumnMapping>();
#region Constraints Mapping

        /// <summary>
        /// The name for the constraints table.
        /// </summary>
        [DescriptionAttribute("The name for the constraints table.")]
        [CategoryAttribute("Constraints Mapping")]
        [DefaultValueAttribute("")]
        public string ConstraintsTableName
        {
            get { return _constraintsTableName; }
            set { _constraintsTableName = value; }
        }

        /// <summary>
        /// The name for the constraint from activity ID column.
        /// </summary>
        [DescriptionAttribute("The name for the constraint from activity ID column.")]
        [CategoryAttribute("Constraints Mapping")]
        [DefaultValueAttribute("")]
        public string ConstraintFromActivityIDColumnName
        {
            get { return _constraintFromActivityIDColumnName; }
            set { _constraintFromActivityIDColumnName = value; }
        }
    
        /// <summary>
        /// The name for the constraint to activity ID column.
        /// </summary>
        [DescriptionAttribute("The name for the constraint to activity ID column.")]
        [CategoryAttribute("Constraints Mapping")]
        [DefaultValueAttribute("")]
        public string ConstraintToActivityIDColumnName
        {
            get { return _constraintToActivityIDColumnName; }
            set { _constraintToActivityIDColumnName = value; }
        }
    
        /// <summary>
        /// The mapping between constraint properties and table columns.
        /// </summary>
        [DescriptionAttribute("The mapping between constraint properties and table columns.")]
        [CategoryAttribute("Constraints Mapping")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public List<ColumnMapping> ConstraintProperties
        {
            get { return _constraintProperties; }
        }
        private bool ShouldSerializeConstraintProperties()
        {
            return (_constraintProperties.Count != 0);
        }
#endregion

        // Contains the list of ColumnMappings for Reservation properties.
        string _reservationsTableName = "";
        string _reservationActivityIDColumnName = "";
        string _reservationResourceIDColumnName = "";
        List<ColumnMapping> _reservationProperties = new List<ColumnMapping>();

#region Reservations Mapping

        /// <summary>
        /// The name for the reservations table.
        /// </summary>
        [DescriptionAttribute("The name for the reservations table.")]
        [CategoryAttribute("Reservations Mapping")]
        [DefaultValueAttribute("")]
        public string ReservationsTableName
        {
            get { return _reservationsTableName; }
            set { _reservationsTableName = value; }
        }

        /// <summary>
        /// The name for the reservation activity ID column.
        /// </summary>
        [DescriptionAttribute("The name for the reservation activity ID column.")]
        [CategoryAttribute("Reservations Mapping")]
        [DefaultValueAttribute("")]
        public string ReservationActivityIDColumnName
        {
            get { return _reservationActivityIDColumnName; }
            set { _reservationActivityIDColumnName = value; }
        }
    
        /// <summary>
        /// The name for the reservation resource ID column.
        /// </summary>
        [DescriptionAttribute("The name for the reservation resource ID column.")]
        [CategoryAttribute("Reservations Mapping")]
        [DefaultValueAttribute("")]
        public string ReservationResourceIDColumnName
        {
            get { return _reservationResourceIDColumnName; }
            set { _reservationResourceIDColumnName = value; }
        }
    
        /// <summary>
        /// The mapping between reservation properties and table columns.
        /// </summary>
        [DescriptionAttribute("The mapping between reservation properties and table columns.")]
        [CategoryAttribute("Reservations Mapping")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public List<ColumnMapping> ReservationProperties
        {
            get { return _reservationProperties; }
        }
        private bool ShouldSerializeReservationProperties()
        {
            return (_reservationProperties.Count != 0);
        }
#endregion

        /// <summary>
        /// The Gantt data model connected to the adapter.
        /// </summary>
        [DescriptionAttribute("The Gantt data model connected to the adapter.")]
        [CategoryAttribute("Data")]
        [DefaultValue(null)]
        public IGanttModel GanttModel
        {
            get { return _model; }
            set {
                // The Disposed handler is unhooked from the previous model before switching.
                // Otherwise disposing the old model would clear the new one.
                IComponent component = _model as IComponent;
                if (component != null)
                    component.Disposed -= new EventHandler(DetachModel);
                _model = value;
                component = _model as IComponent;
                // Only models that are components can report disposal. Other models stay connected
                // until replaced.
                if (component != null)
                    component.Disposed += new EventHandler(DetachModel);
            }
        }
        private void DetachModel(object sender, EventArgs e)
        {
            // This clears the reference when the model is disposed so Fill and Update throw
            // instead of using a disposed model.
            GanttModel = null;
        }
    
        /// <summary>
        /// Indicates whether activities with a zero duration should be interpreted as 
        /// milestones.
        /// </summary>
        [DescriptionAttribute("Indicates whether activities with a zero duration should be interpreted as milestones.")]
        [CategoryAttribute("Data")]
        [DefaultValueAttribute(false)]
        public bool AutoMilestone
        {
            get { return _autoMilestone; }
            set { _autoMilestone = value; }
        }

#region Helper Methods
        // ======================================================================
        // Helper Methods
        // ======================================================================

        // ----------------------------------------------------------------------
        // Find Methods
        // ----------------------------------------------------------------------
        private IActivity FindActivity(string id)
        {
            // A null or empty ID never reaches the model lookup. This is how rows with a DBNull or
            // missing ID end up unmatched.
            if (id == null || id.Length == 0)
                return null;
            return GanttModel.FindActivity(id);
        }
        private IResource FindResource(string id)
        {
            if (id == null || id.Length == 0)
                return null;
            return GanttModel.FindResource(id);
        }
        private IConstraint FindConstraint(string fromId, string toId)
        {
            // Both IDs must be non-empty before the model is queried.
            if (fromId == null || fromId.Length == 0 ||
               toId == null || toId.Length == 0)
               return null;
            return GanttModel.FindConstraint(fromId, toId);
        }
        private IReservation FindReservation(string activityID, string resourceID)
        {
            // Both IDs must be non-empty before the model is queried.
            if (activityID == null || activityID.Length == 0 ||
               resourceID == null || resourceID.Length == 0)
               return null;
            return GanttModel.FindReservation(activityID, resourceID);
        }
        private IActivity FindActivity(DataRow row)
        {
            // This uses the current row values. A deleted row has no Current version and would
            // throw here.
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
        private IResource FindReservationResource(DataRow row)
        {
            return FindReservationResource(row, DataRowVersion.Current);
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

        // ----------------------------------------------------------------------
        // Conversion from and/or to the helper object
        // ----------------------------------------------------------------------
        /// <summary>
        /// Sets the specified property of the specified object 
        /// from a column by extracting the value from a DataRow.
        /// </summary>
        /// <remarks>If the type of the property is the same as the 
        /// type of the column, the value is directly passed to 
        /// the property by invoking the PropertyDescriptor.SetValue() method.
        /// Else uses the converter of the property to convert the value and
        /// then invokes the PropertyDescriptor.SetValue() method.</remarks>
        /// <param name="obj">The object containing the property.</param>
        /// <param name="pd">The property descriptor to which the value 
        /// must be set.</param>
        /// <param name="value">The value extracted to the DataRow.</param>
        /// <param name="column">The column from where the value come.</param>
        protected virtual void SetValueFromColumn(object obj, PropertyDescriptor pd, 
            object value, DataColumn column)
        {
            // A DBNull cell sets the property to null. For a non-nullable value type the
            // descriptor decides what that means.
            if (value == DBNull.Value)
            {
                pd.SetValue(obj, null);
                return;
            }
            // Convert the value if needed
            // then we set the property
            if ((!pd.PropertyType.IsAssignableFrom(column.DataType)) &&
                pd != null && (pd.Converter != null) &&
                (pd.Converter.CanConvertFrom(column.DataType)))
            {
                value = pd.Converter.ConvertFrom(value);
            }
            // If no conversion produced an assignable value, the property is left unchanged and no
            // error is raised.
            if ((value == null) || (pd.PropertyType.IsAssignableFrom(value.GetType())))
	            pd.SetValue(obj, value);
        }

        /// <summary>
        /// Converts the specified value to a value that can be passed 
        /// to a DataColumn.
        /// </summary>
        /// <param name="column">The destination column.</param>
        /// <param name="value">The value extracted to the corresponding property.</param>
        /// <param name="pd">The property descriptor from which the value come.</param>
        /// <returns>A value that can be passed to the specified column.</returns>
        /// <seealso cref="SetValueFromColumn"/>
        protected virtual object ConvertValueToColumn(DataColumn column, 
            object value, PropertyDescriptor pd)
        {
            // A null property value is written as DBNull rather than null, which a DataColumn
            // stores as missing.
            if (value == null)
                return DBNull.Value;

            // Convert the value if needed
            // then we add the objects to the column
            if ((!column.DataType.IsAssignableFrom(value.GetType())) &&
                pd != null && (pd.Converter != null) &&
                (pd.Converter.CanConvertTo(column.DataType)))
            {
                value = pd.Converter.ConvertTo(value, column.DataType);
            }
            if (column.DataType.IsAssignableFrom(value.GetType()))
                return value;
            // Reached when the value is not assignable and no converter could produce the column
            // type.
            throw new InvalidCastException("DataColumn and Property types differs for column.");
        }

        /// <summary>
        /// Finds the activity corresponding to
        /// the specified DataRow.
        /// </summary>
        /// <param name="row">The DataRow for which we want the associated Activity.</param>
        /// <param name="version">The DataRowVersion from which we want the value of the
        /// ID column.</param>
        /// <returns>The Activity corresponding to the DataRow or null if there is
        /// no corresponding activity.</returns>
        /// <exception cref="ArgumentException">Thrown if there is no 
        /// mapping between a table column and the ID property of the Activity.</exception>
        protected virtual IActivity FindActivity(DataRow row, DataRowVersion version)
        {
            // Throws ArgumentException if the activity ID column cannot be found in the row's
            // table.
            string id = GetActivityID(row, version);
            return FindActivity(id);
        }
    
        /// <summary>
        /// Finds the resource corresponding to
        /// the specified DataRow.
        /// </summary>
        /// <param name="row">The DataRow for which we want the associated Resource.</param>
        /// <param name="version">The DataRowVersion from which we want the value of the
        /// ID column.</param>
        /// <returns>The Resource corresponding to the DataRow or null if there is
        /// no corresponding Resource.</returns>
        /// <exception cref="ArgumentException">Thrown if there is no 
        /// mapping between a table column and the ID property of the Resource.</exception>
        protected virtual IResource FindResource(DataRow row, DataRowVersion version)
        {
            string id = GetResourceID(row, version);
            return FindResource(id);
        }
        
        /// <summary>
        /// Finds the reservation corresponding to
        /// the specified DataRow.
        /// </summary>
        /// <param name="row">The DataRow for which we want the associated Reservation.</param>
        /// <param name="version">The DataRowVersion from which we want the value of the
        /// Activity ID column and Resource ID column.</param>
        /// <returns>The Reservation corresponding to the DataRow or null if there is
        /// no corresponding Reservation.</returns>
        /// <exception cref="ArgumentException">Thrown if there is no 
        /// mapping between a table column and the activity or resource property of the Reservation.</exception>
        protected virtual IReservation FindReservation(DataRow row, DataRowVersion version)
        {
            // Both columns are read before the lookup, so a missing column throws even if the
            // other ID is empty.
            string actId = GetReservationActivityID(row, version);
            string resId = GetReservationResourceID(row, version);
            return FindReservation(actId, resId);
        }

        /// <summary>
        /// Finds the constraint corresponding to
        /// the specified DataRow.
        /// </summary>
        /// <param name="row">The DataRow for which we want the associated Constraint.</param>
        /// <param name="version">The DataRowVersion from which we want the value of the
        /// from activity ID column and to activity ID column.</param>
        /// <returns>The Constraint corresponding to the DataRow or null if there is
        /// no corresponding Constraint.</returns>
        /// <exception cref="ArgumentException">Thrown if there is no 
        /// mapping between a table column and the from or to property of the Constraint.</exception>
        protected virtual IConstraint FindConstraint(DataRow row, DataRowVersion version)
        {
            // Both columns are read before the lookup, so a missing column throws even if the
            // other ID is empty.
            string fromID = GetConstraintFromActivityID(row, version);
            string toID = GetConstraintToActivityID(row, version);
            return FindConstraint(fromID, toID);
        }

        /// <summary>
        /// Finds the from activity of the Constraint corresponding to
        /// the specified DataRow.
        /// </summary>
        /// <param name="row">The DataRow for which we want the from Activity of the 
        /// associated Constraint.</param>
        /// <param name="version">The DataRowVersion from which we want the value of the
        /// from activity ID column</param>
        /// <returns>The Activity which is the from of the Constraint corresponding 
        /// to the DataRow or null if there is no corresponding Constraint.</returns>
        /// <exception cref="ArgumentException">Thrown if there is no 
        /// mapping between a table column and the from activity property of the Constraint.</exception>
        /// <seealso cref="FindConstraint"/>
        protected virtual IActivity FindFromActivity(DataRow row, DataRowVersion version)
        {
            string id = GetConstraintFromActivityID(row, version);
            return FindActivity(id);
        }

        /// <summary>
        /// Finds the to activity of the Constraint corresponding to
        /// the specified DataRow.
        /// </summary>
        /// <param name="row">The DataRow for which we want the to Activity of the 
        /// associated Constraint.</param>
        /// <param name="version">The DataRowVersion from which we want the value of the
        /// to activity ID column</param>
        /// <returns>The Activity which is the to of the Constraint corresponding 
        /// to the DataRow or null if there is no corresponding Constraint.</returns>
        /// <exception cref="ArgumentException">Thrown if there is no 
        /// mapping between a table column and the to activity property of the Constraint.</exception>
        /// <seealso cref="FindConstraint"/>
        protected virtual IActivity FindToActivity(DataRow row, DataRowVersion version)
        {
            string id = GetConstraintToActivityID(row, version);
            return FindActivity(id);
        }
        
        /// <summary>
        /// Finds the activity of the Reservation corresponding to
        /// the specified DataRow.
        /// </summary>
        /// <param name="row">The DataRow for which we want the Activity of the 
        /// associated Reservation.</param>
        /// <param name="version">The DataRowVersion from which we want the value of the
        /// Activity ID column</param>
        /// <returns>The Activity which is in the Reservation corresponding 
        /// to the DataRow or null if there is no corresponding Reservation.</returns>
        /// <exception cref="ArgumentException">Thrown if there is no 
        /// mapping between a table column and the activity property of the Reservation.</exception>
        /// <seealso cref="FindReservation"/>
        protected virtual IActivity FindReservationActivity(DataRow row, DataRowVersion version)
        {
            string id = GetReservationActivityID(row, version);
            return FindActivity(id);
        }
   
        /// <summary>
        /// Finds the Resource of the Reservation corresponding to
        /// the specified DataRow.
        /// </summary>
        /// <param name="row">The DataRow for which we want the Resource of the 
        /// associated Reservation.</param>
        /// <param name="version">The DataRowVersion from which we want the value of the
        /// Resource ID column</param>
        /// <returns>The Resource which is in the Reservation corresponding to 
        /// the DataRow or null if there is no corresponding Reservation.</returns>
        /// <exception cref="ArgumentException">Thrown if there is no 
        /// mapping between a table column and the Resource property of the Reservation.</exception>
        /// <seealso cref="FindReservation"/>
        protected virtual IResource FindReservationResource(DataRow row, 
            DataRowVersion version)
        {
            string id = GetReservationResourceID(row, version);
            return FindResource(id);
        }
        
        /// <summary>
        /// Returns a comparer that is used to sort activities before inserting
        /// them into the model.
        /// </summary>
        /// <returns>A custom comparer that compares two instances of DictionaryEntry.</returns>
        protected virtual IComparer GetComparerForActivities()
        {
            return _activityComparer;
        }

        /// <summary>
        /// Returns a comparer that is used to sort resources before inserting
        /// them into the model.
        /// </summary>
        /// <returns>A custom comparer that compares two instances of DictionaryEntry.</returns>
        protected virtual IComparer GetComparerForResources()
        {
            return _resourceComparer;
        }
#endregion

#region Fill Methods
        // ======================================================================
        // Fill Methods
        // ======================================================================
        private void FillActivities(DataTable table)
        {
            // BeginLoadData suspends notifications, index maintenance and constraints while many
            // rows are written. EndLoadData restores them and may throw if the filled data breaks
            // a constraint.
            table.BeginLoadData();
            Hashtable htable = new Hashtable();
            ArrayList listToRemove = new ArrayList();
            // Existing rows are matched to model objects through their ID column values. The
            // hashtable then maps each model object to its row so the row is reused instead of
            // duplicated.
            foreach (DataRow row in table.Rows)
            {
                if (row.RowState == DataRowState.Deleted)
                    continue;
                IActivity activity = FindActivity(row);
                if (activity != null)
                    htable[activity] = row;
                else
                    listToRemove.Add(row);
            }
            // Be carefull : Refreshing the view may cause the end edit so 
            // we ensure that remove DataRows are marked to be deleted after the refresh
            foreach (DataRow row in listToRemove)
                row.Delete();
            // Fill is a merge. Rows with no matching model object are deleted, matched rows are
            // updated in place, and unmatched model objects get new rows.
            FillActivities(_model.Activities, table, htable);
            table.EndLoadData();
        }

        private void FillActivities(IActivityCollection activities, DataTable table, 
            Hashtable htable)
        {
            // The index restarts at 0 for each sibling list, so it is the position within the
            // parent, not within the table. Rows are written depth first: each activity, then its
            // children.
            int index = 0;
            DataRow row;
            foreach (IActivity activity in activities)
            {
                row = htable[activity] as DataRow;
                if (row == null)
                    row = table.NewRow();
                FillActivity(row, activity, index++);
                // A Detached row was just created by NewRow and must be added. A reused row that
                // became Modified is checked so that value-identical writes don't count as edits.
                if (row.RowState == DataRowState.Detached)
                    table.Rows.Add(row);
                else if (row.RowState == DataRowState.Modified)
                    CheckModifiedRow(row);
                if (activity.ChildActivities.Count != 0)
                    FillActivities(activity.ChildActivities, table, htable);
            }
        }

        private void FillResources(DataTable table)
        {
            table.BeginLoadData();
            Hashtable htable = new Hashtable();
            ArrayList listToRemove = new ArrayList();
            foreach (DataRow row in table.Rows)
            {
                if (row.RowState == DataRowState.Deleted)
                    continue;
                IResource resource = FindResource(row);
                if (resource != null)
                    htable[resource] = row;
                else
                    listToRemove.Add(row);
            }
            // Be carefull : Refreshing the view may cause the end edit so 
            // we ensure that remove DataRows are marked to be deleted after the refresh
            foreach (DataRow row in listToRemove)
                row.Delete();
            FillResources(_model.Resources, table, htable);
            table.EndLoadData();
        }

        private void FillResources(IResourceCollection resources, DataTable table,
            Hashtable htable)
        {
            // The index is per sibling list, restarting at 0 for each parent's children.
            int index = 0;
            DataRow row;
            foreach (IResource resource in resources)
            {
                row = htable[resource] as DataRow;
                if (row == null)
                    row = table.NewRow();
                FillResource(row, resource, index++);
                if (row.RowState == DataRowState.Detached)
                    table.Rows.Add(row);
                else if (row.RowState == DataRowState.Modified)
                    CheckModifiedRow(row);
                if (resource.ChildResources.Count != 0)
                    FillResources(resource.ChildResources, table, htable);
            }
        }
        private void FillConstraints(DataTable table)
        {
            table.BeginLoadData();
            Hashtable htable = new Hashtable();
            ArrayList listToRemove = new ArrayList();
            // Constraint rows are matched on the pair of from and to activity IDs, so two rows
            // with the same pair map to one constraint. Only the last such row is kept in the
            // hashtable.
            foreach (DataRow row in table.Rows)
            {
                if (row.RowState == DataRowState.Deleted)
                    continue;
                IConstraint constraint = FindConstraint(row);
                if (constraint != null)
                    htable[constraint] = row;
                else
                    listToRemove.Add(row);
            }
            // Be carefull : Refreshing the view may cause the end edit so 
            // we ensure that remove DataRows are marked to be deleted after the refresh            
            foreach (DataRow row in listToRemove)
                row.Delete();
            FillConstraints(_model.Constraints, table, htable);
            table.EndLoadData();
        }

        private void FillConstraints(IConstraintCollection constraints, DataTable table,
            Hashtable htable)
        {
            DataRow row;
            foreach (IConstraint constraint in constraints)
            {
                row = htable[constraint] as DataRow;
                if (row == null)
                    row = table.NewRow();
                FillConstraint(row, constraint);
                if (row.RowState == DataRowState.Detached)
                    table.Rows.Add(row);
                else if (row.RowState == DataRowState.Modified)
                    CheckModifiedRow(row);
            }
        }

        private void FillReservations(DataTable table)
        {
            table.BeginLoadData();
            Hashtable htable = new Hashtable();
            ArrayList listToRemove = new ArrayList();
            // Reservation rows are matched on the activity ID and resource ID pair, with the same
            // last-row-wins rule for duplicate pairs.
            foreach (DataRow row in table.Rows)
            {
                if (row.RowState == DataRowState.Deleted)
                    continue;
                IReservation reservation = FindReservation (row);
                if (reservation != null)
                    htable[reservation] = row;
                else
                    listToRemove.Add (row);
            }
            // Be carefull : Refreshing the view may cause the end edit so 
            // we ensure that remove DataRows are marked to be deleted after the refresh            
            foreach (DataRow row in listToRemove)
                row.Delete();
            FillReservations (_model.Reservations, table, htable);
            table.EndLoadData();
        }

        private void FillReservations (IReservationCollection reservations, DataTable table,
            Hashtable htable)
        {
            DataRow row;
            foreach (IReservation constraint in reservations)
            {
                row = htable[constraint] as DataRow;
                if (row == null)
                    row = table.NewRow();
                FillReservation (row, constraint);
                if (row.RowState == DataRowState.Detached)
                    table.Rows.Add (row);
                else if (row.RowState == DataRowState.Modified)
                    CheckModifiedRow (row);
            }
        }
        
        /// <summary>
        /// Fills a DataSet from the Gantt data model.
        /// </summary>
        /// <param name="dataset">The DataSet to fill.</param>
        public void Fill(DataSet dataset)
        {
            if (_model == null)
            throw new NullReferenceException("GanttModelAdapter.Fill: GanttModel cannot be null !");
        
            // A DataSet may carry any subset of the four tables. Absent tables are skipped.
            DataTable atable = GetTableForActivities(dataset);
            if (atable != null)
                FillActivities(atable);
            atable = GetTableForResources(dataset);
            if (atable != null)
                FillResources(atable);
            atable = GetTableForConstraints(dataset);
            if (atable != null)
                FillConstraints(atable);
            atable = GetTableForReservations(dataset);
            if (atable != null)
                FillReservations(atable);
        }
#endregion

#region Update Methods
        // ======================================================================
        // Update Methods
        // ======================================================================
        private void UpdateActivities(DataTable table)
        {
            // The model's activities are rebuilt from the table, not merged. Every existing
            // activity is cleared and new instances are created from NewActivity.
            _model.Activities.Clear();
            ArrayList entries = new ArrayList();
            Hashtable ht = new Hashtable();
            // Every activity is created and registered by ID before any is placed in the tree.
            // This lets a child row come before its parent row in the table.
            foreach (DataRow row in table.Rows)
            {
                if (row.RowState == DataRowState.Deleted)
                    continue;
                IActivity activity = _model.NewActivity();
                UpdateActivity(activity, row);
                entries.Add(new DictionaryEntry(row, activity));
                // Activities with a null or empty ID can't be used as parents. If two rows share
                // an ID, the later row wins as the parent target.
                if ((activity.ID != null) && (activity.ID.Length != 0))
                    ht[activity.ID] = activity;
            }
            // The sort makes lower indexes get inserted first. Each later Insert then lands at or
            // after the positions already filled among its siblings. A null comparer keeps table
            // row order.
            IComparer comparer = GetComparerForActivities();
            if (comparer != null)
                entries.Sort(comparer);
            foreach (DictionaryEntry entry in entries)
            {
                DataRow row = entry.Key as DataRow;
                IActivity activity = entry.Value as IActivity;
                IActivity parentActivity = null;
                string parentID = GetParentActivityID(row);
                if (parentID != null && parentID.Length != 0)
                    parentActivity = ht[parentID] as IActivity;
                IActivityCollection acts = ((parentActivity!=null) ? 
                                            parentActivity.ChildActivities :
                                            _model.Activities);
                int index = GetActivityIndex(row);
                // A missing index (-1) appends to the sibling list, and a larger index is clamped
                // to the current count. For example, index 5 with 2 siblings already inserted goes
                // to position 2.
                index = (index == -1 ? acts.Count : Math.Min(index, acts.Count));
                acts.Insert(index, activity);
            }
        }

        private void UpdateResources(DataTable table)
        {
            // Same rebuild rule as activities: the resources are cleared and recreated, so
            // references to old resource objects no longer point into the model.
            _model.Resources.Clear();
            ArrayList entries = new ArrayList();
            Hashtable ht = new Hashtable();
            foreach (DataRow row in table.Rows)
            {
                if (row.RowState == DataRowState.Deleted)
                    continue;
                IResource resource = _model.NewResource();
                UpdateResource(resource, row);
                entries.Add(new DictionaryEntry(row, resource));
                if ((resource.ID != null) && (resource.ID.Length != 0))
                    ht[resource.ID] = resource;
            }
            IComparer comparer = GetComparerForResources();
            if (comparer != null)
                entries.Sort(comparer);
            foreach (DictionaryEntry entry in entries)
            {
                DataRow row = entry.Key as DataRow;
                IResource resource = entry.Value as IResource;
                IResource parentResource = null;
                string parentID = GetParentResourceID(row);
                if (parentID != null && parentID.Length != 0)
                    parentResource = ht[parentID] as IResource;
                IResourceCollection acts = ((parentResource!=null) ? 
                                             parentResource.ChildResources :
                                             _model.Resources);
                int index = GetResourceIndex(row);
                // -1 appends; an index past the end is clamped to the current sibling count.
                index = (index == -1 ? acts.Count : Math.Min(index, acts.Count));
                acts.Insert(index, resource);
            }
        }

        private void UpdateConstraints(DataTable table)
        {
            // Constraints are rebuilt after activities. They must resolve both ends against the
            // freshly rebuilt activity collection.
            _model.Constraints.Clear();
            List<IConstraint> list = new List<IConstraint>();
            foreach (DataRow row in table.Rows)
            {
                if (row.RowState == DataRowState.Deleted)
                    continue;
                IActivity from = FindFromActivity(row);
                IActivity to = FindToActivity(row);
                // Rows whose from or to activity ID is empty or not in the model are skipped
                // silently.
                if (from != null && to != null)
                {
                    // EndToStart is only the starting type. A mapped column can overwrite the type
                    // in UpdateConstraint.
                    IConstraint constraint = _model.NewConstraint(from, to, ConstraintType.EndToStart);
                    UpdateConstraint(constraint, row);
                    list.Add(constraint);
                }
            }
            // All constraints are added in one call once every row has been read.
            _model.Constraints.AddRange(list.ToArray());
        }

        private void UpdateReservations(DataTable table)
        {
            // Reservations are rebuilt after activities and resources so both IDs can be resolved
            // in the new model.
            _model.Reservations.Clear();
            List<IReservation> list = new List<IReservation>();
            foreach (DataRow row in table.Rows)
            {
                if (row.RowState == DataRowState.Deleted)
                    continue;
                IActivity activity = FindReservationActivity(row);
                IResource resource = FindReservationResource(row);
                // A row naming an unknown or empty activity or resource ID creates no reservation.
                if (activity != null && resource != null)
                {
                    IReservation reservation = _model.NewReservation(activity, resource);
                    UpdateReservation(reservation, row);
                    list.Add(reservation);
                }
            }
            _model.Reservations.AddRange(list.ToArray());
        }

        /// <summary>
        /// Updates the Gantt data model from a DataSet.
        /// </summary>
        /// <param name="dataset">The DataSet from which we want to update the Gantt data model.</param>
        public void Update(DataSet dataset)
        {
            // Update and Fill both require a connected model and throw before touching any table.
            if (_model == null)
            throw new NullReferenceException("GanttModelAdapter.Update : GanttModel cannot be null !");
            
            // All four rebuilds run inside one BeginUpdate/EndUpdate pair. EndUpdate runs in
            // finally, so it still executes if a row throws partway through.
            _model.BeginUpdate();
            try {
                // Order matters: constraints and reservations look up activities and resources, so
                // those tables must be applied first. A table missing from the DataSet leaves that
                // part of the model untouched.
                DataTable table = GetTableForActivities(dataset);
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
            } finally {
                _model.EndUpdate();
            }
        }
#endregion
        
#region Misc. Methods
        private string GetDataRowString(DataRow row, DataColumn column, DataRowVersion version)
        {
            // A DBNull cell becomes an empty string through ToString. Callers treat that the same
            // as a missing ID.
            object id = row[column, version];
            if (id == null)
                return null;
            return id.ToString();
        }
        // Check if the DataRow has really been modified by the user
        // (the DataRow may be in Modified state because the scheduling component
        // is updating constraint while the user is just clicking on the activity)
        internal static void CheckModifiedRow(DataRow row)
        {
            bool edited = false;
            foreach (DataColumn column in row.Table.Columns)
            {
                // A row added since the last AcceptChanges has no Original version. It counts as
                // edited, so added rows are never accepted here.
                object val = (row.HasVersion(DataRowVersion.Original) ?
                                            row[column, DataRowVersion.Original] : null);
                // Values are compared with Equals on the boxed objects. For example, Int32 5
                // equals Int32 5, and DBNull equals DBNull.
                if (val == null || !val.Equals(row[column]))
                {
                    edited = true;
                    break;
                }
            }
            // If every column equals its original value, AcceptChanges returns the row to
            // Unchanged. A later save then won't see the row as changed.
            if (!edited)
            {
                // Reject changes took far too much time due to many calls to scheduling
                // when updating model
               row.AcceptChanges();
            }
        }

        private void SetPropertyValue(object obj, string propertyName,
                    DataRow row, string columnName)
        {
            SetPropertyValue(obj, propertyName, row, columnName, false);
        }
        private void SetPropertyValue(object obj, string propertyName, 
                    DataRow row, string columnName, bool mandatory)
        {
            // Columns[name] returns null for an unknown name. Optional mappings are then skipped,
            // while mandatory ones such as the ID throw.
            DataColumn column = row.Table.Columns[columnName];
            if (column == null) {
                if (mandatory)
                    throw new ArgumentException("Column " + columnName + 
                                                " not found !");
                return;
            }
            // Properties are resolved through TypeDescriptor, so custom type descriptors on model
            // objects are honoured. An unknown property name is ignored unless mandatory.
            PropertyDescriptor prop = TypeDescriptor.GetProperties(obj)[propertyName];
            if (prop == null) {
                if (mandatory)
                    throw new MissingMemberException("Property " + propertyName + 
                                                                        " not found !");
                return;
            }
            object value = row[column];
            SetValueFromColumn(obj, prop, value, column);
        }
        
        private void SetColumnValue(DataRow row, string columnName, 
                            object value, bool mandatory)
        {
            // A missing optional column, such as the index or parent column, is skipped, so those
            // columns are optional in the table.
            DataColumn column = row.Table.Columns[columnName];
            if (column == null) {
                if (mandatory)
                    throw new ArgumentException("Column " + columnName + " not found !");
                return;
            }
            // No property descriptor is passed, so no converter is used. The value must already
            // match the column type: an int index needs an Int32 column and a parent ID needs a
            // string column, otherwise this throws InvalidCastException.
            row[column] = ConvertValueToColumn(column, value, null);
        }
        private void SetColumnValue(DataRow row, string columnName, object value)
        {
            SetColumnValue(row, columnName, value, false);
        }

        private void SetColumnValue(DataRow row, string columnName, 
                        object obj, string property)
        {
            // During Fill a mapped column or property that cannot be found throws. During Update
            // the same mapping is skipped silently.
            DataColumn column = row.Table.Columns[columnName];
            if (column == null)
                throw new ArgumentException("Column " + columnName + " not found !");
            PropertyDescriptor prop = TypeDescriptor.GetProperties(obj)[property];
            if (prop == null)
                throw new MissingMemberException("Property " + property  + " not found !");
            object value = prop.GetValue(obj);
            // A null property value is stored as DBNull.
            row[column] = ConvertValueToColumn(column, value, prop);
        }
#endregion

#region Convert Methods
        // ======================================================================
        // Convert Methods
        // ======================================================================
        /// <summary>
        /// Returns the activity ID value from the specified DataRow for the specified version.
        /// </summary>
        /// <param name="row">The DataRow from which you want the activity ID.</param>
        /// <param name="version">The version of the value for the activity ID column.</param>
        /// <returns>The ID of the activity.</returns>
        /// <exception cref="ArgumentException">Thrown if there is no 
        /// mapping between a table column and the ID property of the Activity.</exception>
        protected virtual string GetActivityID(DataRow row, DataRowVersion version)
        {
            // The ID column is required for Fill and Update. A name that matches no column throws
            // here, before any row is written.
            DataColumn column = row.Table.Columns[ActivityIDColumnName];
            if (column == null)
                throw new ArgumentException("Column " + ActivityIDColumnName + " not found !");
            return GetDataRowString(row, column, version);
        }
    
        /// <summary>
        /// Returns the resource ID value from the specified DataRow for the specified version.
        /// </summary>
        /// <param name="row">The DataRow from which you want the resource ID.</param>
        /// <param name="version">The version of the value for the resource ID column.</param>
        /// <returns>The ID of the resource.</returns>
        /// <exception cref="ArgumentException">Thrown if there is no 
        /// mapping between a table column and the ID property of the Resource.</exception>
        protected virtual string GetResourceID(DataRow row, DataRowVersion version)
        {
            DataColumn column = row.Table.Columns[ResourceIDColumnName];
            if (column == null)
                throw new ArgumentException("Column " + ResourceIDColumnName + " not found !");
            return GetDataRowString(row, column, version);
        }

        /// <summary>
        /// Returns the activity ID value from the specified DataRow for the specified version.
        /// </summary>
        /// <param name="row">The DataRow from which you want the activity ID.</param>
        /// <param name="version">The version of the value for the activity ID column.</param>
        /// <returns>The ID of the activity.</returns>
        /// <exception cref="ArgumentException">Thrown if there is no 
        /// mapping between a table column and the activity property of the reservation.</exception>
        protected virtual string GetReservationActivityID(DataRow row, DataRowVersion version)
        {
            DataColumn column = row.Table.Columns[ReservationActivityIDColumnName];
            if (column == null)
                throw new ArgumentException("Column " + ReservationActivityIDColumnName + " not found !");
            return GetDataRowString(row, column, version);
        }
    
        /// <summary>
        /// Returns the resource ID value from the specified DataRow for the specified version.
        /// </summary>
        /// <param name="row">The DataRow from which you want the resource ID.</param>
        /// <param name="version">The version of the value for the resource ID column.</param>
        /// <returns>The ID of the resource.</returns>
        /// <exception cref="ArgumentException">Thrown if there is no 
        /// mapping between a table column and the resource property of the reservation.</exception>
        protected virtual string GetReservationResourceID(DataRow row, DataRowVersion version)
        {
            DataColumn column = row.Table.Columns[ReservationResourceIDColumnName];
            if (column == null)
                throw new ArgumentException("Column " + ReservationResourceIDColumnName + " not found !");
            return GetDataRowString(row, column, version);
        }
    
        /// <summary>
        /// Returns the ID of the from activity of the constraint from the specified DataRow which 
        /// has the specified version.
        /// </summary>
        /// <param name="row">The DataRow from which you want the from activity ID.</param>
        /// <param name="version">The version of the value for the from activity ID column.</param>
        /// <returns>The ID of the from activity of the constraint.</returns>
        /// <exception cref="ArgumentException">Thrown if there is no 
        /// mapping between a table column and the ID property of the from activity of the constraint.</exception>
        protected virtual string GetConstraintFromActivityID(DataRow row, DataRowVersion version)
        {
            DataColumn column = row.Table.Columns[ConstraintFromActivityIDColumnName];
            if (column == null)
                throw new ArgumentException("Column " + ConstraintFromActivityIDColumnName + " not found !");
            return GetDataRowString(row, column, version);
        }
    
        /// <summary>
        /// Returns the ID of the to activity of the constraint from the specified DataRow which 
        /// has the specified version.
        /// </summary>
        /// <param name="row">The DataRow from which you want the to activity ID.</param>
        /// <param name="version">The version of the value for the to activity ID column.</param>
        /// <returns>The ID of the to activity of the constraint.</returns>
        /// <exception cref="ArgumentException">Thrown if there is no 
        /// mapping between a table column and the ID property of the to activity of the constraint.</exception>
        protected virtual string GetConstraintToActivityID(DataRow row, DataRowVersion version)
        {
            DataColumn column = row.Table.Columns[ConstraintToActivityIDColumnName];
            if (column == null)
                throw new ArgumentException("Column " + ConstraintToActivityIDColumnName + " not found !");
            return GetDataRowString(row, column, version);
        }
    
        /// <summary>
        /// Returns the ID of the parent activity of an activity from the specified DataRow which 
        /// has the specified version.
        /// </summary>
        /// <param name="row">The DataRow from which you want the ID of the parent activity.</param>
        /// <param name="version">The version of the value for the activity parent ID column.</param>
        /// <returns>The ID of the parent of the activity.</returns>
        protected virtual string GetParentActivityID(DataRow row, DataRowVersion version)
        {
            DataColumn column = row.Table.Columns[ActivityParentIDColumnName];
            // Without a parent column every activity is treated as top level.
            if (column == null)
                return string.Empty;   
            return GetDataRowString(row, column, version);
        }
    
        /// <summary>
        /// Returns the ID of the parent resource of a resource from the specified DataRow which 
        /// has the specified version.
        /// </summary>
        /// <param name="row">The DataRow from which you want the ID of the parent resource.</param>
        /// <param name="version">The version of the value for the resource parent ID column.</param>
        /// <returns>The ID of the parent of the resource.</returns>
        protected virtual string GetParentResourceID(DataRow row, DataRowVersion version)
        {
            DataColumn column = row.Table.Columns[ResourceParentIDColumnName];
            // Without a parent column every resource is treated as top level.
            if (column == null)
                return string.Empty;   
            return GetDataRowString(row, column, version);
        }
    
        /// <summary>
        /// Returns the activity index value from the specified DataRow for the specified version.
        /// </summary>
        /// <param name="row">The DataRow from which you want the activity index.</param>
        /// <param name="version">The version of the value for the activity index column.</param>
        /// <returns>The index of the activity.</returns>
        protected virtual int GetActivityIndex(DataRow row, DataRowVersion version)
        {
            DataColumn column = row.Table.Columns[ActivityIndexColumnName];
            // Without an index column every activity keeps the order the comparer leaves it in,
            // and is appended.
            if (column == null)
                return -1;
            // A null index cell means "no index" and behaves like a missing column: the row is
            // appended.
            if (row.IsNull(column, version))
                return -1;
            // The index column must hold Int32 values. Any other column type makes this unboxing
            // cast throw InvalidCastException.
            return (int)row[column, version];
        }
    
        /// <summary>
        /// Returns the resource index value from the specified DataRow for the specified version.
        /// </summary>
        /// <param name="row">The DataRow from which you want the resource index.</param>
        /// <param name="version">The version of the value for the resource index column.</param>
        /// <returns>The index of the resource.</returns>
        protected virtual int GetResourceIndex(DataRow row, DataRowVersion version)
        {
            DataColumn column = row.Table.Columns[ResourceIndexColumnName];
            if (column == null)
                return -1;
            if (row.IsNull(column, version))
                return -1;
            return (int)row[column, version];
        }
#endregion

#region Table Methods
        // ======================================================================
        // Table Methods
        // ======================================================================
        /// <summary>
        /// Returns the table used to fill or update the Activities of the Gantt model.
        /// </summary>
        /// <param name="dataset">The DataSet which contains the table.</param>
        /// <returns>The DataTable use to fil or update the Activities of the Gantt model
        /// from the DataSet.</returns>
        protected virtual DataTable GetTableForActivities(DataSet dataset)
        {
            // DataSet.Tables returns null for an unknown name, and Fill and Update skip that
            // table.
            return dataset.Tables[ActivitiesTableName];
        }
    
        /// <summary>
        /// Returns the table used to fill or update the Resources of the Gantt model.
        /// </summary>
        /// <param name="dataset">The DataSet which contains the table.</param>
        /// <returns>The DataTable use to fil or update the Resources of the Gantt model
        /// from the DataSet.</returns>
        protected virtual DataTable GetTableForResources(DataSet dataset)
        {
            return dataset.Tables[ResourcesTableName];
        }
    
        /// <summary>
        /// Returns the table used to fill or update the Constraints of the Gantt model.
        /// </summary>
        /// <param name="dataset">The DataSet which contains the table.</param>
        /// <returns>The DataTable use to fil or update the Constraints of the Gantt model
        /// from the DataSet.</returns>
        protected virtual DataTable GetTableForConstraints(DataSet dataset)
        {
            return dataset.Tables[ConstraintsTableName];
        }

        /// <summary>
        /// Returns the table used to fill or update the Reservations of the Gantt model.
        /// </summary>
        /// <param name="dataset">The DataSet which contains the table.</param>
        /// <returns>The DataTable use to fil or update the Reservations of the Gantt model
        /// from the DataSet.</returns>
        protected virtual DataTable GetTableForReservations(DataSet dataset)
        {
            return dataset.Tables[ReservationsTableName];
        }
#endregion

#region Fill
        // ======================================================================
        // Fill helper methods
        // ======================================================================
        /// <summary>
        /// Fills a DataRow from an Activity and an index.
        /// </summary>
        /// <param name="row">The DataRow to fill.</param>
        /// <param name="activity">The Activity from which we get the values.</param>
        /// <param name="index">The index of the Activity.</param>
        protected virtual void FillActivity(DataRow row, IActivity activity, int index)
        {
            // We set again the ID column value
            // For example if a column value is not set because it comes from a
            // table previously associated to the data model and no mapping has been
            // perform while the user has defined the mapping, then the ID column value
            // is corrupted.
            SetColumnValue(row, ActivityIDColumnName, activity.ID, true);
            // Update index and parent id data
            SetColumnValue(row, ActivityIndexColumnName, index);
            // Top-level activities get an empty parent ID, which Update reads back as "no parent".
            string parent = (activity.Parent != null ? activity.Parent.ID : "");
            SetColumnValue(row, ActivityParentIDColumnName, parent);
            // Get the property for all column mappings
            foreach (ColumnMapping map in _activityProperties)
                SetColumnValue(row, map.ColumnName, activity, map.PropertyName);
            // Affect to others columns
            GanttModelAdapterEventArgs e =
                new GanttModelAdapterEventArgs(row, activity);
            // RowFilled is raised last so handlers can overwrite mapped columns or fill unmapped
            // ones.
            OnRowFilled(e);
        }
    
        /// <summary>
        ///Fills a DataRow from a Resource and an index.
        /// </summary>
        /// <param name="row">The DataRow to fill.</param>
        /// <param name="resource">The Resource from which we get the values.</param>
        /// <param name="index">The index of the Resource.</param>
        protected virtual void FillResource(DataRow row, IResource resource, int index)
        {
            // We set again the ID column value
            // For example if a column value is not set because it comes from a
            // table previously associated to the data model and no mapping has been
            // perform while the user has defined the mapping, then the ID column value
            // is corrupted.
            SetColumnValue(row, ResourceIDColumnName, resource.ID, true);
            // Update index and parent id data
            SetColumnValue(row, ResourceIndexColumnName, index);
            // Top-level resources store an empty parent ID, read back as top level.
            string parent = (resource.Parent != null ? resource.Parent.ID : "");
            SetColumnValue(row, ResourceParentIDColumnName, parent);
            foreach (ColumnMapping map in _resourceProperties)
                SetColumnValue(row, map.ColumnName, resource, map.PropertyName);
            // Affect to others columns
            GanttModelAdapterEventArgs e =
                new GanttModelAdapterEventArgs(row, resource);
            OnRowFilled(e);
        }
    
        /// <summary>
        /// Fills a DataRow from a Constraint.
        /// </summary>
        /// <param name="row">The DataRow to fill.</param>
        /// <param name="constraint">The Constraint from which we get the values.</param>
        protected virtual void FillConstraint(DataRow row, IConstraint constraint)
        {
            // We set again the ID column values
            // For example if a column value is not set because it comes from a
            // table previously associated to the data model and no mapping has been
            // perform while the user has defined the mapping, then the ID column value
            // is corrupted.
            SetColumnValue(row, ConstraintFromActivityIDColumnName, constraint.FromActivity.ID, true);
            // Both ends are mandatory because Fill and Update identify a constraint row only by
            // this pair of IDs.
            SetColumnValue(row, ConstraintToActivityIDColumnName, constraint.ToActivity.ID, true);
            foreach (ColumnMapping map in _constraintProperties)
                SetColumnValue(row, map.ColumnName, constraint, map.PropertyName);
            // Affect to others columns
            GanttModelAdapterEventArgs e = 
                new GanttModelAdapterEventArgs(row, constraint);
            OnRowFilled(e);
        }
        /// <summary>
        /// Fills a DataRow from a Reservation.
        /// </summary>
        /// <param name="row">The DataRow to fill.</param>
        /// <param name="reservation">The Reservation from which we get the values.</param>
        protected virtual void FillReservation (DataRow row, IReservation reservation)
        {
            // We set again the ID column values
            // For example if a column value is not set because it comes from a
            // table previously associated to the data model and no mapping has been
            // perform while the user has defined the mapping, then the ID column value
            // is corrupted.
            SetColumnValue (row, ReservationActivityIDColumnName, reservation.Activity.ID, true);
            // Both IDs are mandatory because they are the only key used to match a reservation row
            // to a reservation.
            SetColumnValue (row, ReservationResourceIDColumnName, reservation.Resource.ID, true);
            foreach (ColumnMapping map in _reservationProperties)
                SetColumnValue (row, map.ColumnName, reservation, map.PropertyName);
            // Affect to others columns
            GanttModelAdapterEventArgs e =
                new GanttModelAdapterEventArgs(row, reservation);
            OnRowFilled (e);
        }
#endregion

#region Update
        // ======================================================================
        // Update helper methods
        // ======================================================================
        /// <summary>
        /// Fills an Activity from a DataRow.
        /// </summary>
        /// <param name="activity">The Activity to fill.</param>
        /// <param name="row">The DataRow from which we get the values.</param>
        protected virtual void UpdateActivity(IActivity activity, DataRow row)
        {
            // ID is always read and is mandatory: a missing ID column throws ArgumentException,
            // and an ID property missing from the activity throws MissingMemberException.
            SetPropertyValue(activity, "ID", row, ActivityIDColumnName, true);
            foreach (ColumnMapping map in _activityProperties)
                SetPropertyValue(activity, map.PropertyName, row, map.ColumnName);
            // This runs after the mapped properties so Duration already holds the row's value. A
            // zero duration sets Milestone to true, and any other duration sets it to false,
            // overriding a mapped Milestone column.
            if (AutoMilestone)
                activity.Milestone = (activity.Duration.Ticks == 0);
            // Affect to others columns
            GanttModelAdapterEventArgs e = 
                new GanttModelAdapterEventArgs(row, activity);
            // RowUpdated is raised after the mappings so handlers see the filled object and can
            // set properties that have no mapping.
            OnRowUpdated(e);
        }
    
        /// <summary>
        /// Fills a Resource from a DataRow.
        /// </summary>
        /// <param name="resource">The Resource to fill.</param>
        /// <param name="row">The DataRow from which we get the values.</param>
        protected virtual void UpdateResource(IResource resource, DataRow row)
        {
            SetPropertyValue(resource, "ID", row, ResourceIDColumnName, true);
            foreach (ColumnMapping map in _resourceProperties)
                SetPropertyValue(resource, map.PropertyName, row, map.ColumnName);
            // Affect to others columns
            GanttModelAdapterEventArgs e =
                new GanttModelAdapterEventArgs(row, resource);
            OnRowUpdated(e);
        }
    
        /// <summary>
        /// Fills a constraint from a DataRow.
        /// </summary>
        /// <param name="constraint">The Constraint to be filled.</param>
        /// <param name="row">The DataRow from which we get the values.</param>
        protected virtual void UpdateConstraint(IConstraint constraint, DataRow row)
        {
            // Constraints have no ID column to copy. Their identity comes from the from and to
            // activities chosen in UpdateConstraints.
            foreach (ColumnMapping map in _constraintProperties)
                SetPropertyValue(constraint, map.PropertyName, row, map.ColumnName);
            // Affect to others columns
            GanttModelAdapterEventArgs e = 
                new GanttModelAdapterEventArgs(row, constraint);
            OnRowUpdated(e);
        }
        /// <summary>
        /// Fills a reservation from a DataRow.
        /// </summary>
        /// <param name="reservation">The Reservation to be filled.</param>
        /// <param name="row">The DataRow from which we get the values.</param>
        protected virtual void UpdateReservation (IReservation reservation, DataRow row)
        {
            // The activity and resource are fixed at creation in UpdateReservations. Only the
            // mapped extra properties are copied here.
            foreach (ColumnMapping map in _reservationProperties)
                SetPropertyValue (reservation, map.PropertyName, row, map.ColumnName);
            // Affect to others columns
            GanttModelAdapterEventArgs e =
                new GanttModelAdapterEventArgs(row, reservation);
            OnRowUpdated (e);
        }

#endregion

        // Type converter for ColumnMapping
        internal class ColumnMappingConverter : TypeConverter
        {
            public ColumnMappingConverter()
            {
            }
              
            public override bool CanConvertTo(ITypeDescriptorContext context,
                                                Type destinationType)
            {
                // InstanceDescriptor support lets designer serialization emit a call to new
                // ColumnMapping(column, property) for each list entry.
                if (destinationType == typeof(InstanceDescriptor))
                {
                    return true;
                }
                return base.CanConvertTo(context, destinationType);
            }
    
            public override object ConvertTo(ITypeDescriptorContext context,
                                CultureInfo culture, object value, Type destinationType)
            {
                if( value is ColumnMapping )
                {
                    ColumnMapping mapping = (ColumnMapping) value;
    
                    if ( destinationType == typeof(string) )
                    {
                         return mapping.ToString();
                    }
                    if ( destinationType == typeof( InstanceDescriptor ) )
                    {
                         Type[] types =
                            new Type[]{typeof(string),typeof(string)};
                         // The public two-string constructor is looked up rather than the internal
                         // parameterless one, so generated code can call it from another assembly.
                         ConstructorInfo ctor = typeof(ColumnMapping).
                                                    GetConstructor(types);
                         if( ctor != null ) 
                         {
                            object[] arguments = new object[] {mapping.ColumnName,
                                                                mapping.PropertyName};
                            return new InstanceDescriptor(ctor,arguments);
                         }
                    }
                }
                // Other destination types, or values that are not a ColumnMapping, fall back to
                // the base converter.
                return base.ConvertTo(context, culture, value, destinationType);
            } //ConvertTo
        }// ColumnMappingConverter

        /// <summary>
        /// Compares two instances of DictionaryEntry by comparing the index
        /// value returned for each row.
        /// </summary>
        private abstract class IndexInParentComparer : IComparer
        {
            protected GenericGanttModelAdapter _adapter;
            
            /// <summary>
            /// Returns -1 when the row has no index; Compare treats that as "last".
            /// </summary>
            protected abstract int GetIndex(DataRow row);
            
            /// <summary>
            /// Creates a new IndexInParentComparer.
            /// </summary>
            public IndexInParentComparer(GenericGanttModelAdapter adapter)
            {
                _adapter = adapter;
            }
        
            /// <summary>
            /// Compares two instances of DictionaryEntry by comparing the index
            /// value returned for each row.
            /// </summary>
            /// <param name="o1">An object to compare,</param>
            /// <param name="o2">An object to compare.</param>
            /// <remarks>
            /// GetIndex returns -1 if no index but we want such rows 
            /// to be inserted at the end so we compare using Maxvalue instead.
            /// </remarks>
            public int Compare(object o1, object o2)
            {
                // Entries are (DataRow, model object) pairs built by UpdateActivities and
                // UpdateResources. Only the row's index column is compared; the object is never
                // looked at.
                DictionaryEntry entry = (DictionaryEntry)o1;
                DataRow row1 = entry.Key as DataRow;
                DataRow row2 = ((DictionaryEntry)o2).Key as DataRow;
                int i1 = GetIndex(row1);
                int i2 = GetIndex(row2);
                // A row with no index (-1) sorts after every indexed row. For example, indexes {2,
                // -1, 0} sort as 0, 2, -1.
                if (i1 < 0)
                    i1 = Int32.MaxValue;
                if (i2 < 0)
                    i2 = Int32.MaxValue;
                // ArrayList.Sort is not stable, so rows with equal indexes, or with no index, may
                // come out in any order relative to each other.
                return i1.CompareTo(i2);
            }
        }
    
        /// <summary>
        /// Compares two instances of DictionaryEntry by comparing the index
        /// value returned for each row.
        /// </summary>
        private class ActivityIndexComparer : IndexInParentComparer
        {
            /// <summary>
            /// Creates a new ActivityIndexComparer.
            /// </summary>
            public ActivityIndexComparer(GenericGanttModelAdapter adapter) :
                    base(adapter)
            {
            }
            
            protected override int GetIndex(DataRow row)
            {
                return _adapter.GetActivityIndex(row);
            }
        }
        
        /// <summary>
        /// Compares two instances of DictionaryEntry by comparing the index
        /// value returned for each row.
        /// </summary>
        private class ResourceIndexComparer : IndexInParentComparer
        {
            /// <summary>
            /// Creates a new ResourceIndexComparer.
            /// </summary>
            public ResourceIndexComparer(GenericGanttModelAdapter adapter) :
                    base(adapter)
            {
            }
            
            protected override int GetIndex(DataRow row)
            {
                return _adapter.GetResourceIndex(row);
            }
        }
    }
}
