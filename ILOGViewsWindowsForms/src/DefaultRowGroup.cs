using System;
using System.ComponentModel;

namespace ILOG.Views.Windows.Forms
{
    /// <summary>
    /// Groups the top-level rows by the value of one of their properties.
    /// </summary>
    public class DefaultRowGroup : IRowGroup
    {
        string _mappingName;

        /// <summary>
        /// Creates a grouping by the property <paramref name="mappingName"/>.
        /// </summary>
        public DefaultRowGroup(string mappingName)
        {
            _mappingName = mappingName;
        }

        /// <summary>
        /// Gets or sets the name of the grouping property; setting it groups the rows again.
        /// </summary>
        public string MappingName
        {
            get { return _mappingName; }
            set
            {
                if (value != _mappingName)
                {
                    _mappingName = value;
                    if (GroupChanged != null)
                    {
                        GroupChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Occurs when the grouping property changes.
        /// </summary>
        public event EventHandler GroupChanged;

        /// <summary>
        /// The value of the grouping property of the node; null when the node has no such
        /// property.
        /// </summary>
        public virtual object GetGroupKey(object node)
        {
            if (node == null || string.IsNullOrEmpty(_mappingName))
            {
                return null;
            }
            PropertyDescriptor pd = TypeDescriptor.GetProperties(node).Find(_mappingName, false);
            return pd == null ? null : pd.GetValue(node);
        }
    }
}
