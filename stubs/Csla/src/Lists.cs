// Stand-in for CSLA .NET (Csla.dll): the editable list (BusinessBindingListBase) and the
// read-only list (ReadOnlyListBase), both binding lists. Only the members the program calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Csla
{
    /// <summary>
    /// Editable list of child objects. A removed child goes to DeletedList marked deleted, so the
    /// list's DataPortal_Update can delete it; Save runs DataPortal_Update when anything changed.
    /// </summary>
    [Serializable]
    public abstract class BusinessBindingListBase<T, C> : BindingList<C>
        where T : BusinessBindingListBase<T, C>
        where C : Csla.Core.BusinessBase
    {
        private readonly List<C> deletedList = new List<C>();

        protected BusinessBindingListBase()
        {
            AllowNew = false;
        }

        protected List<C> DeletedList { get { return deletedList; } }

        public bool IsDirty
        {
            get
            {
                if (deletedList.Count > 0)
                    return true;
                foreach (C child in this)
                    if (child.IsDirty)
                        return true;
                return false;
            }
        }

        public virtual bool IsValid
        {
            get
            {
                foreach (C child in this)
                    if (!child.IsValid)
                        return false;
                return true;
            }
        }

        protected override void RemoveItem(int index)
        {
            C child = this[index];
            base.RemoveItem(index);
            child.DeleteChild();
            deletedList.Add(child);
        }

        protected override void SetItem(int index, C item)
        {
            C child = this[index];
            base.SetItem(index, item);
            if (!ReferenceEquals(child, item))
            {
                child.DeleteChild();
                deletedList.Add(child);
            }
        }

        /// <summary>
        /// Unlike CSLA, Save here has no check that the list is a child list, and it returns this
        /// same list after running DataPortal_Update. CSLA's Save throws for a child list and hands
        /// back the object that DataPortal.Update returns, which callers are meant to keep using.
        /// </summary>
        public virtual T Save()
        {
            if (!IsValid)
                throw new Csla.Validation.ValidationException("List is not valid and can not be saved");
            if (!IsDirty)
                return (T)this;
            DataPortal.OnServer(DataPortal_Update);
            return (T)this;
        }

        protected virtual void DataPortal_Update()
        {
            throw new NotSupportedException("DataPortal_Update is not implemented by " + GetType().Name);
        }
    }

    /// <summary>Read-only list: adding, removing and replacing items fail while IsReadOnly.</summary>
    [Serializable]
    public abstract class ReadOnlyListBase<T, C> : BindingList<C> where T : ReadOnlyListBase<T, C>
    {
        private bool isReadOnly = true;

        protected ReadOnlyListBase()
        {
            AllowNew = false;
            AllowEdit = false;
            AllowRemove = false;
        }

        public bool IsReadOnly
        {
            get { return isReadOnly; }
            protected set { isReadOnly = value; }
        }

        private void CheckWritable()
        {
            if (isReadOnly)
                throw new NotSupportedException("The list is read only");
        }

        protected override void InsertItem(int index, C item)
        {
            CheckWritable();
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            CheckWritable();
            base.RemoveItem(index);
        }

        protected override void SetItem(int index, C item)
        {
            CheckWritable();
            base.SetItem(index, item);
        }

        protected override void ClearItems()
        {
            CheckWritable();
            base.ClearItems();
        }
    }
}
