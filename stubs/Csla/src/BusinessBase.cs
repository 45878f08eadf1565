// Stand-in for CSLA .NET (Csla.dll): BusinessBase<T>, PropertyInfo<T> and the read-only and
// command bases. Only the members the program calls.
using System;
using Csla.Core;

namespace Csla
{
    /// <summary>Registered property: its name and value type.</summary>
    [Serializable]
    public class PropertyInfo<T> : IPropertyInfo
    {
        private readonly string name;

        public PropertyInfo(string name)
        {
            this.name = name;
        }

        public string Name { get { return name; } }
        public Type Type { get { return typeof(T); } }
    }

    /// <summary>
    /// Editable root or child object. Save on a root object runs DataPortal_Insert, _Update or
    /// _DeleteSelf as its state asks; a child is saved by its parent list.
    /// </summary>
    [Serializable]
    public abstract class BusinessBase<T> : Csla.Core.BusinessBase where T : BusinessBase<T>
    {
        public virtual T Save()
        {
            CheckSavable();
            if (!IsDirty)
                return (T)this;
            return DataPortal.Update<T>((T)this);
        }
    }

    /// <summary>Read-only object loaded through the data portal.</summary>
    [Serializable]
    public abstract class ReadOnlyBase<T> where T : ReadOnlyBase<T>
    {
        protected virtual object GetIdValue() { return null; }

        public override string ToString()
        {
            object id = GetIdValue();
            return id == null ? base.ToString() : id.ToString();
        }
    }

    /// <summary>Command object: DataPortal.Execute runs its DataPortal_Execute.</summary>
    [Serializable]
    public abstract class CommandBase<T> where T : CommandBase<T>
    {
        protected virtual void DataPortal_Execute()
        {
            throw new NotSupportedException("DataPortal_Execute is not implemented by " + GetType().Name);
        }

        internal void Execute() { DataPortal_Execute(); }
    }

    /// <summary>Marks a DataPortal_xyz method to run on the client even with a remote portal.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RunLocalAttribute : Attribute
    {
    }
}
