/*
 * Keeps an ordered list of activities and turns every change to that list into a two-phase
 * notification. The list is either the children of one activity or the top level of a Gantt model.
 * Each change first runs a pre-hook, which builds an ActivitiesChangeEventArgs, stores it in
 * _event and raises the changing notification. A matching post-hook then either undoes the change
 * when a handler set Cancel, or fixes parent links and raises the changed notification. Because
 * _event is shared by each hook pair, a second change started while one is pending is refused.
 * Only BaseActivity instances are accepted, which the post-hooks rely on when casting.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Text;
using ILOG.Views.Util.Collections;
namespace ILOG.Views.Gantt.Data
{
    public class BaseActivityCollection :
        SimpleCollectionBase, IActivityCollection
    {
        /// <summary>
        /// Child collection of an activity. The model is taken from that activity, and the direct
        /// cast throws InvalidCastException when the activity's model is not a BaseGanttModel.
        /// </summary>
        protected internal BaseActivityCollection (BaseActivity activity)
        {
            _activity = activity;
            _model = (BaseGanttModel) _activity.GanttModel;
        }

        /// <summary>
        /// Top-level collection owned by a model. With no owning activity, the model is always
        /// notified, and inserted activities get a null parent.
        /// </summary>
        protected internal BaseActivityCollection (BaseGanttModel model)
        {
            _activity = null;
            _model    = model;
        }

        /// <summary>
        /// Exposes the raw list to derived types and to this assembly. The cancel branches below
        /// use it to undo a change without running the validation and notification hooks again.
        /// </summary>
        protected internal ArrayList InnerList
        {
            get
            {
                return base.InnerList;
            }
        }
        
        public IActivity Activity
        {
            get
            {
                return _activity;
            }
        }

        public IGanttModel GanttModel
        {
            get
            {
                return _model;
            }
        }

        /// <summary>
        /// Read-only here; items are cast to IActivity from the underlying list.
        /// </summary>
        public new IActivity this[int index]
        {
            get 
            { 
                return (IActivity) List[index]; 
            }
        }

        /// <summary>
        /// Goes through List rather than InnerList so the validation and insert hooks run. Returns
        /// the index of the new item.
        /// </summary>
        public int Add(IActivity activity)
        {
            return List.Add(activity);
        }

        public bool Contains(IActivity activity)
        {
            return List.Contains(activity);
        }

        public int IndexOf(IActivity activity)
        {
            return List.IndexOf(activity);
        }

        public void Insert(int index, IActivity activity)
        {
            List.Insert(index, activity);
        }

        public void Remove(IActivity activity)
        {
            List.Remove(activity);
        }

        /// <summary>
        /// The cast to ICollection makes the call pick the ICollection overload instead of
        /// recursing into this method.
        /// </summary>
        public void InsertRange(int index, IActivity[] activities)
        {
            InsertRange(index, (ICollection) activities);
        }

        public void AddRange(IActivity[] activities)
        {
            AddRange((ICollection) activities);
        }

        public override string ToString()
        {
            return ToString(null, null);
        }

        public string ToString(string format)
        {
            return ToString(format, null);
        }

        public string ToString(IFormatProvider formatProvider)
        {
            return ToString(null, formatProvider);
        }

        /// <summary>
        /// Joins the activities with commas and no spaces, and formatProvider is not used. Format
        /// "i" or "I" writes each activity's ID; any other format, including null, writes its
        /// ToString. Activities with IDs A1 and A2 give "A1,A2" under "I", and an empty collection
        /// gives an empty string.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            bool useID = (format != null && format == "i" || format == "I");
            
            StringBuilder builder = new StringBuilder();
            bool first = true;
            foreach (IActivity a in this)
            {
                if (first)
                    first = false;
                else
                    builder.Append(",");
                builder.Append(useID ? a.ID : a.ToString());
            }

            return builder.ToString();
        }

        /// <summary>
        /// A non-null _event means a change is between its pre-hook and post-hook. A handler that
        /// modifies this collection during that time gets NotSupportedException.
        /// </summary>
        private void CheckNestedModification()
        {
            if (_event != null)
                throw new NotSupportedException("Nested modifications on a BaseActivity collection are not supported");
        }

        /// <summary>
        /// Rejects anything that is not a BaseActivity, including null. This is what lets the
        /// post-hooks cast to BaseActivity and call SetParent.
        /// </summary>
        protected override void OnValidate(object value)
        {
            if (!(value is BaseActivity))
                throw new InvalidCastException("Not a BaseActivity !");
        }

        /// <summary>
        /// Snapshots all current children before the clear. The event can then report them, and a
        /// cancel can reinsert them in their original order.
        /// </summary>
        protected override void OnClear()
        {
            CheckNestedModification();

            IActivity[] childrenCopy = new IActivity[Count];
            InnerList.CopyTo(childrenCopy);

            _event = new ActivitiesChangeEventArgs(ActivitiesAction.Delete, _activity,
                                                   0, childrenCopy);
            // If a changing handler throws, the pending event is dropped and the exception passes
            // on. The collection is therefore not left locked against later changes.
            try
            {
                OnActivityCollectionChanging(_event);
            }
            catch (Exception)
            {
                _event = null;
                throw;
            }
        }

        /// <summary>
        /// Runs once the list has been emptied. On cancel the snapshot is reinserted from index 0;
        /// otherwise every removed child loses its parent before the changed notification.
        /// </summary>
        protected override void OnClearComplete()
        {
            try
            {
                if (_event.Cancel)
                {
                    // clears were canceled, restore the children
                    InnerList.InsertRange(0, _event.Children);
                }
                else
                {
                    // Clear parent for all removed children.
                    foreach (IActivity activity in _event.Children)
                    {
                        BaseActivity baseActivity = (BaseActivity) activity;
                        baseActivity.SetParent(null);
                    }
                    base.OnClearComplete();
                    OnActivityCollectionChanged(_event);
                }
            }
            finally
            {
                // Clearing _event on every path, including a throwing changed handler, releases
                // the nested-modification guard.
                _event = null;
            }
        }

        protected override void OnInsert(int index, object value)
        {
            CheckNestedModification();


            // Reports the target index and the single activity being added.
            _event = new ActivitiesChangeEventArgs(ActivitiesAction.Add, _activity,
                                                   index, value as IActivity);
            try
            {

                OnActivityCollectionChanging(_event);
            }
            catch (Exception)
            {
                _event = null;
                throw;
            }
        }

        protected override void OnInsertComplete(int index, object value)
        {
            try
            {
                // Cancel is read after the changing handlers have run. The new item already sits
                // at index, so removing it there restores the previous list.
                if (_event.Cancel)
                {
                    // Insert were canceled, remove the child
                    InnerList.RemoveAt(index);
                }
                else
                {
                    (value as BaseActivity).SetParent(_activity);
                    // The parent is set before the base completion and the changed notification,
                    // so changed handlers already see the new parent.
                    base.OnInsertComplete(index, value);
                    OnActivityCollectionChanged(_event);
                }
            }
            finally
            {
                _event = null;
            }
        }

        protected override void OnRemove(int index, object value)
        {
            CheckNestedModification();

            // Reports the index the activity occupied before it was taken out.
            _event = new ActivitiesChangeEventArgs(ActivitiesAction.Delete, _activity,
                                                   index, value as IActivity);
            try
            {
                OnActivityCollectionChanging(_event);
            }
            catch (Exception)
            {
                _event = null;
                throw;
            }
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            try
            {
                // On cancel the activity goes back to its old index. Otherwise its parent link is
                // cleared, since it has left this collection.
                if (_event.Cancel)
                {
                    // Removal were canceled, restore the child.
                    InnerList.Insert(index, value);
                }
                else
                {
                    // Clear parent for removed child.
                    BaseActivity baseactivity = (value as BaseActivity);
                    baseactivity.SetParent(null);
                    base.OnRemoveComplete(index, value);
                    OnActivityCollectionChanged(_event);
                }
            }
            finally
            {
                _event = null;
            }
        }

        protected override void OnInsertRange(int index, ICollection value)
        {
            CheckNestedModification();

            // Copies the incoming collection into an array, so the event keeps a fixed list even
            // if the caller's collection changes later.
            IActivity[] activitiesCopy = new IActivity[value.Count];
            value.CopyTo(activitiesCopy, 0);

            _event = new ActivitiesChangeEventArgs(ActivitiesAction.Add, _activity,
                                                   index, activitiesCopy);
            try
            {

                OnActivityCollectionChanging(_event);
            }
            catch (Exception)
            {
                _event = null;
                throw;
            }
        }

        protected override void OnInsertRangeComplete(int index, ICollection value)
        {
            try
            {
                // The inserted block starts at index and holds value.Count items, so removing that
                // range undoes it. For example, inserting 3 activities at index 2 and then
                // cancelling removes indexes 2 to 4.
                if (_event.Cancel)
                {
                    // Insertions were canceled, remove the children
                    InnerList.RemoveRange(index, value.Count);
                }
                else
                {
                    // set parent for inserted children.
                    foreach (BaseActivity activity in value)
                    {
                        activity.SetParent(_activity);
                    }
                    base.OnInsertRangeComplete(index, value);
                    OnActivityCollectionChanged(_event);
                }
            }
            finally
            {
                _event = null;
            }
        }

        protected override void OnRemoveRange(int index, System.Collections.ICollection value)
        {
            CheckNestedModification();

            // Snapshots the activities being removed. As in the other pre-hooks, the event is kept
            // in _event for the matching post-hook.
            IActivity[] childrenCopy = new IActivity[value.Count];
            value.CopyTo(childrenCopy, 0);

            _event = new ActivitiesChangeEventArgs(ActivitiesAction.Delete, _activity,
                                                   index, childrenCopy);
            try
            {
              
                OnActivityCollectionChanging(_event);
            }
            catch (Exception)
            {
                _event = null;
                throw;
            }
        }

        protected override void OnRemoveRangeComplete (int index, ICollection value)
        {

            try
            {
                // Cancel reinserts the removed block at its original index, keeping its order.
                if (_event.Cancel)
                {
                    // Removal were canceled, restore children.
                    InnerList.InsertRange(index, value);
                }
                else
                {
                    // Clear parent for all removed children.
                    foreach (BaseActivity activity in value)
                    {
                        activity.SetParent(null);
                    }
                    base.OnRemoveRangeComplete(index, value);
                    OnActivityCollectionChanged(_event);
                }
            }
            finally
            {
                _event = null;
            }
        }

        protected override void OnMove(int oldIndex, int newIndex)
        {
            
            CheckNestedModification();
            // Reads the moving activity at oldIndex before the move happens. The same owner is
            // recorded as both source and destination parent, together with the two indexes.
            _event = new ActivitiesChangeEventArgs(this[oldIndex], _activity, oldIndex,
                                                   _activity, newIndex);
            try
            {
                OnActivityCollectionChanging(_event);
            }
            catch (Exception)
            {
                _event = null;
                throw;
            }
        }

        protected override void OnMoveComplete(int oldIndex, int newIndex)
        {
            try
            {
                // After the move the activity sits at newIndex, so taking it out there and
                // inserting it at oldIndex restores the order. Moving index 0 to 3 and cancelling
                // puts the item back at 0. Parent links are left alone because the activity stays
                // in the same collection.
                if (_event.Cancel)
                {
                    // Move was canceled, restore child.
                    object o = InnerList[newIndex];
                    InnerList.RemoveAt(newIndex);
                    InnerList.Insert(oldIndex, o);
                }
                else
                {
                    base.OnMoveComplete(oldIndex, newIndex);
                    OnActivityCollectionChanged(_event);
                }
            }
            finally
            {
                _event = null;
            }
        }

        /// <summary>
        /// The model is told of the change only when this collection belongs to the model itself or
        /// its owning activity is in the model. Changes to a detached activity's children raise
        /// nothing at model level.
        /// </summary>
        protected virtual void OnActivityCollectionChanging(ActivitiesChangeEventArgs e)
        {
            if (_activity == null || _activity.IsInModel)
                _model.OnActivitiesChanging(e);
        }

        /// <summary>
        /// The owning activity is told about adds and deletes even when it is not in the model;
        /// moves are not passed to it.
        /// </summary>
        protected virtual void OnActivityCollectionChanged(ActivitiesChangeEventArgs e)
        {
            if (_activity == null || _activity.IsInModel)
                _model.OnActivitiesChanged(e);
            if (_activity != null && e.Action != ActivitiesAction.Move)
                _activity.OnActivityCollectionChanged();
        }

        /// <summary>
        /// Explicit interface method that forwards both arguments to the base class RemoveRange.
        /// </summary>
        void IActivityCollection.RemoveRange(int a, int b)
        {
            base.RemoveRange (a, b);
        }

        #region Private Fields

        private BaseActivity _activity;
        private BaseGanttModel _model;
        /// <summary>
        /// Pending change event between a pre-hook and its post-hook; null when no change is in
        /// progress.
        /// </summary>
        private ActivitiesChangeEventArgs _event = null;
        #endregion
    }
}
