/*
 * Holds one Gantt-chart activity for the ILOG Gantt data model and adds job, owner, part and
 * support details as plain fields. Every string field starts as an empty string and Created starts
 * at DateTime.MinValue, so reading an activity before it is filled in gives those values.
 * IsSelected is not a field: it is kept in the base class's keyed storage. IsCompleted and
 * Description are virtual, so a derived activity can give its own completion state and text; at
 * this level they return false and the Name.
 */
using System;
using ILOG.Views.Gantt.Data;

namespace OBDAVIA.UI.ILog {
    /// <summary>
    /// BaseActivity is a simple activity.
    /// </summary>
    public class BaseActivity : SimpleActivity {
        /// <summary>
        /// The data model is passed straight to SimpleActivity; no fields are set here, so each
        /// keeps its initializer.
        /// </summary>
        public BaseActivity(SimpleGanttModel dataModel) : base(dataModel) {
        }
        private string status = string.Empty;
        private string ownerName = string.Empty;
        private string type = string.Empty;
        private string note = string.Empty;
        private string packString = string.Empty;
        private DateTime created = DateTime.MinValue;
        private string partTip = string.Empty;
        private string partMaterial = string.Empty;
        private string supportTip = string.Empty;
        private string supportMaterial = string.Empty;
        private string systemType = string.Empty;
        private string jobIDStr = string.Empty;

        public bool IsSelected {
            get {
                // Reads the value stored under the key "IsSelected" in the base indexer and
                // unboxes it as bool, so the value must be a bool for this cast to succeed.
                return (bool)this[ "IsSelected" ];
            }
            set {
                this[ "IsSelected" ] = value;
            }
        }

        public virtual bool IsCompleted
        {
            // Always false here; the property is virtual so a subclass can override it.
            get { return false; }
        }

        public virtual string Description
        {
            get { return this.Name; }
        }

        public string JobIDStr
        {
            get { return jobIDStr; }
            set { jobIDStr = value; }
        }

        public virtual string Status
        {
            get { return status; }
            set { status = value; }
        }

        public string OwnerName
        {
            get { return ownerName; }
            set { ownerName = value; }
        }

        public string Type
        {
            get { return type; }
            set { type = value; }
        }

        public string Note
        {
            get { return note; }
            set { note = value; }
        }

        public string PackString
        {
            get { return packString; } 
            set { packString = value; }
        }

        public DateTime Created
        {
            get { return created; }
            set { created = value; }
        }

        public string PartTip
        {
            get { return partTip; }
            set { partTip = value; }
        }

        public string PartMaterial
        {
            get { return partMaterial; }
            set { partMaterial = value; }
        }

        public string SupportTip
        {
            get { return supportTip; }
            set { supportTip = value; }
        }

        public string SupportMaterial
        {
            get { return supportMaterial; }
            set { supportMaterial = value; }
        }

        public string SystemType
        {
            get { return systemType; }
            set { systemType = value; }
        }
    }
}
