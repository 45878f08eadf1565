/*
 * Edits the custom properties of one data type in a modal dialog that holds its own collection, so
 * nothing reaches the caller's collection until the caller reads PropertyDescriptorCollection
 * back. Setting that property builds a new collection from the given descriptors and redraws the
 * list. Selecting a row loads its name, type and default into the fields. Add checks the fields
 * and appends a new descriptor. Remove deletes the selected row. Both then rebuild the list, which
 * keeps each list row at the same index as its descriptor.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ILOG.Views.Gantt.Data.Design
{
    /// <summary>
    /// Dialog of the custom property editors: lists the custom properties (name, type, default
    /// value) added to a data type, and adds or removes some.
    /// </summary>
    /// <remarks>
    /// The dialog works on its own copy: setting <see cref="PropertyDescriptorCollection"/> copies
    /// the given properties, and reading it gives the edited list.
    /// </remarks>
    [Designer("ILOG.Views.Windows.Forms.Design.DialogDesigner")]
    internal class CustomPropertyDescriptorDialog : Form
    {
        /// <summary>The types a custom property can have.</summary>
        static readonly Type[] PropertyTypes = new Type[] {
            typeof(string), typeof(int), typeof(long), typeof(float), typeof(double),
            typeof(decimal), typeof(bool), typeof(DateTime), typeof(TimeSpan)
        };

        private Type _baseType;
        /// <summary>
        /// Starts empty; replaced as a whole whenever PropertyDescriptorCollection is set.
        /// </summary>
        private CustomPropertyDescriptorCollection _properties;

        private ListBox _list = new ListBox();
        private TextBox _name = new TextBox();
        private ComboBox _type = new ComboBox();
        private TextBox _default = new TextBox();
        private Button _add = new Button();
        private Button _remove = new Button();
        private Button _ok = new Button();
        private Button _cancel = new Button();

        /// <summary>
        /// Creates the dialog for the custom properties of <paramref name="baseType"/>.
        /// </summary>
        public CustomPropertyDescriptorDialog(Type baseType)
        {
            _baseType = baseType;
            _properties = new CustomPropertyDescriptorCollection(baseType);

            Text = "Custom Properties of " + baseType.Name;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(440, 260);

            _list.SetBounds(10, 10, 200, 205);
            _list.SelectedIndexChanged += new EventHandler(SelectionChanged);

            Label nameLabel = new Label();
            nameLabel.Text = "Name:";
            nameLabel.SetBounds(220, 12, 90, 20);
            _name.SetBounds(310, 10, 120, 22);
            Label typeLabel = new Label();
            typeLabel.Text = "Type:";
            typeLabel.SetBounds(220, 42, 90, 20);
            _type.DropDownStyle = ComboBoxStyle.DropDownList;
            _type.SetBounds(310, 40, 120, 22);
            foreach (Type t in PropertyTypes)
                _type.Items.Add(t.Name);
            // String is the first type, so it is the type a new property gets unless another one
            // is chosen.
            _type.SelectedIndex = 0;
            Label defaultLabel = new Label();
            defaultLabel.Text = "Default value:";
            defaultLabel.SetBounds(220, 72, 90, 20);
            _default.SetBounds(310, 70, 120, 22);

            _add.Text = "Add";
            _add.SetBounds(310, 100, 120, 25);
            _add.Click += new EventHandler(AddClicked);
            _remove.Text = "Remove";
            _remove.SetBounds(310, 130, 120, 25);
            _remove.Click += new EventHandler(RemoveClicked);

            _ok.Text = "OK";
            _ok.SetBounds(270, 225, 75, 25);
            // In a modal dialog, these DialogResult values close the form with OK or Cancel
            // without any click handler.
            _ok.DialogResult = DialogResult.OK;
            _cancel.Text = "Cancel";
            _cancel.SetBounds(355, 225, 75, 25);
            _cancel.DialogResult = DialogResult.Cancel;
            AcceptButton = _ok;
            CancelButton = _cancel;

            Controls.AddRange(new Control[] {
                _list, nameLabel, _name, typeLabel, _type, defaultLabel, _default,
                _add, _remove, _ok, _cancel });
        }

        /// <summary>
        /// Gets the edited custom properties, or sets the custom properties to edit (they are
        /// copied).
        /// </summary>
        public CustomPropertyDescriptorCollection PropertyDescriptorCollection
        {
            get { return _properties; }
            set
            {
                // The collection is new, but the descriptors it holds are the same objects that
                // were passed in. Adding them raises CollectionChanged only on this new
                // collection.
                _properties = new CustomPropertyDescriptorCollection(_baseType);
                if (value != null)
                {
                    foreach (PropertyDescriptor pd in value)
                        _properties.Add(pd);
                }
                FillList();
            }
        }

        private void FillList()
        {
            _list.Items.Clear();
            foreach (PropertyDescriptor pd in _properties)
                _list.Items.Add(pd.Name + " (" + pd.PropertyType.Name + ")");
            // Rebuilding the list clears its selection, so Remove stays disabled until a row is
            // chosen again.
            _remove.Enabled = false;
        }

        private void SelectionChanged(object sender, EventArgs e)
        {
            int index = _list.SelectedIndex;
            _remove.Enabled = index >= 0;
            if (index < 0)
                return;
            CustomPropertyDescriptor pd = _properties[index] as CustomPropertyDescriptor;
            _name.Text = _properties[index].Name;
            // IndexOf gives -1 for a type outside PropertyTypes, and Math.Max turns that into 0,
            // so the type box then shows string.
            _type.SelectedIndex = Math.Max(0, Array.IndexOf(PropertyTypes, _properties[index].PropertyType));
            // A descriptor that is not a CustomPropertyDescriptor, or one with a null default,
            // shows an empty default. The invariant culture keeps the text in the same form that
            // AddClicked parses.
            _default.Text = pd == null || pd.DefaultValue == null ? string.Empty
                : TypeDescriptor.GetConverter(pd.PropertyType).ConvertToInvariantString(pd.DefaultValue);
        }

        /// <summary>
        /// Adds a property; a name that is empty, already used, or a property of the data type,
        /// or a default value of the wrong form, is reported and nothing is added.
        /// </summary>
        private void AddClicked(object sender, EventArgs e)
        {
            string name = _name.Text.Trim();
            string error = null;
            if (name.Length == 0)
                error = "The name of the property is empty.";
            else if (_properties.Find(name, true) != null
                     || TypeDescriptor.GetProperties(_baseType).Find(name, true) != null)
                error = "A property named '" + name + "' already exists.";
            // Guards against a SelectedIndex of -1 by falling back to string.
            Type type = PropertyTypes[Math.Max(0, _type.SelectedIndex)];
            object defaultValue = null;
            // The default is parsed only when the name passed. An empty text leaves the default
            // null.
            if (error == null && _default.Text.Length != 0)
            {
                try
                {
                    // For example, with int chosen, "42" gives 42, while "4x" throws. The
                    // exception's message is then shown to the user.
                    defaultValue = TypeDescriptor.GetConverter(type).ConvertFromInvariantString(_default.Text);
                }
                catch (Exception ex)
                {
                    error = "Bad default value: " + ex.Message;
                }
            }
            if (error != null)
            {
                MessageBox.Show(this, error, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // The new descriptor gets the dialog's base type as its component type and goes at the
            // end of the list.
            _properties.Add(name, type, defaultValue);
            FillList();
        }

        private void RemoveClicked(object sender, EventArgs e)
        {
            int index = _list.SelectedIndex;
            if (index >= 0)
            {
                // This works because FillList keeps the list rows in the same order as
                // _properties.
                _properties.RemoveAt(index);
                FillList();
            }
        }
    }
}
