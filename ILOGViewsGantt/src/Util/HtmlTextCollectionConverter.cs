/*
 * Turns a sequence of objects into a string of self-closing item elements, and turns such a string
 * back into a list. ConvertTo writes one element per item. Its type attribute names the item's
 * type, and each remaining attribute is a settable, serializable property whose converter works
 * both ways with text. ConvertFrom needs the context's property descriptor to know which list type
 * to build. It parses the text as XML, recreates each item from its type name through
 * CreateInstance, sets the attributes back as properties and adds the item. Both directions
 * convert values with the invariant culture, so the text does not depend on the server's locale.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Web.UI;
using System.Xml;

namespace ILOG.Views.Internal
{
    /// <summary>
    /// Converts a collection of the Web controls (time grids, bar styles, time scale rows,
    /// columns, ...) to markup text and back, so that the collection is kept in the view state.
    /// </summary>
    /// <remarks>
    /// Each item is written as an element whose <c>x-type</c> attribute names its type and whose
    /// other attributes are its properties that differ from their default. Reading back creates a
    /// collection of the type of the property (<see cref="ITypeDescriptorContext.PropertyDescriptor"/>)
    /// holding new items with these properties.
    /// </remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class HtmlTextCollectionConverter : TypeConverter
    {
        /// <summary>
        /// ConvertFrom skips this attribute when it sets properties, so an item property with this
        /// exact name is never restored.
        /// </summary>
        private const string TypeAttribute = "x-type";
        private const string ItemTag = "item";

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture,
                                         object value, Type destinationType)
        {
            // Other targets, and values that are not enumerable, fall back to the base converter.
            if (destinationType != typeof(string) || !(value is IEnumerable))
            {
                return base.ConvertTo(context, culture, value, destinationType);
            }
            StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
            HtmlTextWriter writer = new HtmlTextWriter(text);
            foreach (object item in (IEnumerable)value)
            {
                writer.WriteBeginTag(ItemTag);
                // The value is the full type name plus the simple assembly name, the form
                // Type.GetType accepts on reading. For example, type Foo.Bar in assembly Baz gives
                // "Foo.Bar, Baz".
                writer.WriteAttribute(TypeAttribute,
                    item.GetType().FullName + ", " + item.GetType().Assembly.GetName().Name, true);
                // Sorting the properties by name gives the same attribute order for the same
                // values on every call.
                foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(item).Sort())
                {
                    // Skipped properties are not written, so a read-back item keeps its
                    // constructor's value for them.
                    if (property.IsReadOnly
                        || property.SerializationVisibility == DesignerSerializationVisibility.Hidden
                        || !property.ShouldSerializeValue(item))
                    {
                        continue;
                    }
                    object propertyValue = property.GetValue(item);
                    TypeConverter converter = property.Converter;
                    // Null values and one-way converters are left out, so every attribute written
                    // can be parsed back by ConvertFrom.
                    if (propertyValue == null || converter == null
                        || !converter.CanConvertTo(typeof(string))
                        || !converter.CanConvertFrom(typeof(string)))
                    {
                        continue;
                    }
                    writer.WriteAttribute(property.Name, converter.ConvertToInvariantString(propertyValue), true);
                }
                // Closing each element with "/>" keeps the text well-formed XML for LoadXml.
                writer.Write(HtmlTextWriter.SelfClosingTagEnd);
            }
            writer.Flush();
            return text.ToString();
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text == null)
            {
                return base.ConvertFrom(context, culture, value);
            }
            // Without the descriptor of the property being converted, there is no type to
            // instantiate.
            if (context == null || context.PropertyDescriptor == null)
            {
                throw new NotSupportedException("The collection type is unknown without a property.");
            }
            IList collection = CreateInstance(context.PropertyDescriptor.PropertyType) as IList;
            if (collection == null)
            {
                throw new NotSupportedException(context.PropertyDescriptor.PropertyType + " is not a list.");
            }
            XmlDocument document = new XmlDocument();
            // The items are sibling elements, so they need one root element to form a document;
            // empty text gives an empty list.
            document.LoadXml("<items>" + text + "</items>");
            foreach (XmlNode node in document.DocumentElement.ChildNodes)
            {
                XmlElement element = node as XmlElement;
                // Whitespace and comment nodes between the elements are ignored.
                if (element == null)
                {
                    continue;
                }
                // Passing true makes an unknown type name throw instead of returning null.
                Type type = Type.GetType(element.GetAttribute(TypeAttribute), true);
                object item = CreateInstance(type);
                PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(item);
                foreach (XmlAttribute attribute in element.Attributes)
                {
                    if (attribute.Name == TypeAttribute)
                    {
                        continue;
                    }
                    // Attributes with no matching writable property on the new item are ignored.
                    PropertyDescriptor property = properties[attribute.Name];
                    if (property != null && !property.IsReadOnly)
                    {
                        property.SetValue(item, property.Converter.ConvertFromInvariantString(attribute.Value));
                    }
                }
                collection.Add(item);
            }
            return collection;
        }

        /// <summary>
        /// Creates an object through its constructor without parameters, or, failing that, its
        /// constructor with one parameter (an owner) given null.
        /// </summary>
        private static object CreateInstance(Type type)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            // Non-public constructors count too, so types without a public constructor can still
            // be rebuilt.
            ConstructorInfo ctor = type.GetConstructor(flags, null, Type.EmptyTypes, null);
            if (ctor != null)
            {
                return ctor.Invoke(null);
            }
            foreach (ConstructorInfo c in type.GetConstructors(flags))
            {
                ParameterInfo[] parameters = c.GetParameters();
                // A value-type parameter cannot take null, so only reference-type parameters
                // qualify; the first match found is used.
                if (parameters.Length == 1 && !parameters[0].ParameterType.IsValueType)
                {
                    return c.Invoke(new object[] { null });
                }
            }
            // This is reached only when neither constructor shape exists.
            throw new MissingMethodException(type.FullName, ".ctor");
        }
    }
}
