/*
 * Keeps an ordered list of resources and turns every change to that list into a two-phase
 * notification. The list is either the children of one resource or the top level of a Gantt model.
 * Each change first runs a pre-hook, which builds a ResourcesChangeEventArgs, stores it in _event
 * and raises the changing notification. The matching post-hook then either undoes the change when
 * Cancel was set, or fixes parent links and raises the changed notification. While _event is set,
 * further changes are refused, and only BaseResource instances are accepted. Unlike the activity
 * collection, only the model is notified, never the owning resource.
 */
using System;
using System.Collections;
using System.Text;
using ILOG.Views.Util.Collections;
namespace ILOG.Views.Gantt.Data
{
    public class BaseResourceCollection :
        SimpleCollectionBase, IResourceCollection
    {
        /// <summary>
        /// The as-cast leaves _model null when the resource's model is not a BaseGanttModel.
        /// </summary>
        protected internal BaseResourceCollection (BaseResource resource)
        {
            _resource = resource;
            _model = (_resource.GanttModel as BaseGanttModel);
        }

        /// <summary>
        /// Top-level collection owned by a model. The model is always notified, and inserted
        /// resources get a null parent.
        /// </summary>
        protected internal BaseResourceCollection (BaseGanttModel model)
        {
            _resource = null;
            _model = model;
        }

        /// <summary>
        /// Exposes the raw list to derived types and to this assembly. The cancel branches use it
        /// to restore the list without running the hooks again.
        /// </summary>
        protected internal ArrayList InnerList
        {
            get
            {
                return base.InnerList;
            }
        }
        
        public IResource Resource
        {
            get
            {
                return _resource;
            }
        }

        public IGanttModel GanttModel
        {
            get
            {
                return _model;
            }
        }

        public new IResource this[int index]
        {
            get 
            { 
                return (IResource) List[index]; 
            }
        }

        /// <summary>
        /// Goes through List so validation and the insert hooks run. Returns the new item's index.
        /// </summary>
        public int Add(IResource resource)
        {
            return List.Add(resource);
        }

        public bool Contains(IResource resource)
        {
            return List.Contains(resource);
        }

        public int IndexOf(IResource resource)
        {
            return List.IndexOf(resource);
        }

        public void Insert(int index, IResource resource)
        {
            List.Insert(index, resource);
        }

        public void Remove(IResource resource)
        {
            List.Remove(resource);
        }

        /// <summary>
        /// The cast selects the ICollection overload rather than calling this method again.
        /// </summary>
        public void InsertRange(int index, IResource[] resources)
        {
            InsertRange(index, (ICollection) resources);
        }

        public void AddRange(IResource[] resources)
        {
            AddRange((ICollection) resources);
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
        /// Comma-joins the resources with no spaces, and formatProvider is not used. Format "i" or
        /// "I" writes IDs, and anything else, including null, writes ToString. Resources R1 and R2
        /// give "R1,R2" under "i", and an empty collection gives "".
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            bool useID = (format != null && format == "i" || format == "I");
            
            StringBuilder builder = new StringBuilder();
            bool first = true;
            foreach (IResource r in this)
            {
                if (first)
                    first = false;
                else
                    builder.Append(",");
                builder.Append(useID ? r.ID : r.ToString());
            }

            return builder.ToString();
        }

        /// <summary>
        /// Throws while a change is between its pre-hook and post-hook. This stops handlers from
        /// modifying the collection they are being notified about.
        /// </summary>
        private void CheckNestedModification()
        {
            if (_event != null)
                throw new NotSupportedException("Nested modifications on a BaseResource collection are not supported");
        }

        /// <summary>
        /// Null and non-BaseResource values are rejected, so the casts in the post-hooks hold.
        /// </summary>
        protected override void OnValidate(object value)
        {
            if (!(value is BaseResource))
                throw new InvalidCastException("Not a BaseResource !");
        }

        protected override void OnClear()
        {
            CheckNestedModification();

            // The snapshot lets the event list the removed resources and lets a cancel put them
            // back in order.
            IResource[] childrenCopy = new IResource[Count];
            InnerList.CopyTo(childrenCopy);

            _event = new ResourcesChangeEventArgs(ResourcesAction.Delete, _resource,
                                                  0, childrenCopy);
            // A throwing changing handler clears the pending event before rethrowing, so later
            // changes are still allowed.
            try
            {
                OnResourceCollectionChanging(_event);
            }
            catch (Exception)
            {
                _event = null;
                throw;
            }
        }

        protected override void OnClearComplete()
        {
            try
            {
                // Runs after the list is emptied. Cancel reinserts the snapshot from index 0;
                // otherwise each removed resource loses its parent.
                if (_event.Cancel)
                {
                    // Clears were canceled, restore the children
                    InnerList.InsertRange(0, _event.Children);
                }
                else
                {
                    // Clear parent for all removed children.
                    foreach (IResource resource in _event.Children)
                    {
                        BaseResource baseResource = (BaseResource) resource;
                        baseResource.SetParent(null);
                    }
                    base.OnClearComplete();
                    OnResourceCollectionChanged(_event);
                }
            }
            finally
            {
                // Resetting _event in finally releases the guard even when a changed handler
                // throws.
                _event = null;
            }
        }

        protected override void OnInsert(int index, object value)
        {
            CheckNestedModification();

            // Reports the insertion index and the single resource.
            _event = new ResourcesChangeEventArgs(ResourcesAction.Add, _resource,
                                                  index, value as IResource);
            try
            {
                OnResourceCollectionChanging(_event);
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
                // The resource is already in the list at index, so removing it there undoes a
                // cancelled insertion.
                if (_event.Cancel)
                {
                    // Insertion was canceled, remove the child
                    InnerList.RemoveAt(index);
                }
                else
                {
                    (value as BaseResource).SetParent(_resource);
                    // The parent is set before the changed notification, so its handlers see the
                    // new parent.
                    base.OnInsertComplete(index, value);
                    OnResourceCollectionChanged(_event);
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

            // Reports the index the resource occupied before removal.
            _event = new ResourcesChangeEventArgs(ResourcesAction.Delete, _resource,
                                                  index, value as IResource);
            try
            {
                OnResourceCollectionChanging(_event);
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
                // A cancelled removal puts the resource back at its old index; otherwise the
                // resource's parent link is cleared.
                if (_event.Cancel)
                {
                    // Removal was canceled, restore the child.
                    InnerList.Insert(index, value);
                }
                else
                {
                    // Clear parent for removed child.
                    BaseResource baseresource = (value as BaseResource);
                    baseresource.SetParent(null);
                    base.OnRemoveComplete(index, value);
                    OnResourceCollectionChanged(_event);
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

            // An array copy keeps the event's list fixed regardless of later changes to the
            // caller's collection.
            IResource[] resourceCopy = new IResource[value.Count];
            value.CopyTo(resourceCopy, 0);

            _event = new ResourcesChangeEventArgs(ResourcesAction.Add, _resource,
                                                  index, resourceCopy);
            try
            {
            OnResourceCollectionChanging(_event);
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
                // The inserted block spans value.Count items from index. For example, 2 resources
                // inserted at index 5 are removed again from indexes 5 and 6.
                if (_event.Cancel)
                {
                    // Insertions were canceled, remove the children
                    InnerList.RemoveRange(index, value.Count);
                }
                else
                {
                    // set parent for inserted children.
                    foreach (BaseResource resource in value)
                    {
                        resource.SetParent(_resource);
                    }
                    base.OnInsertRangeComplete(index, value);
                    OnResourceCollectionChanged(_event);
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

            // Snapshots the resources being removed for the event and for the post-hook.
            IResource[] resourceCopy = new IResource[value.Count];
            value.CopyTo(resourceCopy, 0);

            _event = new ResourcesChangeEventArgs(ResourcesAction.Delete, _resource,
                                                  index, resourceCopy);
            try
            {

                OnResourceCollectionChanging(_event);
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
                // Cancel reinserts the removed block at index, keeping its order.
                if (_event.Cancel)
                {
                    // Removal were canceled, restore children.
                    InnerList.InsertRange(index, value);
                }
                else
                {
                    // Clear parent for all removed children.
                    foreach (BaseResource resource in value)
                    {
                        resource.SetParent(null);
                    }
                    base.OnRemoveRangeComplete(index, value);
                    OnResourceCollectionChanged(_event);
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
                        
            // Reads the resource at oldIndex before the move. The event names this owner as both
            // source and destination parent.
            _event = new ResourcesChangeEventArgs(this[oldIndex], _resource, oldIndex,
                                                  _resource, newIndex);
            try
            {
                OnResourceCollectionChanging(_event);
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
                // The moved resource now sits at newIndex, so moving it back to oldIndex restores
                // the list. Parent links stay as they are because the resource does not leave this
                // collection.
                if (_event.Cancel)
                {
                    // Move was canceled, restore child.
                    object resource = InnerList[newIndex];
                    InnerList.RemoveAt(newIndex);
                    InnerList.Insert(oldIndex, resource);
                }
                else
                {
                    base.OnMoveComplete(oldIndex, newIndex);
                    OnResourceCollectionChanged(_event);
                }
            }
            finally
            {
                _event = null;
            }

        }

        /// <summary>
        /// The model is notified only for a model-owned collection or when the owning resource is
        /// in the model. Changes under a detached resource raise nothing.
        /// </summary>
        protected virtual void OnResourceCollectionChanging(ResourcesChangeEventArgs e)
        {
            if (_resource == null || _resource.IsInModel)
                _model.OnResourcesChanging(e);
        }

        /// <summary>
        /// Uses the same condition as the changing notification. The owning resource itself is not
        /// told of any change here.
        /// </summary>
        protected virtual void OnResourceCollectionChanged(ResourcesChangeEventArgs e)
        {
            if (_resource == null || _resource.IsInModel)
                _model.OnResourcesChanged(e);
        }

        /// <summary>
        /// Explicit interface method passing both arguments straight to the base RemoveRange.
        /// </summary>
        void IResourceCollection.RemoveRange(int a, int b)
        {
            base.RemoveRange(a, b);
        }

        #region Private Fields

        private BaseResource _resource;
        private BaseGanttModel _model;
        /// <summary>
        /// Event shared by a pre-hook and its post-hook; null when idle.
        /// </summary>
        private ResourcesChangeEventArgs _event = null;
        #endregion
    }
}
