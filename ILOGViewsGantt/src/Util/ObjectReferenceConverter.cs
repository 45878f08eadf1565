using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

namespace ILOG.Views.Internal
{
    /// <summary>
    /// Design-time converter of a property that names another component of the designed page or
    /// form: the names offered are those of the components of the container that are of the type
    /// given by <see cref="GetComponentType"/>, the edited component excepted.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class ObjectReferenceConverter : StringConverter
    {
        /// <summary>
        /// Gets the type of the components that can be named.
        /// </summary>
        protected abstract Type GetComponentType();

        /// <summary>
        /// Names are offered as a list.
        /// </summary>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// A name outside the list is accepted (the component may be added later).
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return false;
        }

        /// <summary>
        /// Gets the names of the components of the right type, sorted, after an empty name (no
        /// reference).
        /// </summary>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            ArrayList names = new ArrayList();
            if (context != null && context.Container != null)
            {
                Type type = GetComponentType();
                object edited = context.Instance;
                if (edited is System.ComponentModel.Design.IDesigner)
                {
                    edited = ((System.ComponentModel.Design.IDesigner)edited).Component;
                }
                foreach (IComponent component in context.Container.Components)
                {
                    if (component != edited
                        && type.IsInstanceOfType(component)
                        && component.Site != null
                        && component.Site.Name != null)
                    {
                        names.Add(component.Site.Name);
                    }
                }
            }
            names.Sort(StringComparer.Ordinal);
            names.Insert(0, string.Empty);
            return new StandardValuesCollection(names);
        }
    }
}
