// Stand-in for CSLA .NET (Csla.dll): the data portal, run locally in this process. It makes the
// object (private constructors included) and calls the object's own DataPortal_Create / _Fetch /
// _Update / _Execute method that takes the criteria given, private ones included. As on a data
// portal server, those methods run without the caller's synchronization context (a UI thread's).
using System;
using System.Reflection;
using System.Threading;

namespace Csla
{
    public static class DataPortal
    {
        private const BindingFlags InstanceMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static T Create<T>()
        {
            return Create<T>(null);
        }

        public static T Create<T>(object criteria)
        {
            T obj = NewObject<T>();
            Core.BusinessBase bb = obj as Core.BusinessBase;
            if (bb != null)
                bb.CallMarkNew();
            OnServer(() => Call(obj, "DataPortal_Create", criteria));
            return obj;
        }

        /// <summary>Creates a new child object (Child_Create when it has one).</summary>
        public static T CreateChild<T>()
        {
            T obj = NewObject<T>();
            Core.BusinessBase bb = obj as Core.BusinessBase;
            if (bb != null)
            {
                CallIfImplemented(bb, "MarkAsChild");
                bb.CallMarkNew();
            }
            CallIfImplemented(obj, "Child_Create");
            return obj;
        }

        public static T Fetch<T>()
        {
            return Fetch<T>(null);
        }

        public static T Fetch<T>(object criteria)
        {
            T obj = NewObject<T>();
            OnServer(() => Call(obj, "DataPortal_Fetch", criteria));
            Core.BusinessBase bb = obj as Core.BusinessBase;
            if (bb != null)
                bb.CallMarkOld();
            return obj;
        }

        /// <summary>Saves an editable object or list: insert, update or delete as its state asks.</summary>
        public static T Update<T>(T obj)
        {
            Core.BusinessBase bb = obj as Core.BusinessBase;
            if (bb != null)
                OnServer(bb.SaveToDataPortal);
            else
                OnServer(() => Call(obj, "DataPortal_Update", null));
            return obj;
        }

        public static T Execute<T>(T command) where T : CommandBase<T>
        {
            OnServer(command.Execute);
            return command;
        }

        /// <summary>Runs a server-side call with no synchronization context, as a data portal
        /// server has none; the caller's is put back afterwards.</summary>
        internal static void OnServer(Action call)
        {
            SynchronizationContext caller = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            try
            {
                call();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(caller);
            }
        }

        private static T NewObject<T>()
        {
            return (T)Activator.CreateInstance(typeof(T), true);
        }

        private static MethodInfo Find(Type type, string name, object criteria)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(InstanceMembers | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name)
                        continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (criteria == null && ps.Length == 0)
                        return m;
                    if (criteria != null && ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(criteria))
                        return m;
                }
            }
            return null;
        }

        private static void Call(object obj, string name, object criteria)
        {
            MethodInfo m = Find(obj.GetType(), name, criteria);
            if (m == null)
                throw new NotSupportedException(string.Format("{0} has no {1}({2})", obj.GetType().Name, name,
                    criteria == null ? "" : criteria.GetType().Name));
            Invoke(obj, m, criteria == null ? new object[0] : new object[] { criteria });
        }

        private static void CallIfImplemented(object obj, string name)
        {
            MethodInfo m = Find(obj.GetType(), name, null);
            if (m != null)
                Invoke(obj, m, new object[0]);
        }

        private static void Invoke(object obj, MethodInfo m, object[] args)
        {
            try
            {
                m.Invoke(obj, args);
            }
            catch (TargetInvocationException ex)
            {
                throw new DataPortalException(m.Name + " method call failed", ex.InnerException);
            }
        }
    }

    /// <summary>An exception thrown by a DataPortal_xyz method, carried as InnerException.</summary>
    [Serializable]
    public class DataPortalException : Exception
    {
        public DataPortalException(string message, Exception inner) : base(message, inner) { }

        public Exception BusinessException { get { return InnerException; } }
    }
}
