using System;
using System.ComponentModel;
using ILOG.Views.Gantt.Data;

namespace ILOG.Views.Gantt
{
    /// <summary>
    /// The properties of the objects of a gantt model, as the property grids, the tables and the
    /// serializers see them (custom properties included).
    /// </summary>
    internal sealed class GanttDescriptor
    {
        private GanttDescriptor() {}

        /// <summary>The browsable properties of an object.</summary>
        public static PropertyDescriptorCollection GetBrowsableProperties(object instance)
        {
            return TypeDescriptor.GetProperties(instance, new Attribute[] { BrowsableAttribute.Yes });
        }

        /// <summary>
        /// The browsable properties of the items of a type, with the attributes given, for the
        /// item interface baseType (IActivity, IResource...).
        /// </summary>
        public static PropertyDescriptorCollection GetBrowsableProperties(Type baseType, Type type, Attribute[] attrs)
        {
            Attribute[] all = new Attribute[(attrs == null ? 0 : attrs.Length) + 1];
            all[0] = BrowsableAttribute.Yes;
            if (attrs != null)
                attrs.CopyTo(all, 1);
            return TypeDescriptor.GetProperties(type != null ? type : baseType, all);
        }

        /// <summary>
        /// The properties of an object that the serializers write: those not marked
        /// <see cref="GanttPropertyAttribute"/> as not streamable.
        /// </summary>
        public static PropertyDescriptorCollection GetSerializableProperties(object instance)
        {
            PropertyDescriptorCollection all = TypeDescriptor.GetProperties(instance);
            PropertyDescriptorCollection result = new PropertyDescriptorCollection(null);
            foreach (PropertyDescriptor pd in all)
            {
                GanttPropertyAttribute attr = (GanttPropertyAttribute)pd.Attributes[typeof(GanttPropertyAttribute)];
                if (attr == null || attr.Streamable)
                    result.Add(pd);
            }
            return result;
        }
    }
}
