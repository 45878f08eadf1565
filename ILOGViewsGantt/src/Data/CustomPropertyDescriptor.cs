using System;
using System.ComponentModel;

namespace ILOG.Views.Gantt.Data
{
    /// <summary>
    /// A property added to the activities, resources, constraints or reservations of a model.
    /// Its value is read and written through the item's named indexer.
    /// </summary>
    public class CustomPropertyDescriptor : PropertyDescriptor
    {
        private Type _componentType;
        private Type _propertyType;
        private object _defaultValue;

        public CustomPropertyDescriptor(Type componentType, string name, Type propertyType, object defaultValue)
            : base(name, null)
        {
            _componentType = componentType;
            _propertyType = propertyType;
            _defaultValue = defaultValue;
        }

        /// <summary>The value the property has until it is set.</summary>
        public object DefaultValue
        {
            get { return _defaultValue; }
        }

        public override Type ComponentType
        {
            get { return _componentType; }
        }

        public override Type PropertyType
        {
            get { return _propertyType; }
        }

        public override bool IsReadOnly
        {
            get { return false; }
        }

        public override object GetValue(object component)
        {
            return ((INamedIndexerProvider)component)[Name];
        }

        public override void SetValue(object component, object value)
        {
            ((INamedIndexerProvider)component)[Name] = value;
            OnValueChanged(component, EventArgs.Empty);
        }

        public override bool CanResetValue(object component)
        {
            return ShouldSerializeValue(component);
        }

        public override void ResetValue(object component)
        {
            SetValue(component, _defaultValue);
        }

        public override bool ShouldSerializeValue(object component)
        {
            object value = GetValue(component);
            return !(value == _defaultValue || (value != null && value.Equals(_defaultValue)));
        }
    }

    /// <summary>
    /// The custom properties of one kind of model item. Adding, removing or clearing properties
    /// raises <see cref="CollectionChanged"/>.
    /// </summary>
    public class CustomPropertyDescriptorCollection : PropertyDescriptorCollection
    {
        private Type _baseType;

        /// <summary>
        /// Creates an empty collection of properties for items of the given type.
        /// </summary>
        public CustomPropertyDescriptorCollection(Type baseType)
            : base(null)
        {
            _baseType = baseType;
        }

        /// <summary>Occurs when properties are added or removed.</summary>
        public event EventHandler CollectionChanged;

        /// <summary>The type of the items that have these properties.</summary>
        public Type BaseType
        {
            get { return _baseType; }
        }

        /// <summary>Adds a property of the given name, type and default value.</summary>
        public CustomPropertyDescriptor Add(string name, Type type, object defaultValue)
        {
            CustomPropertyDescriptor pd = new CustomPropertyDescriptor(_baseType, name, type, defaultValue);
            Add(pd);
            return pd;
        }

        public new int Add(PropertyDescriptor value)
        {
            int index = base.Add(value);
            OnCollectionChanged(EventArgs.Empty);
            return index;
        }

        public new void Remove(PropertyDescriptor value)
        {
            base.Remove(value);
            OnCollectionChanged(EventArgs.Empty);
        }

        public new void RemoveAt(int index)
        {
            base.RemoveAt(index);
            OnCollectionChanged(EventArgs.Empty);
        }

        public new void Clear()
        {
            base.Clear();
            OnCollectionChanged(EventArgs.Empty);
        }

        /// <summary>
        /// The default value of the named property, or null when there is no such custom property.
        /// </summary>
        public object GetDefaultValue(string name)
        {
            CustomPropertyDescriptor pd = this[name] as CustomPropertyDescriptor;
            return pd == null ? null : pd.DefaultValue;
        }

        protected virtual void OnCollectionChanged(EventArgs e)
        {
            if (CollectionChanged != null)
                CollectionChanged(this, e);
        }
    }
}
