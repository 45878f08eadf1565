using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Web.UI;
using ILOG.Views.Windows.Forms;

namespace ILOG.Views.Internal
{
    /// <summary>
    /// Helpers of the Web controls and their designers.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class PropertyDescriptorUtil
    {
        private PropertyDescriptorUtil()
        {
        }

        /// <summary>
        /// Gets the identifier of a group row of a table (its key as text), or null when the value
        /// is not a group row.
        /// </summary>
        public static string GetGroupID(object value)
        {
            TreeModelView.GroupNode group = value as TreeModelView.GroupNode;
            return group == null ? null : Convert.ToString(group.Key, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Writes the items of the collection property <paramref name="propertyName"/> of
        /// <paramref name="component"/> as page markup: one element per item, named after the
        /// type of the item, with an attribute for each of its properties to persist.
        /// </summary>
        public static void WriteCollection(HtmlTextWriter writer, object component, string propertyName)
        {
            PropertyDescriptor pd = TypeDescriptor.GetProperties(component)[propertyName];
            if (pd == null || !pd.ShouldSerializeValue(component))
            {
                return;
            }
            IEnumerable items = pd.GetValue(component) as IEnumerable;
            if (items == null)
            {
                return;
            }
            foreach (object item in items)
            {
                WriteObject(writer, item, item.GetType().Name);
            }
        }

        /// <summary>
        /// Writes an object as an element <paramref name="tagName"/> whose attributes are its
        /// writable properties that differ from their default and convert to text.
        /// </summary>
        internal static void WriteObject(HtmlTextWriter writer, object item, string tagName)
        {
            writer.WriteBeginTag(tagName);
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(item).Sort())
            {
                if (property.IsReadOnly
                    || !property.IsBrowsable
                    || property.SerializationVisibility == DesignerSerializationVisibility.Hidden
                    || !property.ShouldSerializeValue(item))
                {
                    continue;
                }
                object value = property.GetValue(item);
                TypeConverter converter = property.Converter;
                if (value == null || converter == null || !converter.CanConvertTo(typeof(string))
                    || !converter.CanConvertFrom(typeof(string)))
                {
                    continue;
                }
                string text = converter.ConvertToInvariantString(value);
                writer.WriteAttribute(property.Name, text, true);
            }
            writer.Write(HtmlTextWriter.SelfClosingTagEnd);
            writer.WriteLine();
        }
    }
}
