// Stand-in for CSLA .NET (Csla.dll): the core of an editable business object - its
// new/dirty/deleted/child state, registered properties, change notification and business rules.
// Only the members the program calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Csla.Core
{
    /// <summary>A property registered for a business object type.</summary>
    public interface IPropertyInfo
    {
        string Name { get; }
        Type Type { get; }
    }

    /// <summary>
    /// Editable business object: starts new and dirty; MarkOld makes it stored and clean;
    /// PropertyHasChanged reruns the property's rules, marks it dirty and notifies.
    /// </summary>
    [Serializable]
    public abstract class BusinessBase : INotifyPropertyChanged
    {
        private bool isNew = true;
        private bool isDirty = true;
        private bool isDeleted;
        private bool isChild;
        [NonSerialized]
        private Csla.Rules.BusinessRules businessRules;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        private static readonly Dictionary<Type, List<IPropertyInfo>> registered = new Dictionary<Type, List<IPropertyInfo>>();

        protected static PropertyInfo<P> RegisterProperty<P>(Type objectType, PropertyInfo<P> info)
        {
            lock (registered)
            {
                List<IPropertyInfo> list;
                if (!registered.TryGetValue(objectType, out list))
                    registered[objectType] = list = new List<IPropertyInfo>();
                if (list.Exists(p => p.Name == info.Name))
                    throw new InvalidOperationException(string.Format("Property {0} registered twice for {1}", info.Name, objectType.Name));
                list.Add(info);
            }
            return info;
        }

        public virtual bool IsNew { get { return isNew; } }
        public virtual bool IsDirty { get { return isDirty; } }
        public virtual bool IsDeleted { get { return isDeleted; } }
        public bool IsChild { get { return isChild; } }
        public virtual bool IsValid { get { return BusinessRules.BrokenRules.Count == 0; } }
        public virtual bool IsSavable { get { return IsDirty && IsValid; } }

        protected Csla.Rules.BusinessRules BusinessRules
        {
            get
            {
                if (businessRules == null)
                {
                    businessRules = new Csla.Rules.BusinessRules(this);
                    AddBusinessRules();
                }
                return businessRules;
            }
        }

        protected virtual void AddBusinessRules() { }

        protected virtual object GetIdValue() { return null; }

        protected void MarkAsChild() { isChild = true; }

        protected virtual void MarkNew()
        {
            isNew = true;
            isDeleted = false;
            MarkDirty();
        }

        protected virtual void MarkOld()
        {
            isNew = false;
            MarkClean();
        }

        protected void MarkDeleted()
        {
            isDeleted = true;
            MarkDirty();
        }

        protected void MarkDirty() { isDirty = true; }

        protected void MarkClean() { isDirty = false; }

        /// <summary>Marks a root object for deletion on its next Save.</summary>
        public void Delete()
        {
            if (IsChild)
                throw new NotSupportedException("Can not directly mark a child object for deletion - use its parent collection");
            MarkDeleted();
        }

        /// <summary>
        /// Marks an object its list removed as deleted. Objects the program makes with a public
        /// constructor and adds to a list before their first save are not children yet; they are
        /// marked the same way.
        /// </summary>
        internal void DeleteChild()
        {
            MarkDeleted();
        }

        protected virtual void PropertyHasChanged(IPropertyInfo propertyInfo)
        {
            BusinessRules.CheckRules(propertyInfo);
            MarkDirty();
            OnPropertyChanged(propertyInfo.Name);
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        internal object ReadPropertyValue(IPropertyInfo propertyInfo)
        {
            var prop = GetType().GetProperty(propertyInfo.Name,
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            return prop == null ? null : prop.GetValue(this, null);
        }

        protected virtual void DataPortal_Create() { }
        protected virtual void DataPortal_Insert() { throw new NotSupportedException("DataPortal_Insert is not implemented by " + GetType().Name); }
        protected virtual void DataPortal_Update() { throw new NotSupportedException("DataPortal_Update is not implemented by " + GetType().Name); }
        protected virtual void DataPortal_DeleteSelf() { throw new NotSupportedException("DataPortal_DeleteSelf is not implemented by " + GetType().Name); }

        /// <summary>Runs the insert, update or delete the object's state asks for.</summary>
        internal void SaveToDataPortal()
        {
            if (IsDeleted)
            {
                if (!IsNew)
                    DataPortal_DeleteSelf();
                MarkNew();
            }
            else
            {
                if (IsNew)
                    DataPortal_Insert();
                else
                    DataPortal_Update();
                MarkOld();
            }
        }

        internal void CheckSavable()
        {
            if (IsChild)
                throw new NotSupportedException("Can not directly save a child object");
            if (!IsValid && !IsDeleted)
                throw new Csla.Validation.ValidationException("Object is not valid and can not be saved: " + BusinessRules.BrokenRules.ToString());
        }

        internal void CallMarkNew() { MarkNew(); }
        internal void CallMarkOld() { MarkOld(); }
    }
}
