/*
 * An evaluation context bound to a replaceable object. Instance returns whatever Object currently
 * holds, so assigning Object redirects evaluation without creating a new context.
 */
using System;

namespace ILOG.Views.Internal.Expressions
{
    internal class ObjectEvaluationContext : DefaultEvaluationContext
    {
        private object _obj;

        public ObjectEvaluationContext(object obj)
        {
            _obj = obj;
        }

        #region Object

        public virtual object Object
        {
            get { return _obj; }
            set { _obj = value; }
        }

        public override object Instance
        {
            get { return Object; }
        }

        #endregion
    }
}
