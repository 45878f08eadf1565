using System;
using System.Web.UI;
using System.Windows.Forms;
using System.ComponentModel;
using ILOG.Views.Gantt.Web;
using ILOG.Views.Windows.Forms;
using ILOG.Views.Web.UI;
using ILOG.Views.Internal;
using ILOG.Views.Gantt.Data;
using ILOG.Views.Gantt.Windows.Forms;
using System.Drawing.Design;

namespace ILOG.Views.Gantt.Web.UI {
    /// <summary>
    /// Displays a hierarchical table of activities.
    /// </summary>
    [ToolboxData("<{0}:ActivityTable runat=server></{0}:ActivityTable>")]
    #region Licensing
    [LicenseProviderAttribute(typeof(ILOGWinFormsLicenseProvider))]
    #endregion
    [Description("Displays a hierarchical table of activities.")]
    public class ActivityTable : GanttTable, IActivityRowController {

        /// <summary>
        /// Creates an Activity Table.
        /// </summary>
        public ActivityTable()
            : base(new ILOG.Views.Gantt.Windows.Forms.ActivityTable(null, false)) {
        }

        /// <summary>
        /// The base class holds the wrapped desktop table as its inner control; this cast relies on
        /// the constructor always passing a desktop ActivityTable.
        /// </summary>
        internal new ILOG.Views.Gantt.Windows.Forms.ActivityTable InnerControl {
            get {
                return (ILOG.Views.Gantt.Windows.Forms.ActivityTable)base.InnerControl;
            }
        }

        /// <summary>
        /// Returns the activity corresponding to a row index.
        /// </summary>
        /// <param name="rowIndex">A row index.</param>
        /// <returns>An Activity.</returns>
        public IActivity GetActivityAt(int rowIndex) {
            // Row lookups, selection and the current activity are all answered by the wrapped
            // desktop table.
            return this.InnerControl.GetActivityAt(rowIndex);
        }

        /// <summary>
        /// Returns the selected activities.
        /// </summary>
        /// <returns>An array of activities.</returns>
        public IActivity[] GetSelectedActivities() {
            return this.InnerControl.GetSelectedActivities();
        }

        /// <summary>
        /// Returns the current activity.
        /// </summary>
        /// <returns>An Activity.</returns>
        public IActivity GetCurrentActivity() {
            return this.InnerControl.GetCurrentActivity();
        }

        /// <summary>
        /// Returns the id of the given object. 
        /// </summary>
        /// <param name="o">The object from which to retrieve the id.</param>
        /// <returns>An id.</returns>
        protected override string GetIDFromValue(object o) {
            // can be an activity or a group
            string id = null;
            IActivity a = o as IActivity;
            if (a != null) {
                id = a.ID;
            } else {
                // Anything that is not an IActivity is treated as a group, so its id comes from
                // the group lookup rather than from an ID property.
                id = PropertyDescriptorUtil.GetGroupID(o);
            }
            return id;
        }

        /// <summary>
        /// Returns the object corresponding to a given id.
        /// </summary>
        /// <param name="id">An id.</param>
        /// <returns>An object.</returns>
        protected override object GetValueFromID(string id) {
            // Without a Gantt model there is nothing to search, so every id maps to null, groups
            // included.
            if (this.GanttModel == null) {
                return null;
            }
            // Activity ids are tried first, so if an activity and a group share the same id, the
            // activity is returned and the group cannot be reached through this method.
            object o = this.GanttModel.FindActivity(id);
            if (o != null) {
                return o;
            } else {
                return this.TreeModelView.FindGroup(id);
            }
        }

        /// <summary>
        /// Creates a new activity in the activity table. 
        /// </summary>
        /// <param name="id">The activity id.</param>
        /// <param name="name">The name of the new activity.</param>
        /// <param name="interval">The activity's interval.</param>
        public int NewActivity(string id, string name, DateTimeInterval interval) {
            // A null name becomes an empty string before it reaches the inner table; the id and
            // interval are passed on unchanged.
            if (name == null) {
                name = String.Empty;
            }
            return this.InnerControl.NewActivity(id, name, interval);
        }

    }


}
