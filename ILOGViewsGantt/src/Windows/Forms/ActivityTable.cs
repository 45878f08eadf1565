/*
 * Shows a Gantt model's activities as a hierarchical table and lets users edit them through that
 * table. The nested ActivityTreeModel presents the model's activity hierarchy as an ITreeModel,
 * with the model's root activities as the children of a null node. It also turns the model's
 * activity, reservation and constraint events into tree change events. The table disconnects the
 * old adapter before the Gantt model changes. Moving and inserting rows take a different path when
 * TreeModelView.NeedsMapping is set: the model gets the parent change, while the view sets the row
 * position. Three flags record whether columns map to the reservation and constraint properties,
 * and column events keep them current.
 */
namespace ILOG.Views.Gantt.Windows.Forms {
    using System;
    using ILOG.Views.Gantt.Data ;
    using System.Data ;
    using System.Collections ;
    using System.Drawing ;
    using System.ComponentModel ;
    using ILOG.Views.Internal.Collections ;
    using ILOG.Views.Windows.Forms;

    /// <summary>
    /// Provides a hierarchical table of activities.
    /// </summary>
    [LicenseProvider(typeof(ILOGWinFormsLicenseProvider))]
    [Description("Displays a hierarchical table of activities.")]
    public class ActivityTable : GanttTable, IActivityRowController
    {
        /// <summary>
        /// Both public constructors pass true for checkLicense; only internal callers can skip the
        /// check.
        /// </summary>
        public ActivityTable() : this(null)
        {
        }

        public ActivityTable(IGanttModel model) : this(model, true)
        {
        }

        /// <summary>
        /// The flags are computed here once because columns that exist before the subscription
        /// raised no CollectionChanged event.
        /// </summary>
        internal ActivityTable(IGanttModel model, bool checkLicense)
            : base(model, checkLicense)
        {
            Columns.CollectionChanged += new
                TableColumnsChangeEventHandler(ColumnCollectionChanged);
            UpdateColumnFlags();
        }

        /// <summary>
        /// The old adapter is disconnected first, so it stops receiving the outgoing model's events
        /// and drops its reference to that model.
        /// </summary>
        protected override void OnGanttModelChanging(EventArgs e)
        {
            if (TreeModel is ActivityTreeModel)
            {
                (TreeModel as ActivityTreeModel).Disconnect();
            }
            base.OnGanttModelChanging(e);
        }

        protected override ITreeModel CreateTreeModel(IGanttModel ganttModel)
        {
            return new ActivityTreeModel(ganttModel);
        }

        /// <summary>
        /// The defaults are an info column, a tree column for Name, then Duration, StartTime,
        /// EndTime and Reservations. Headers and widths come from GanttResourceManager. The
        /// duration and time columns are right-aligned with StringAlignment.Far, and only the name
        /// column wraps words and shows tooltips.
        /// </summary>
        protected override TableColumn[] CreateDefaultColumns()
        {
            TableColumn c1 = new InfoColumn();
            TableColumn c2 = new TreeColumn(GanttResourceManager.
                                            GetString(GanttResourceManager.
                                                      ActivityNameColumnHeader),
                                            "Name");
            TableColumn c3 =
                new TableColumn(GanttResourceManager.
                                GetString(GanttResourceManager.
                                          DurationColumnHeader),
                                "Duration");
            TableColumn c4 =
                new TableColumn(GanttResourceManager.
                                GetString(GanttResourceManager.
                                          StartTimeColumnHeader),
                                "StartTime");
            TableColumn c5 =
                new TableColumn(GanttResourceManager.
                                GetString(GanttResourceManager.EndTimeColumnHeader),
                                "EndTime");
            TableColumn c6 =
                new TableColumn(GanttResourceManager.
                                GetString(GanttResourceManager.
                                          ResourcesColumnHeader),
                                "Reservations");

            c2.Width = GanttResourceManager.GetInt(GanttResourceManager.
                                                   ActivityNameColumnSize);
            c2.WordWrapping = true;
            c2.ShowToolTip = true;
            c3.TextAlign = StringAlignment.Far;
            c3.Width =
                GanttResourceManager.GetInt(GanttResourceManager.
                                            DurationColumnSize);
            c4.Width =
                GanttResourceManager.GetInt(GanttResourceManager.
                                            StartTimeColumnSize);
            c4.TextAlign = StringAlignment.Far;
            c5.Width =
                GanttResourceManager.GetInt(GanttResourceManager.EndTimeColumnSize);
            c5.TextAlign = StringAlignment.Far;
            c6.Width =
                GanttResourceManager.GetInt(GanttResourceManager.
                                            ResourcesColumnSize);

            return new TableColumn[] {
                                         c1,
                                         c2,
                                         c3,
                                         c4,
                                         c5,
                                         c6
                                     };
        }

        /// <summary>
        /// With a mapped view, the model only changes the parent, at index 0, and the view sets the
        /// row position. Without mapping, the model move uses the requested index directly.
        /// </summary>
        protected override void MoveNode(object node, object newParent, int index)
        {
            if (TreeModelView.NeedsMapping)
            {
                if (TreeModelView.RowGroup != null)
                {
                    object p = TreeModelView.GetParent(node);
                    if (p != newParent)
                    {
                        // While a row group is active, a node may only be reordered under its
                        // current parent.
                        throw new InvalidOperationException(
                            "Cannot change hierarchy of nodes when a row group is used !");
                    }
                }

                if (node is IActivity)
                {
                    // The model is changed only for an activity moved to the root or under another
                    // activity; the view move below still runs in every mapped case.
                    if (newParent == null || newParent is IActivity)
                    {
                        GanttModel.MoveActivity(node as IActivity, newParent as
                                                IActivity, 0);
                    }
                }
                // n is read after any model move above. The index is clamped to the last child
                // slot: with 3 children and index 5, Math.Min(2, 5) gives 2.
                int n = TreeModelView.GetChildCount(newParent);
                TreeModelView.MoveNode(node, Math.Min(n - 1, index));
            }
            else
            {
                GanttModel.MoveActivity(node as IActivity, newParent as IActivity, index);
            }
        }

        protected override void NodesChanged(TreeModelChangeEventArgs e)
        {
            base.NodesChanged(e);
        }

        /// <summary>
        /// Returns null when the row's value is not an IActivity.
        /// </summary>
        public IActivity GetActivityAt(int rowIndex)
        {
            return GetValueAt(rowIndex) as IActivity;
        }

        /// <summary>
        /// Rows that hold no activity are dropped, so the result can be shorter than the selection.
        /// </summary>
        public IActivity[] GetSelectedActivities()
        {
            int[] sel = GetSelection();
            ArrayList l = new ArrayList(sel.Length);
            for (int i = 0; i < sel.Length; ++i)
            {
                IActivity t = GetActivityAt(sel[i]);
                if (t != null) l.Add(t);
            }
            return (IActivity[])l.ToArray(typeof(IActivity));
        }

        /// <summary>
        /// An empty table has no current row to read, so null is returned.
        /// </summary>
        public IActivity GetCurrentActivity()
        {
            if (RowCount == 0)
            {
                return null;
            }
            return GetActivityAt(CurrentRow);
        }

        public override void RemoveSelectedRows()
        {
            GanttModelUtil.RemoveActivities(GetSelectedActivities(), true, !NeedsMapping);
        }

        /// <summary>
        /// Cut the selected activities to the clipboard.
        /// </summary>
        public override void CutToClipboard()
        {
            GanttClipboard.CutToClipboard((IActivityRowController)this,
                                          !NeedsMapping /* destroy */);
        }

        /// <summary>
        /// Copy the selected activities to the clipboard.
        /// </summary>
        public override void CopyToClipboard()
        {
            GanttClipboard.CopyToClipboard((IActivityRowController)this);
        }

        /// <summary>
        /// Paste activities from clipboard.
        /// </summary>
        public override void PasteFromClipboard()
        {
            GanttClipboard.PasteActivitiesFromClipboard(this);
        }

        /// <summary>
        /// Insert a new row after the current row, so that the new row becomes the new
        /// current row. The row is attached to the same parent has the current row.
        /// Duplicate IDs are accepted.
        /// </summary>
        public int NewActivity(string id, string name, DateTimeInterval interval)
        {
            // A null id or name leaves the value the model gave the new activity.
            IActivity newRow = GanttModel.NewActivity();
            if (id != null)
                newRow.ID = id;
            if (name != null)
                newRow.Name = name;
            newRow.TimeInterval = interval;
            // In an empty table there is no current row, so the activity is appended to the
            // model's root activities.
            if (RowCount == 0)
            {
                GanttModel.Activities.Add(newRow);
            }
            else
            {
                // Finds the current row's node, its parent and its index under that parent. The
                // target list is the root activities when the parent is null or not an activity.
                object p = GetValueAt(CurrentRow);
                object parent = GetParent(p);
                int index = GetIndexOfChild(parent, p);
                IActivityCollection l;
                if (parent == null || ! (parent is IActivity))
                {
                    l = GanttModel.Activities;
                }
                else
                {
                    l = (parent as IActivity).ChildActivities;
                }
                // In a mapped view, the view position is set just after the current row before the
                // model insert at 0, so the row appears at index + 1 whatever the model order is.
                // Unmapped, the insert goes right after the current activity in the model list.
                if (TreeModelView.NeedsMapping)
                {
                    TreeModelView.MoveNode(newRow, index + 1);
                    l.Insert(0, newRow);
                }
                else
                {
                    l.Insert(index + 1, newRow);
                }
            }
            // IndexOfRow returns -1 when the new activity has no row; nothing is then selected,
            // and -1 is returned.
            int row = IndexOfRow(newRow);
            if (row != -1)
            {
                CurrentRow = row;
                SetSelectionInterval(row, row);
                // When no name was given, editing starts in the first column mapped to "Name".
                // With the default columns this is column 1, so CurrentColumn becomes 1.
                if (name == null)
                {
                    TableColumn[] nameColumns = Columns.FindColumnsByMappingName("Name");
                    if (nameColumns.Length > 0)
                    {
                        int i = Columns.IndexOf(nameColumns[0]);
                        CurrentColumn = i;
                        EditCell(row, i);
                    }
                }
            }
            return row;
        }

        /// <summary>
        /// Each flag is true while at least one column maps to the matching property;
        /// UpdateColumnFlags recomputes all three together.
        /// </summary>
        private bool _hasReservationsColumn;
        private bool _hasFromConstraintsColumn;
        private bool _hasToConstraintsColumn;

        /// <summary>
        /// Called when a column is added, removed or modified (if <b>size</b> is false).
        /// </summary>
        /// <param name="column">The column concerned.</param>
        /// <param name="size">True if only the column's size was changed.</param>
        protected internal override void ColumnChanged(TableColumn column, bool size)
        {
            // The flags are recomputed even for size-only changes, because a modified column may
            // have a different mapping name.
            base.ColumnChanged(column, size);
            UpdateColumnFlags();
        }

        private void UpdateColumnFlags()
        {
            TableColumn[] l = Columns.FindColumnsByMappingName("FromConstraints");
            _hasFromConstraintsColumn = (l.Length != 0);
            l = Columns.FindColumnsByMappingName("ToConstraints");
            _hasToConstraintsColumn = (l.Length != 0);
            l = Columns.FindColumnsByMappingName("Reservations");
            _hasReservationsColumn = (l.Length != 0);

        }

        private void ColumnCollectionChanged(Object sender, TableColumnsChangeEventArgs e)
        {
            UpdateColumnFlags();
        }

        #region Activity tree model

        /// <summary>
        /// Adapts an IGanttModel to ITreeModel. A null node means the model's root Activities; any
        /// other node must be an IActivity, and its children are its ChildActivities. The
        /// constructor subscribes to three model events, and Disconnect must be called to release
        /// them. After Disconnect the root cannot be resolved, so the instance must no longer be
        /// queried.
        /// </summary>
        internal class ActivityTreeModel : ITreeModel
        {
            #region Data

            private IGanttModel _ganttModel;

            #endregion

            internal ActivityTreeModel(IGanttModel ganttModel)
            {
                _ganttModel = ganttModel;
                _ganttModel.ActivitiesChanged += new
                    ActivitiesChangeEventHandler(ActivitiesChanged);
                _ganttModel.ReservationsChanged += new
                    ReservationsChangeEventHandler(ReservationsChanged);
                _ganttModel.ConstraintsChanged += new
                    ConstraintsChangeEventHandler(ConstraintsChanged);
            }

            internal void Disconnect()
            {
                // Removing with new delegate instances works because delegates compare equal when
                // their target and method match.
                _ganttModel.ActivitiesChanged -= new
                    ActivitiesChangeEventHandler(ActivitiesChanged);
                _ganttModel.ReservationsChanged -= new
                    ReservationsChangeEventHandler(ReservationsChanged);
                _ganttModel.ConstraintsChanged -= new
                    ConstraintsChangeEventHandler(ConstraintsChanged);
                _ganttModel = null;
            }

            #region ITableModel methods

            public object GetChild(object node, int index)
            {
                // An explicit cast is used, so a non-null node that is not an IActivity throws
                // InvalidCastException.
                IActivity a = (IActivity)node;
                IActivityCollection activities = ((a == null) ? _ganttModel.Activities
                    : a.ChildActivities);
                return activities[index];
            }

            public int GetChildCount(object node)
            {
                IActivity a = (IActivity)node;
                IActivityCollection activities = ((a == null) ? _ganttModel.Activities
                    : a.ChildActivities);
                return activities.Count;
            }

            public bool IsLeaf(object node)
            {
                return GetChildCount(node) == 0;
            }

            public int GetIndexOfChild(object node, object child)
            {
                IActivity a = (IActivity)node;
                IActivityCollection activities = ((a == null) ? _ganttModel.Activities
                    : a.ChildActivities);
                // A child that is not an IActivity is looked up as null.
                return activities.IndexOf(child as IActivity);
            }

            public object GetParent(object node)
            {
                return ((IActivity)node).Parent;
            }

            /// <summary>
            /// Null and non-activity nodes are never in the tree; otherwise the activity's
            /// IsInModel decides.
            /// </summary>
            public bool Contains(object node)
            {
                IActivity activity = node as IActivity;
                if (activity == null) { return false; }
                return activity.IsInModel;
            }

            private void ReservationsChanged(Object sender, ReservationsChangeEventArgs e)
            {
                // No events are raised while the model has no root activities.
                if (GetChildCount(null) == 0) { return; }
                // A reset refreshes the whole Reservations column. Otherwise the changed
                // reservations' activities pass through a set, so each is reported once: three
                // reservations on two activities give two nodes.
                if (e.Action == ReservationsAction.Reset)
                {
                    OnTreeModelChanged(new TreeModelChangeEventArgs("Reservations"));
                }
                else
                {
                    HashSet s = new HashSet();
                    foreach (IReservation r in e.Reservations)
                    {
                        s.Add(r.Activity);
                    }
                    object[] o = new object[s.Count];
                    s.CopyTo(o, 0);
                    OnTreeModelChanged(new TreeModelChangeEventArgs(o, "Reservations"));
                }
            }

            private void ConstraintsChanged(Object sender, ConstraintsChangeEventArgs e)
            {
                if (GetChildCount(null) == 0) { return; }
                // A reset refreshes both constraint columns as a whole.
                if (e.Action == ConstraintsAction.Reset)
                {
                    OnTreeModelChanged(
                        new TreeModelChangeEventArgs("FromConstraints"));
                    OnTreeModelChanged(
                        new TreeModelChangeEventArgs("ToConstraints"));
                }
                else
                {
                    ICollection l = ((e.Action == ConstraintsAction.Reset)
                                         ? _ganttModel.Constraints
                                         : e.Constraints);

                    // Each constraint adds its FromActivity to one set and its ToActivity to the
                    // other. Constraints A→B and A→C give from {A} and to {B, C}, and each set is
                    // reported under its own column name.
                    HashSet fromSet = new HashSet();
                    HashSet toSet = new HashSet();
                    foreach (IConstraint c in l)
                    {
                        fromSet.Add(c.FromActivity);
                        toSet.Add(c.ToActivity);
                    }
                    object[] s1 = new object[fromSet.Count];
                    fromSet.CopyTo(s1, 0);
                    object[] s2 = new object[toSet.Count];
                    toSet.CopyTo(s2, 0);
                    OnTreeModelChanged(new TreeModelChangeEventArgs(s1,
                                                                    "FromConstraints"));
                    OnTreeModelChanged(new TreeModelChangeEventArgs(s2,
                                                                    "ToConstraints"));
                }
            }

            /// <summary>
            /// Each model action maps to one tree change. A property change carries the property
            /// and its new value, an add or delete carries the index and children, and a move
            /// carries the old and new parent and index. An action not listed leaves args null, so
            /// no event is raised.
            /// </summary>
            private void ActivitiesChanged(Object sender, ActivitiesChangeEventArgs e)
            {
                TreeModelChangeEventArgs args = null;
                switch (e.Action)
                {
                    case ActivitiesAction.Reset:
                        args =
                            new TreeModelChangeEventArgs(e.Activity);
                        break;
                    case ActivitiesAction.PropertyChange:
                        args =
                            new TreeModelChangeEventArgs(e.Activity,
                                                         e.Property, e.Value);
                        break;
                    case ActivitiesAction.Add:
                    {
                        args =
                            new TreeModelChangeEventArgs(TreeModelAction.Insert,
                                                         e.Activity, e.Index,
                                                         e.Children);
                        break;
                    }
                    case ActivitiesAction.Delete:
                    {
                        args =
                            new TreeModelChangeEventArgs(TreeModelAction.Delete,
                                                         e.Activity, e.Index,
                                                         e.Children);
                        break;
                    }
                    case ActivitiesAction.Move:
                    {
                        args =
                            new TreeModelChangeEventArgs(e.Activity, e.OldParent,
                                                         e.OldIndex, e.NewParent,
                                                         e.Index);
                        break;
                    }
                }
                if (args != null)
                {
                    OnTreeModelChanged(
                        args);
                }
            }

            protected void OnTreeModelChanged(TreeModelChangeEventArgs e)
            {
                // The event is raised only when there is at least one handler.
                if (TreeModelChanged != null)
                {
                    TreeModelChanged(this, e);
                }
            }

            #endregion

            public event TreeModelChangeEventHandler TreeModelChanged;
        }

        #endregion
    }
}
