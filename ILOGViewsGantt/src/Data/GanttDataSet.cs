/*
 * Holds a gantt model as four tables, Activities, Resources, Constraints and Reservations, each a
 * typed DataTable paired with a typed DataRow. The constructor creates the four tables once and
 * adds them to the set, and the read-only properties hand out those same instances. Each table
 * adds its columns in its constructor and keeps the DataColumn objects it gets back. Its rows
 * cache their table and read and write cells through those column objects, so each row property is
 * a typed view of one cell. Activities and resources are keyed by ID; the other two tables refer
 * to them by ID strings and have no key.
 */
using System;
using System.ComponentModel;
using System.Data;

namespace ILOG.Views.Gantt.Data
{
    /// <summary>
    /// A typed data set with one table for each kind of item of a gantt model, read and written
    /// by <see cref="GanttModelAdapter"/>. Activities and resources are nested through their
    /// ParentID and IndexInParent columns.
    /// </summary>
    [Serializable]
    [DesignerCategory("code")]
    [ToolboxItem(true)]
    public class GanttDataSet : DataSet
    {
        /// <summary>
        /// Created once by the constructor and never replaced, so these are the same objects found
        /// in Tables.
        /// </summary>
        private ActivitiesDataTable _activities;
        private ResourcesDataTable _resources;
        private ConstraintsDataTable _constraints;
        private ReservationsDataTable _reservations;

        public GanttDataSet()
        {
            // Used with the table names as element names when the set is written as XML.
            DataSetName = "GanttDataSet";
            _activities = new ActivitiesDataTable();
            _resources = new ResourcesDataTable();
            _constraints = new ConstraintsDataTable();
            _reservations = new ReservationsDataTable();
            // Tables are added in this order, so Tables[0] to Tables[3] are activities, resources,
            // constraints and reservations; each name comes from the table's own constructor, and
            // the four differ, as a DataSet requires.
            Tables.Add(_activities);
            Tables.Add(_resources);
            Tables.Add(_constraints);
            Tables.Add(_reservations);
        }

        /// <summary>
        /// Content visibility makes a designer serialize the table's contents rather than assign a
        /// new table, which the getter-only property could not accept.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ActivitiesDataTable Activities
        {
            get { return _activities; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ResourcesDataTable Resources
        {
            get { return _resources; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ConstraintsDataTable Constraints
        {
            get { return _constraints; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ReservationsDataTable Reservations
        {
            get { return _reservations; }
        }

        /// <summary>The activities: one row per activity, parents before children is not required.</summary>
        public class ActivitiesDataTable : DataTable
        {
            /// <summary>
            /// Internal, so only the set creates this table; the fixed order of Columns.Add fixes
            /// the ordinals, from ID at 0 to AllowSummary at 10.
            /// </summary>
            internal ActivitiesDataTable() : base("Activities")
            {
                IDColumn = Columns.Add("ID", typeof(string));
                NameColumn = Columns.Add("Name", typeof(string));
                // StartTime, Duration and EndTime are separate cells; nothing here keeps them
                // consistent with each other, so whoever fills a row must.
                StartTimeColumn = Columns.Add("StartTime", typeof(DateTime));
                DurationColumn = Columns.Add("Duration", typeof(long));
                EndTimeColumn = Columns.Add("EndTime", typeof(DateTime));
                InfoColumn = Columns.Add("Info", typeof(string));
                MilestoneColumn = Columns.Add("Milestone", typeof(bool));
                WorkCompleteColumn = Columns.Add("WorkComplete", typeof(float));
                IndexInParentColumn = Columns.Add("IndexInParent", typeof(int));
                // ParentID holds another activity's ID as a plain string; the set declares no
                // relation, so an unknown parent ID is not rejected here.
                ParentIDColumn = Columns.Add("ParentID", typeof(string));
                AllowSummaryColumn = Columns.Add("AllowSummary", typeof(bool));
                // Keying on ID makes adding a row with a duplicate ID raise ConstraintException
                // and a null ID raise NoNullAllowedException, and lets Rows.Find look a row up by
                // ID.
                PrimaryKey = new DataColumn[] { IDColumn };
            }

            /// <summary>
            /// Set once in the constructor from the columns Columns.Add returns; the row class
            /// reads cells through these objects rather than by name.
            /// </summary>
            public DataColumn IDColumn { get; private set; }
            public DataColumn NameColumn { get; private set; }
            public DataColumn StartTimeColumn { get; private set; }
            public DataColumn DurationColumn { get; private set; }
            public DataColumn EndTimeColumn { get; private set; }
            public DataColumn InfoColumn { get; private set; }
            public DataColumn MilestoneColumn { get; private set; }
            public DataColumn WorkCompleteColumn { get; private set; }
            public DataColumn IndexInParentColumn { get; private set; }
            public DataColumn ParentIDColumn { get; private set; }
            public DataColumn AllowSummaryColumn { get; private set; }

            /// <summary>
            /// Names the row class for the DataTable machinery, matching the type NewRowFromBuilder
            /// creates.
            /// </summary>
            protected override Type GetRowType()
            {
                return typeof(ActivitiesRow);
            }

            /// <summary>
            /// Called whenever the table creates a row, including NewRow, so every row here is an
            /// ActivitiesRow and the cast in its constructor holds.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ActivitiesRow(builder);
            }
        }

        public class ActivitiesRow : DataRow
        {
            private ActivitiesDataTable _table;

            internal ActivitiesRow(DataRowBuilder builder) : base(builder)
            {
                // Cached once; the cast succeeds because only ActivitiesDataTable builds this row
                // type.
                _table = (ActivitiesDataTable)Table;
            }

            /// <summary>
            /// Each getter casts the cell directly, so reading a cell that holds DBNull, as a new
            /// row does before assignment, throws InvalidCastException; test IsNull on the column
            /// first.
            /// </summary>
            public string ID { get { return (string)this[_table.IDColumn]; } set { this[_table.IDColumn] = value; } }
            public string Name { get { return (string)this[_table.NameColumn]; } set { this[_table.NameColumn] = value; } }
            public DateTime StartTime { get { return (DateTime)this[_table.StartTimeColumn]; } set { this[_table.StartTimeColumn] = value; } }
            public long Duration { get { return (long)this[_table.DurationColumn]; } set { this[_table.DurationColumn] = value; } }
            public DateTime EndTime { get { return (DateTime)this[_table.EndTimeColumn]; } set { this[_table.EndTimeColumn] = value; } }
            public string Info { get { return (string)this[_table.InfoColumn]; } set { this[_table.InfoColumn] = value; } }
            public bool Milestone { get { return (bool)this[_table.MilestoneColumn]; } set { this[_table.MilestoneColumn] = value; } }
            /// <summary>
            /// Stored as given; the table does not hold it to the 0 to 1 range.
            /// </summary>
            public float WorkComplete { get { return (float)this[_table.WorkCompleteColumn]; } set { this[_table.WorkCompleteColumn] = value; } }
            /// <summary>
            /// The stored position among siblings; the table does not check that siblings have
            /// distinct or contiguous indices.
            /// </summary>
            public int IndexInParent { get { return (int)this[_table.IndexInParentColumn]; } set { this[_table.IndexInParentColumn] = value; } }
            public string ParentID { get { return (string)this[_table.ParentIDColumn]; } set { this[_table.ParentIDColumn] = value; } }
            public bool AllowSummary { get { return (bool)this[_table.AllowSummaryColumn]; } set { this[_table.AllowSummaryColumn] = value; } }
        }

        /// <summary>The resources.</summary>
        public class ResourcesDataTable : DataTable
        {
            /// <summary>
            /// Same pattern as the activity table: fixed column order, ID as the key, and a
            /// ParentID that names another resource row with no relation enforcing it.
            /// </summary>
            internal ResourcesDataTable() : base("Resources")
            {
                IDColumn = Columns.Add("ID", typeof(string));
                NameColumn = Columns.Add("Name", typeof(string));
                InfoColumn = Columns.Add("Info", typeof(string));
                MaxUnitsColumn = Columns.Add("MaxUnits", typeof(float));
                IndexInParentColumn = Columns.Add("IndexInParent", typeof(int));
                ParentIDColumn = Columns.Add("ParentID", typeof(string));
                // Duplicate or null resource IDs are rejected when a row is added, as in the
                // activity table.
                PrimaryKey = new DataColumn[] { IDColumn };
            }

            public DataColumn IDColumn { get; private set; }
            public DataColumn NameColumn { get; private set; }
            public DataColumn InfoColumn { get; private set; }
            public DataColumn MaxUnitsColumn { get; private set; }
            public DataColumn IndexInParentColumn { get; private set; }
            public DataColumn ParentIDColumn { get; private set; }

            protected override Type GetRowType()
            {
                return typeof(ResourcesRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ResourcesRow(builder);
            }
        }

        public class ResourcesRow : DataRow
        {
            private ResourcesDataTable _table;

            internal ResourcesRow(DataRowBuilder builder) : base(builder)
            {
                // Same cached-table pattern as ActivitiesRow; the cast holds because only
                // ResourcesDataTable builds these rows.
                _table = (ResourcesDataTable)Table;
            }

            public string ID { get { return (string)this[_table.IDColumn]; } set { this[_table.IDColumn] = value; } }
            public string Name { get { return (string)this[_table.NameColumn]; } set { this[_table.NameColumn] = value; } }
            public string Info { get { return (string)this[_table.InfoColumn]; } set { this[_table.InfoColumn] = value; } }
            /// <summary>
            /// The column has no default, so a new row holds DBNull here and this getter throws
            /// until a value is assigned.
            /// </summary>
            public float MaxUnits { get { return (float)this[_table.MaxUnitsColumn]; } set { this[_table.MaxUnitsColumn] = value; } }
            public int IndexInParent { get { return (int)this[_table.IndexInParentColumn]; } set { this[_table.IndexInParentColumn] = value; } }
            public string ParentID { get { return (string)this[_table.ParentIDColumn]; } set { this[_table.ParentIDColumn] = value; } }
        }

        /// <summary>The constraints between activities.</summary>
        public class ConstraintsDataTable : DataTable
        {
            /// <summary>
            /// No primary key: the same FromActivityID and ToActivityID pair may occur in several
            /// rows, and neither ID is checked against the activity table.
            /// </summary>
            internal ConstraintsDataTable() : base("Constraints")
            {
                FromActivityIDColumn = Columns.Add("FromActivityID", typeof(string));
                ToActivityIDColumn = Columns.Add("ToActivityID", typeof(string));
                // Stored as text, not as the ConstraintType the model interfaces use, so the code
                // that reads and writes rows must convert between the two.
                TypeColumn = Columns.Add("Type", typeof(string));
                InfoColumn = Columns.Add("Info", typeof(string));
            }

            public DataColumn FromActivityIDColumn { get; private set; }
            public DataColumn ToActivityIDColumn { get; private set; }
            public DataColumn TypeColumn { get; private set; }
            public DataColumn InfoColumn { get; private set; }

            protected override Type GetRowType()
            {
                return typeof(ConstraintsRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ConstraintsRow(builder);
            }
        }

        public class ConstraintsRow : DataRow
        {
            private ConstraintsDataTable _table;

            internal ConstraintsRow(DataRowBuilder builder) : base(builder)
            {
                _table = (ConstraintsDataTable)Table;
            }

            public string FromActivityID { get { return (string)this[_table.FromActivityIDColumn]; } set { this[_table.FromActivityIDColumn] = value; } }
            public string ToActivityID { get { return (string)this[_table.ToActivityIDColumn]; } set { this[_table.ToActivityIDColumn] = value; } }
            public string Type { get { return (string)this[_table.TypeColumn]; } set { this[_table.TypeColumn] = value; } }
            public string Info { get { return (string)this[_table.InfoColumn]; } set { this[_table.InfoColumn] = value; } }
        }

        /// <summary>The reservations of resources by activities.</summary>
        public class ReservationsDataTable : DataTable
        {
            /// <summary>
            /// Also keyless: an activity and resource pair may repeat, and neither ID is checked
            /// against the other tables.
            /// </summary>
            internal ReservationsDataTable() : base("Reservations")
            {
                ActivityIDColumn = Columns.Add("ActivityID", typeof(string));
                ResourceIDColumn = Columns.Add("ResourceID", typeof(string));
                // No check relates this value to the MaxUnits of the referenced resource.
                UnitsColumn = Columns.Add("Units", typeof(float));
                InfoColumn = Columns.Add("Info", typeof(string));
            }

            public DataColumn ActivityIDColumn { get; private set; }
            public DataColumn ResourceIDColumn { get; private set; }
            public DataColumn UnitsColumn { get; private set; }
            public DataColumn InfoColumn { get; private set; }

            protected override Type GetRowType()
            {
                return typeof(ReservationsRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ReservationsRow(builder);
            }
        }

        public class ReservationsRow : DataRow
        {
            private ReservationsDataTable _table;

            internal ReservationsRow(DataRowBuilder builder) : base(builder)
            {
                // The cast holds because only ReservationsDataTable builds these rows.
                _table = (ReservationsDataTable)Table;
            }

            public string ActivityID { get { return (string)this[_table.ActivityIDColumn]; } set { this[_table.ActivityIDColumn] = value; } }
            public string ResourceID { get { return (string)this[_table.ResourceIDColumn]; } set { this[_table.ResourceIDColumn] = value; } }
            /// <summary>
            /// Reading Units on a new row before assigning it throws InvalidCastException, since
            /// the cell starts as DBNull.
            /// </summary>
            public float Units { get { return (float)this[_table.UnitsColumn]; } set { this[_table.UnitsColumn] = value; } }
            public string Info { get { return (string)this[_table.InfoColumn]; } set { this[_table.InfoColumn] = value; } }
        }
    }
}
