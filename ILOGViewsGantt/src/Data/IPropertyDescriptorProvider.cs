using System;
using System.ComponentModel;

namespace ILOG.Views.Gantt.Data
{
    /// <summary>
    /// Gives the properties of the items of a model: those of their type and the custom ones
    /// registered for their kind.
    /// </summary>
    public interface IPropertyDescriptorProvider
    {
        /// <summary>
        /// Returns the properties of an item.
        /// </summary>
        /// <param name="baseType">The item interface: IActivity, IResource, IConstraint or IReservation.</param>
        /// <param name="type">The type of the item.</param>
        /// <param name="attrs">The attributes the properties must match, or null.</param>
        PropertyDescriptorCollection GetProperties(Type baseType, Type type, Attribute[] attrs);
    }
}
