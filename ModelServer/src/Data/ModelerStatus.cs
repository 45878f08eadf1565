/*
 * Builds a typed DataSet whose eight tables and two nested parent-child relations follow the
 * status XML, so a reader can load a status file and read each table's rows through typed
 * properties. Both constructors call InitClass first, and it creates every table and then the
 * relations. Each table derives from StatusDataTable, which maps its columns to XML attributes and
 * makes the table produce its own row class. Each row derives from StatusDataRow, whose S, D and F
 * helpers turn an absent column or a null value into a default instead of throwing. Cassettes and
 * Queue carry only a hidden key that links them to their Cassette and QueueItem rows.
 */
using System;
using System.Collections;
using System.Data;
using System.Runtime.Serialization;

namespace ModelServer.Data
{
    /// <summary>
    /// Typed DataSet over the status XML the status server writes (StatusFileTypes'
    /// StatusFileReader): root "Status", the rows of each table stored as attributes. Holds the
    /// tables and columns its readers use; other columns of a status file are added as they are
    /// read. A column with no value reads as "", DateTime.MinValue or 0.
    /// </summary>
    [Serializable]
    [System.ComponentModel.DesignerCategory("code")]
    public partial class ModelerStatus : DataSet
    {
        /// <summary>
        /// Kept so the typed properties return each table directly instead of looking it up in
        /// Tables by name; InitClass assigns all eight.
        /// </summary>
        private ExtractedStatusDataTable tableExtractedStatus;
        private GeneralDataTable tableGeneral;
        private MachineStatusCurrentJobDataTable tableMachineStatusCurrentJob;
        private MachineStatusPreviousJobDataTable tableMachineStatusPreviousJob;
        private CassettesDataTable tableCassettes;
        private CassetteDataTable tableCassette;
        private QueueDataTable tableQueue;
        private QueueItemDataTable tableQueueItem;

        public ModelerStatus()
        {
            InitClass();
        }

        /// <summary>
        /// Passing false keeps the base from building the schema out of the serialized data, so the
        /// schema comes from InitClass, which must run before GetSerializationData so the rows are
        /// loaded into the typed tables built here.
        /// </summary>
        protected ModelerStatus(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
            InitClass();
            GetSerializationData(info, context);
        }

        private void InitClass()
        {
            DataSetName = "Status";
            // All tables are added before any relation, because a DataRelation can only be added
            // to Relations when both of its columns already belong to tables of this set.
            Tables.Add(tableExtractedStatus = new ExtractedStatusDataTable());
            Tables.Add(tableGeneral = new GeneralDataTable());
            Tables.Add(tableMachineStatusCurrentJob = new MachineStatusCurrentJobDataTable());
            Tables.Add(tableMachineStatusPreviousJob = new MachineStatusPreviousJobDataTable());
            Tables.Add(tableCassettes = new CassettesDataTable());
            Tables.Add(tableCassette = new CassetteDataTable());
            Tables.Add(tableQueue = new QueueDataTable());
            Tables.Add(tableQueueItem = new QueueItemDataTable());
            // Nested makes the Cassette elements read as children of their Cassettes element; the
            // hidden Cassettes_Id key, numbered on the parent, is what ties each child row to its
            // parent, and GetCassetteRows follows this relation by the name given here.
            Relations.Add(new DataRelation("Cassettes_Cassette", tableCassettes.Columns["Cassettes_Id"], tableCassette.Columns["Cassettes_Id"]) { Nested = true });
            // Same pattern for Queue and QueueItem; QueueRow has no child accessor, and
            // QueueItemRow exposes its Queue_Id instead.
            Relations.Add(new DataRelation("Queue_QueueItem", tableQueue.Columns["Queue_Id"], tableQueueItem.Columns["Queue_Id"]) { Nested = true });
        }

        /// <summary>
        /// Each property returns the table made in InitClass, so none is null once either
        /// constructor has run.
        /// </summary>
        public ExtractedStatusDataTable ExtractedStatus { get { return tableExtractedStatus; } }
        public GeneralDataTable General { get { return tableGeneral; } }
        public MachineStatusCurrentJobDataTable MachineStatusCurrentJob { get { return tableMachineStatusCurrentJob; } }
        public MachineStatusPreviousJobDataTable MachineStatusPreviousJob { get { return tableMachineStatusPreviousJob; } }
        public CassettesDataTable Cassettes { get { return tableCassettes; } }
        public CassetteDataTable Cassette { get { return tableCassette; } }
        public QueueDataTable Queue { get { return tableQueue; } }
        public QueueItemDataTable QueueItem { get { return tableQueueItem; } }

        #region Table and row bases

        /// <summary>
        /// A status table: columns mapped to attributes, rows of type TRow, foreach over the rows.
        /// </summary>
        public abstract class StatusDataTable<TRow> : DataTable, IEnumerable where TRow : DataRow
        {
            protected StatusDataTable(string name)
            {
                // The table name is the XML element name its rows are read from and written to.
                TableName = name;
            }

            protected void AddColumns(Type type, params string[] names)
            {
                // Every column is typed and mapped as an attribute, so its value comes from an
                // attribute of the table's element rather than from a child element; a name
                // already in the table makes Columns.Add throw.
                foreach (string name in names)
                    Columns.Add(new DataColumn(name, type, null, MappingType.Attribute));
            }

            //  The key joining a list element (Queue, Cassettes) to its rows.
            protected void AddKey(string name, bool bParent)
            {
                // Hidden keeps the key out of the XML attributes; on the parent side it is
                // auto-incremented, non-null and unique so each Cassettes or Queue row gets its
                // own number, while the child side stays a plain nullable int that many rows may
                // share.
                DataColumn c = new DataColumn(name, typeof(int), null, MappingType.Hidden);
                if (bParent)
                {
                    c.AutoIncrement = true;
                    c.AllowDBNull = false;
                    c.Unique = true;
                }
                Columns.Add(c);
            }

            /// <summary>
            /// The cast holds because each concrete table's NewRowFromBuilder creates TRow; an
            /// index outside 0 to Count-1 throws from Rows.
            /// </summary>
            public TRow this[int index] { get { return (TRow)Rows[index]; } }
            public int Count { get { return Rows.Count; } }
            /// <summary>
            /// Yields rows typed as object, so a foreach with a typed loop variable casts each one.
            /// </summary>
            public IEnumerator GetEnumerator() { return Rows.GetEnumerator(); }
            /// <summary>
            /// Names the row class DataTable creates; it must agree with NewRowFromBuilder in each
            /// subclass.
            /// </summary>
            protected override Type GetRowType() { return typeof(TRow); }
        }

        public abstract class StatusDataRow : DataRow
        {
            protected StatusDataRow(DataRowBuilder rb) : base(rb) { }

            protected string S(string column)
            {
                // Checking Contains first keeps a status file that lacks the column from throwing
                // when the column is indexed by name; Convert.ToString also handles a column not
                // typed as string.
                return (!Table.Columns.Contains(column) || IsNull(column)) ? string.Empty : Convert.ToString(this[column]);
            }
            protected DateTime D(string column)
            {
                // Unlike S and F this casts rather than converts, which holds because every column
                // read through D is declared as DateTime in its table.
                return (!Table.Columns.Contains(column) || IsNull(column)) ? DateTime.MinValue : (DateTime)this[column];
            }
            protected float F(string column)
            {
                // Convert.ToSingle accepts any numeric value; a null remainingMatl reads as 0, the
                // same as a reported zero, so the two cannot be told apart here.
                return (!Table.Columns.Contains(column) || IsNull(column)) ? 0f : Convert.ToSingle(this[column]);
            }
        }

        #endregion

        #region ExtractedStatus

        public class ExtractedStatusDataTable : StatusDataTable<ExtractedStatusRow>
        {
            public ExtractedStatusDataTable() : base("ExtractedStatus")
            {
                // Rows read columns by name, so the order here only sets the table's column order,
                // but a renamed column must match both the XML attribute and the string in the row
                // property.
                AddColumns(typeof(string), "currentModeler", "modelerState", "explanationType", "statusExplanation",
                    "controllerVersion", "controllerCMBVersion", "partName");
                AddColumns(typeof(DateTime), "startTimeRaw");
                AddColumns(typeof(string), "jobProgress", "jobElapsedTime", "timeRemaining", "layer");
                AddColumns(typeof(float), "modelMatlTotalPart", "supportMatlTotalPart", "modelMatlRemainingPart", "supportMatlRemainingPart");
                AddColumns(typeof(string), "modelMaterialName", "supportMaterialName");
                AddColumns(typeof(float), "modelMatlRemainingSpool", "supportMatlRemainingSpool");
                AddColumns(typeof(string), "queueIndexAdjust");
            }
            /// <summary>
            /// Creating the typed row here is what makes the casts in the base indexer and the row
            /// properties valid.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new ExtractedStatusRow(builder); }
            /// <summary>
            /// DataTable calls this when it needs a new instance for a copy, so a clone stays an
            /// ExtractedStatusDataTable with ExtractedStatusRow rows.
            /// </summary>
            protected override DataTable CreateInstance() { return new ExtractedStatusDataTable(); }
        }

        public class ExtractedStatusRow : StatusDataRow
        {
            internal ExtractedStatusRow(DataRowBuilder rb) : base(rb) { }
            /// <summary>
            /// Each property reads the column of the same name; a spelling that differs from the
            /// declared column silently gives the default, because S, D and F treat an unknown
            /// column as absent.
            /// </summary>
            public string currentModeler { get { return S("currentModeler"); } }
            public string modelerState { get { return S("modelerState"); } }
            public string explanationType { get { return S("explanationType"); } }
            public string statusExplanation { get { return S("statusExplanation"); } }
            public string controllerVersion { get { return S("controllerVersion"); } }
            public string controllerCMBVersion { get { return S("controllerCMBVersion"); } }
            public string partName { get { return S("partName"); } }
            /// <summary>
            /// DateTime.MinValue stands for a start time the file did not give, so callers can test
            /// for it before doing time arithmetic.
            /// </summary>
            public DateTime startTimeRaw { get { return D("startTimeRaw"); } }
            public string jobProgress { get { return S("jobProgress"); } }
            public string jobElapsedTime { get { return S("jobElapsedTime"); } }
            public string timeRemaining { get { return S("timeRemaining"); } }
            public string layer { get { return S("layer"); } }
            public float modelMatlTotalPart { get { return F("modelMatlTotalPart"); } }
            public float supportMatlTotalPart { get { return F("supportMatlTotalPart"); } }
            public float modelMatlRemainingPart { get { return F("modelMatlRemainingPart"); } }
            public float supportMatlRemainingPart { get { return F("supportMatlRemainingPart"); } }
            public string modelMaterialName { get { return S("modelMaterialName"); } }
            public string supportMaterialName { get { return S("supportMaterialName"); } }
            public float modelMatlRemainingSpool { get { return F("modelMatlRemainingSpool"); } }
            public float supportMatlRemainingSpool { get { return F("supportMatlRemainingSpool"); } }
            public string queueIndexAdjust { get { return S("queueIndexAdjust"); } }
        }

        #endregion

        #region General

        public class GeneralDataTable : StatusDataTable<GeneralRow>
        {
            public GeneralDataTable() : base("General")
            {
                AddColumns(typeof(string), "modelerType", "modelerStatus", "modelerExplanation");
                AddColumns(typeof(DateTime), "serverTime");
                // modCount is kept as text, so the row hands it back as a string and does no
                // numeric conversion.
                AddColumns(typeof(string), "partTip", "supportTip", "modCount");
            }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new GeneralRow(builder); }
            protected override DataTable CreateInstance() { return new GeneralDataTable(); }
        }

        public class GeneralRow : StatusDataRow
        {
            internal GeneralRow(DataRowBuilder rb) : base(rb) { }
            public string modelerType { get { return S("modelerType"); } }
            public string modelerStatus { get { return S("modelerStatus"); } }
            public string modelerExplanation { get { return S("modelerExplanation"); } }
            public DateTime serverTime { get { return D("serverTime"); } }
            public string partTip { get { return S("partTip"); } }
            public string supportTip { get { return S("supportTip"); } }
            public string modCount { get { return S("modCount"); } }
        }

        #endregion

        #region Jobs

        /// <summary>
        /// Gives both job tables the same thirteen columns in the same order; it takes a delegate
        /// because AddColumns is a protected instance method of the table, so each constructor
        /// passes a lambda that calls its own AddColumns.
        /// </summary>
        private static void AddJobColumns(Action<Type, string[]> add)
        {
            add(typeof(string), new string[] { "jobName", "jobid", "owner" });
            add(typeof(DateTime), new string[] { "submitTime", "startTime", "endTime" });
            add(typeof(string), new string[] { "buildTime", "estimatedBuildTime", "completionStatus", "currentLayer", "totalLayers" });
            add(typeof(float), new string[] { "partConsumed", "supportConsumed" });
        }

        public class MachineStatusCurrentJobDataTable : StatusDataTable<MachineStatusCurrentJobRow>
        {
            public MachineStatusCurrentJobDataTable() : base("MachineStatusCurrentJob")
            {
                AddJobColumns((t, n) => AddColumns(t, n));
            }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new MachineStatusCurrentJobRow(builder); }
            protected override DataTable CreateInstance() { return new MachineStatusCurrentJobDataTable(); }
        }

        public class MachineStatusPreviousJobDataTable : StatusDataTable<MachineStatusPreviousJobRow>
        {
            public MachineStatusPreviousJobDataTable() : base("MachineStatusPreviousJob")
            {
                AddJobColumns((t, n) => AddColumns(t, n));
            }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new MachineStatusPreviousJobRow(builder); }
            protected override DataTable CreateInstance() { return new MachineStatusPreviousJobDataTable(); }
        }

        /// <summary>
        /// Properties common to both job rows; the job id is left to each subclass, and both
        /// subclasses read the same "jobid" column.
        /// </summary>
        public abstract class JobRow : StatusDataRow
        {
            protected JobRow(DataRowBuilder rb) : base(rb) { }
            public string jobName { get { return S("jobName"); } }
            public string owner { get { return S("owner"); } }
            public DateTime submitTime { get { return D("submitTime"); } }
            public DateTime startTime { get { return D("startTime"); } }
            public DateTime endTime { get { return D("endTime"); } }
            public string buildTime { get { return S("buildTime"); } }
            public string estimatedBuildTime { get { return S("estimatedBuildTime"); } }
            public string completionStatus { get { return S("completionStatus"); } }
            public string currentLayer { get { return S("currentLayer"); } }
            public string totalLayers { get { return S("totalLayers"); } }
            public float partConsumed { get { return F("partConsumed"); } }
            public float supportConsumed { get { return F("supportConsumed"); } }
        }

        public class MachineStatusCurrentJobRow : JobRow
        {
            internal MachineStatusCurrentJobRow(DataRowBuilder rb) : base(rb) { }
            public string jobid { get { return S("jobid"); } }
        }

        public class MachineStatusPreviousJobRow : JobRow
        {
            internal MachineStatusPreviousJobRow(DataRowBuilder rb) : base(rb) { }
            /// <summary>
            /// The property is spelled jobId but reads the column "jobid"; the column name, not the
            /// property name, is what must match the XML attribute.
            /// </summary>
            public string jobId { get { return S("jobid"); } }
        }

        #endregion

        #region Cassettes

        public class CassettesDataTable : StatusDataTable<CassettesRow>
        {
            public CassettesDataTable() : base("Cassettes")
            {
                // Cassettes has no attribute columns, only the parent key, so its rows serve only
                // as anchors for their Cassette rows.
                AddKey("Cassettes_Id", true);
            }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new CassettesRow(builder); }
            protected override DataTable CreateInstance() { return new CassettesDataTable(); }
        }

        public class CassettesRow : StatusDataRow
        {
            internal CassettesRow(DataRowBuilder rb) : base(rb) { }

            public CassetteRow[] GetCassetteRows()
            {
                // The null case gives an empty array, so callers can loop without a check; the
                // cast holds because GetChildRows builds its array with the child table's row
                // class, CassetteRow.
                DataRelation r = Table.ChildRelations["Cassettes_Cassette"];
                return (r == null) ? new CassetteRow[0] : (CassetteRow[])GetChildRows(r);
            }
        }

        public class CassetteDataTable : StatusDataTable<CassetteRow>
        {
            public CassetteDataTable() : base("Cassette")
            {
                AddColumns(typeof(string), "spool", "name", "status", "serialNumber", "mfgLot");
                AddColumns(typeof(DateTime), "mfgDate");
                AddColumns(typeof(float), "initialMatl", "remainingMatl");
                // Added after the attribute columns, nullable and not unique, since many cassettes
                // carry the same parent number.
                AddKey("Cassettes_Id", false);
            }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new CassetteRow(builder); }
            protected override DataTable CreateInstance() { return new CassetteDataTable(); }
        }

        public class CassetteRow : StatusDataRow
        {
            internal CassetteRow(DataRowBuilder rb) : base(rb) { }
            public string spool { get { return S("spool"); } }
            public string name { get { return S("name"); } }
            public string status { get { return S("status"); } }
            public string serialNumber { get { return S("serialNumber"); } }
            public string mfgLot { get { return S("mfgLot"); } }
            public DateTime mfgDate { get { return D("mfgDate"); } }
            public float initialMatl { get { return F("initialMatl"); } }
            public float remainingMatl { get { return F("remainingMatl"); } }
        }

        #endregion

        #region Queue

        public class QueueDataTable : StatusDataTable<QueueRow>
        {
            public QueueDataTable() : base("Queue")
            {
                // Like Cassettes, Queue holds only its parent key, which numbers each Queue
                // element for its QueueItem rows.
                AddKey("Queue_Id", true);
            }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new QueueRow(builder); }
            protected override DataTable CreateInstance() { return new QueueDataTable(); }
        }

        public class QueueRow : StatusDataRow
        {
            internal QueueRow(DataRowBuilder rb) : base(rb) { }
        }

        public class QueueItemDataTable : StatusDataTable<QueueItemRow>
        {
            public QueueItemDataTable() : base("QueueItem")
            {
                // Several names repeat job columns, but this table is built by its own calls: it
                // adds warning, completetime, pack and the material names and tips, and has none
                // of startTime, endTime, buildTime or the consumed amounts.
                AddColumns(typeof(string), "jobName", "jobid", "warning", "owner");
                AddColumns(typeof(DateTime), "submitTime");
                AddColumns(typeof(string), "estimatedBuildTime");
                AddColumns(typeof(DateTime), "completetime");
                AddColumns(typeof(string), "partTip", "supportTip", "partMatlName", "supportMatlName");
                AddColumns(typeof(float), "partTotalMatl", "supportTotalMatl", "remainingPart", "remainingSupport");
                AddColumns(typeof(string), "pack");
                AddKey("Queue_Id", false);
            }
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new QueueItemRow(builder); }
            protected override DataTable CreateInstance() { return new QueueItemDataTable(); }
        }

        public class QueueItemRow : StatusDataRow
        {
            internal QueueItemRow(DataRowBuilder rb) : base(rb) { }
            /// <summary>
            /// Only some declared columns have properties; the others, such as partTip or pack,
            /// stay readable through the row's name indexer.
            /// </summary>
            public string jobName { get { return S("jobName"); } }
            public string jobid { get { return S("jobid"); } }
            public string warning { get { return S("warning"); } }
            public string owner { get { return S("owner"); } }
            public DateTime submitTime { get { return D("submitTime"); } }
            public string estimatedBuildTime { get { return S("estimatedBuildTime"); } }
            public DateTime completetime { get { return D("completetime"); } }
            public float remainingPart { get { return F("remainingPart"); } }
            public float remainingSupport { get { return F("remainingSupport"); } }
            /// <summary>
            /// Skips the Contains check the helpers make because QueueItemDataTable always adds
            /// this column; a null key reads as 0, the same number AutoIncrement gives the first
            /// Queue row, since seed and step are left at their defaults of 0 and 1.
            /// </summary>
            public int Queue_Id { get { return IsNull("Queue_Id") ? 0 : (int)this["Queue_Id"]; } }
        }

        #endregion
    }
}
