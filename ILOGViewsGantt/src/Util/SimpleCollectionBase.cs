using System;
using System.Collections;

namespace ILOG.Views.Util.Collections
{
    /// <summary>
    /// A <see cref="CollectionBase"/> that also inserts, removes and moves ranges of items, with
    /// a before and an after notification for each of these operations, as for single items.
    /// </summary>
    [Serializable]
    public abstract class SimpleCollectionBase : CollectionBase
    {
        protected SimpleCollectionBase()
        {
        }

        protected SimpleCollectionBase(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Gets or sets the element at an index; derived collections give it their element type.
        /// </summary>
        public object this[int index]
        {
            get { return List[index]; }
            set { List[index] = value; }
        }

        /// <summary>
        /// Adds the elements of a collection at the end of this collection.
        /// </summary>
        public void AddRange(ICollection c)
        {
            InsertRange(Count, c);
        }

        /// <summary>
        /// Inserts the elements of a collection at the given index.
        /// </summary>
        public void InsertRange(int index, ICollection c)
        {
            if (c == null)
                throw new ArgumentNullException("c");
            if (index < 0 || index > Count)
                throw new ArgumentOutOfRangeException("index");
            foreach (object o in c)
                OnValidate(o);
            OnInsertRange(index, c);
            InnerList.InsertRange(index, c);
            try
            {
                OnInsertRangeComplete(index, c);
            }
            catch
            {
                InnerList.RemoveRange(index, c.Count);
                throw;
            }
        }

        /// <summary>
        /// Removes count elements starting at index.
        /// </summary>
        public void RemoveRange(int index, int count)
        {
            if (index < 0 || count < 0 || index + count > Count)
                throw new ArgumentOutOfRangeException("index");
            ArrayList removed = InnerList.GetRange(index, count).Clone() as ArrayList;
            OnRemoveRange(index, removed);
            InnerList.RemoveRange(index, count);
            try
            {
                OnRemoveRangeComplete(index, removed);
            }
            catch
            {
                InnerList.InsertRange(index, removed);
                throw;
            }
        }

        /// <summary>
        /// Moves the element at oldIndex so that it ends at newIndex.
        /// </summary>
        public void Move(int oldIndex, int newIndex)
        {
            if (oldIndex < 0 || oldIndex >= Count)
                throw new ArgumentOutOfRangeException("oldIndex");
            if (newIndex < 0 || newIndex >= Count)
                throw new ArgumentOutOfRangeException("newIndex");
            OnMove(oldIndex, newIndex);
            object o = InnerList[oldIndex];
            InnerList.RemoveAt(oldIndex);
            InnerList.Insert(newIndex, o);
            try
            {
                OnMoveComplete(oldIndex, newIndex);
            }
            catch
            {
                InnerList.RemoveAt(newIndex);
                InnerList.Insert(oldIndex, o);
                throw;
            }
        }

        protected virtual void OnInsertRange(int index, ICollection value)
        {
        }

        protected virtual void OnInsertRangeComplete(int index, ICollection value)
        {
        }

        protected virtual void OnRemoveRange(int index, ICollection value)
        {
        }

        protected virtual void OnRemoveRangeComplete(int index, ICollection value)
        {
        }

        protected virtual void OnMove(int oldIndex, int newIndex)
        {
        }

        protected virtual void OnMoveComplete(int oldIndex, int newIndex)
        {
        }
    }
}
