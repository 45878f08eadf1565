/*
 * Runs a four-page wizard that edits a working copy of a GenericGanttModelAdapter and writes that
 * copy back to the original only when ApplyChanges is called. The constructor copies the adapter,
 * fills the template combo with the DataSets found in the adapter's site container, and opens the
 * first page. Each page lists fixed key-column rows (StaticColumnMapping, which read and write a
 * named adapter property) followed by the adapter's own property mappings, and offers property
 * names read from a throwaway model object. Combo edits are pushed into the working copy on
 * Validated or SelectedIndexChanged, while _validatingMappingEditors stops the list's selection
 * event from reloading the editors during that push.
 */
using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ILOG.Views.Gantt.Data.Design
{
    internal partial class ConfigureAdapterDialog : Form
    {
        #region Inner classes

        //###################################################################
        internal class StaticColumnMapping : GenericGanttModelAdapter.ColumnMapping
        {
            /// <summary>
            /// The base mapping starts with an empty column name and the given model property name;
            /// the column name is then replaced by the current value of the adapter property named
            /// by adapterProperty.
            /// </summary>
            public StaticColumnMapping(object instance, string adapterProperty, string propertyName)
                : base("", propertyName)
            {
                _adapterProperty = adapterProperty;
                ColumnName = GetValueFromAdapter(instance);
            }

            /// <summary>
            /// Looks the property up by name on the GenericGanttModelAdapter type, so an unknown
            /// name yields null rather than an exception; a null property value also yields null.
            /// </summary>
            public string GetValueFromAdapter(object instance)
            {
                PropertyDescriptor property = TypeDescriptor.GetProperties(typeof(GenericGanttModelAdapter))[_adapterProperty];
                object value = property == null ? null : property.GetValue(instance);
                return value == null ? null : value.ToString();
            }

            /// <summary>
            /// Writes the edited ColumnName back to the named adapter property; if no property has
            /// that name, nothing is written.
            /// </summary>
            public void SetValueToAdapter(object instance)
            {
                PropertyDescriptor property = TypeDescriptor.GetProperties(typeof(GenericGanttModelAdapter))[_adapterProperty];
                if (property != null)
                {
                    property.SetValue(instance, ColumnName);
                }
            }

            /// <summary>
            /// Name of the adapter property this row mirrors, such as "ActivityIDColumnName".
            /// </summary>
            string _adapterProperty;
        }
        #endregion

        #region Fields
        //###################################################################
        WizardPage _currentPage;
        /// <summary>
        /// The adapter handed to the constructor; it is changed only by ApplyChanges.
        /// </summary>
        GenericGanttModelAdapter _editedAdapter;
        /// <summary>
        /// Working copy that every page and editor writes to, so Cancel leaves _editedAdapter
        /// untouched.
        /// </summary>
        GenericGanttModelAdapter _adapter;
        /// <summary>
        /// Model used to create sample objects when the working copy has no GanttModel of its own.
        /// </summary>
        SimpleGanttModel _fakeGanttModel;
        /// <summary>
        /// Set while a Validate method writes into the selected mapping, so
        /// mappingsListBox_SelectedIndexChanged returns early instead of reloading the editors from
        /// the half-updated row.
        /// </summary>
        bool _validatingMappingEditors;
        #endregion

        #region Initialization
        //###################################################################
        public ConfigureAdapterDialog(GenericGanttModelAdapter adapter)
        {
            // Controls must exist before the image, the combo items and the first page are set
            // below.
            InitializeComponent();

            _fakeGanttModel = new SimpleGanttModel();
            _editedAdapter = adapter;
            // Edits go to this copy; CopyAdapter builds new mapping objects, so the copy shares no
            // ColumnMapping instances with the original.
            _adapter = CopyAdapter(adapter);

            // The banner is read from an image embedded in this assembly.
            System.Reflection.Assembly asm = GetType().Assembly;
            string resource = "ILOG.Views.Gantt.Resources.ImageBanner.png";
            System.IO.Stream stream = asm.GetManifestResourceStream(resource);
            pictureBox1.Image = Image.FromStream(stream);
            stream.Close();

            // The adapter's Site is dereferenced here, so the dialog expects an adapter that is
            // sited in a container; each DataSet component in that container becomes a template
            // choice, shown by its Name.
            List<DataSet> tempList = new List<DataSet>();
            foreach (IComponent component in _editedAdapter.Site.Container.Components)
            {
                if (component is DataSet)
                {
                    tempList.Add((DataSet)component);
                }
            }
            dataSetTemplateCombo.Items.AddRange(tempList.ToArray());

            // Opening on ActivityPage also fills the list, the combos and the button states for
            // that page.
            SetCurrentPage(WizardPage.ActivityPage);
        }
        #endregion

        #region Public methods
        //###################################################################
        public void ApplyChanges()
        {
            // Copies the working copy into the original adapter; until this runs, nothing done in
            // the dialog reaches _editedAdapter.
            CloneAdapter(_adapter, _editedAdapter);
        }
        #endregion

        #region Private methods
        //###################################################################
        internal enum WizardPage
        {
            /// <summary>
            /// The order of these values is the wizard order: Previous and Next step _currentPage
            /// by one, and UpdateButtonStates treats ActivityPage and ReservationPage as the two
            /// ends.
            /// </summary>
            ActivityPage,
            ConstraintPage,
            ResourcePage,
            ReservationPage
        }
        void CloneProperties(List<GenericGanttModelAdapter.ColumnMapping> source,
            List<GenericGanttModelAdapter.ColumnMapping> destination)
        {
            // The destination is emptied first, so it ends with exactly the source's mappings,
            // each as a new object with the same column and property names.
            destination.Clear();
            foreach (GenericGanttModelAdapter.ColumnMapping p in source)
            {
                GenericGanttModelAdapter.ColumnMapping clone =
                    new GenericGanttModelAdapter.ColumnMapping(p.ColumnName, p.PropertyName);
                destination.Add(clone);
            }
        }
        /// <summary>
        /// Copies only the four table names, the ten key column names and the four property mapping
        /// lists; no other adapter member is transferred.
        /// </summary>
        void CloneAdapter(GenericGanttModelAdapter source, GenericGanttModelAdapter destination)
        {
            destination.ActivitiesTableName = source.ActivitiesTableName;
            destination.ConstraintsTableName = source.ConstraintsTableName;
            destination.ResourcesTableName = source.ResourcesTableName;
            destination.ReservationsTableName = source.ReservationsTableName;

            destination.ActivityIDColumnName = source.ActivityIDColumnName;
            destination.ActivityParentIDColumnName = source.ActivityParentIDColumnName;
            destination.ActivityIndexColumnName = source.ActivityIndexColumnName;

            destination.ConstraintFromActivityIDColumnName = source.ConstraintFromActivityIDColumnName;
            destination.ConstraintToActivityIDColumnName = source.ConstraintToActivityIDColumnName;

            destination.ResourceIDColumnName = source.ResourceIDColumnName;
            destination.ResourceParentIDColumnName = source.ResourceParentIDColumnName;
            destination.ResourceIndexColumnName = source.ResourceIndexColumnName;

            destination.ReservationActivityIDColumnName = source.ReservationActivityIDColumnName;
            destination.ReservationResourceIDColumnName = source.ReservationResourceIDColumnName;

            CloneProperties(source.ActivityProperties, destination.ActivityProperties);
            CloneProperties(source.ConstraintProperties, destination.ConstraintProperties);
            CloneProperties(source.ResourceProperties, destination.ResourceProperties);
            CloneProperties(source.ReservationProperties, destination.ReservationProperties);
        }

        GenericGanttModelAdapter CopyAdapter(GenericGanttModelAdapter adapter)
        {
            // The copy starts as a new adapter, so any member that CloneAdapter does not set keeps
            // the new adapter's own value.
            GenericGanttModelAdapter copy = new GenericGanttModelAdapter();
            CloneAdapter(adapter, copy);
            return copy;
        }

        void SetCurrentPage(WizardPage page)
        {
            _currentPage = page;
            // FillCurrentPage must run first: it sets tableNameCombo.Text to this page's table,
            // and FillColumnNamesCombo looks the table up by that text.
            FillCurrentPage();
            FillColumnNamesCombo();
            UpdateButtonStates();
            // Refilling the list clears its selection; selecting row 0 fires the list's selection
            // handler, which loads the editors for that row. Every page has at least two fixed
            // rows, so the list is not empty here.
            if (mappingsListBox.Items.Count > 0
                && mappingsListBox.SelectedItem == null)
            {
                mappingsListBox.SelectedIndex = 0;
            }
        }

        [SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "ILOG.Views.Gantt.Data.Design.ConfigureAdapterDialog.WizardPage.ToString",
            Justification="There is no culture, this is internal name of enum")]
        void FillCurrentPage()
        {
            // A value outside the four pages matches no case and leaves the page contents as they
            // were.
            switch (_currentPage)
            {
                case WizardPage.ActivityPage:
                    FillActivityPage();
                    break;
                case WizardPage.ResourcePage:
                    FillResourcePage();
                    break;
                case WizardPage.ConstraintPage:
                    FillConstraintPage();
                    break;
                case WizardPage.ReservationPage:
                    FillReservationPage();
                    break;
            }
        }

        void FillActivityPage()
        {
            // The shared title and description take their text from the per-page labels, which act
            // as holders for each page's strings.
            pageTitle.Text = activitiesPageTitle.Text;
            pageDescription.Text = activitiesPageDescription.Text;
            // Setting Text does not raise Validated, so showing a page does not write a table name
            // back to the adapter.
            tableNameCombo.Text = _adapter.ActivitiesTableName;
            List<GenericGanttModelAdapter.ColumnMapping> temporaryMappings = new List<GenericGanttModelAdapter.ColumnMapping>();
            // The three fixed rows always come first; for example, with two custom mappings the
            // list holds five items, and indices 0 to 2 are the fixed ones.
            temporaryMappings.Add((GenericGanttModelAdapter.ColumnMapping)new StaticColumnMapping(_adapter, "ActivityIDColumnName", "ID"));
            temporaryMappings.Add((GenericGanttModelAdapter.ColumnMapping)new StaticColumnMapping(_adapter, "ActivityParentIDColumnName", "ParentID"));
            temporaryMappings.Add((GenericGanttModelAdapter.ColumnMapping)new StaticColumnMapping(_adapter, "ActivityIndexColumnName", "IndexInParent"));
            // The adapter's own mapping objects are added, not copies, so editing a custom row in
            // the list changes _adapter.ActivityProperties directly.
            temporaryMappings.AddRange(_adapter.ActivityProperties);
            mappingsListBox.Items.Clear();
            mappingsListBox.Items.AddRange(temporaryMappings.ToArray());
            // The sample activity is used only to read its browsable properties for the property
            // combo.
            IActivity tempActivity = CreateTempActivity();
            FillPropertyCombo(tempActivity);
        }

        void FillConstraintPage()
        {
            pageTitle.Text = constraintsPageTitle.Text;
            pageDescription.Text = constraintsPageDescription.Text;
            tableNameCombo.Text = _adapter.ConstraintsTableName;
            List<GenericGanttModelAdapter.ColumnMapping> temporaryMappings = new List<GenericGanttModelAdapter.ColumnMapping>();
            // Constraints have two fixed rows, for the two activity ID columns, followed by the
            // custom mappings.
            temporaryMappings.Add((GenericGanttModelAdapter.ColumnMapping)new StaticColumnMapping(_adapter, "ConstraintFromActivityIDColumnName", "FromActivityID"));
            temporaryMappings.Add((GenericGanttModelAdapter.ColumnMapping)new StaticColumnMapping(_adapter, "ConstraintToActivityIDColumnName", "ToActivityID"));
            temporaryMappings.AddRange(_adapter.ConstraintProperties);
            mappingsListBox.Items.Clear();
            mappingsListBox.Items.AddRange(temporaryMappings.ToArray());
            IConstraint tempConstraint = CreateTempConstraint();
            FillPropertyCombo(tempConstraint);
        }

        void FillResourcePage()
        {
            pageTitle.Text = resourcesPageTitle.Text;
            pageDescription.Text = resourcesPageDescription.Text;
            tableNameCombo.Text = _adapter.ResourcesTableName;
            List<GenericGanttModelAdapter.ColumnMapping> temporaryMappings = new List<GenericGanttModelAdapter.ColumnMapping>();
            // Resources mirror the activity layout: three fixed rows for ID, parent ID and index,
            // then the custom mappings.
            temporaryMappings.Add((GenericGanttModelAdapter.ColumnMapping)new StaticColumnMapping(_adapter, "ResourceIDColumnName", "ID"));
            temporaryMappings.Add((GenericGanttModelAdapter.ColumnMapping)new StaticColumnMapping(_adapter, "ResourceParentIDColumnName", "ParentID"));
            temporaryMappings.Add((GenericGanttModelAdapter.ColumnMapping)new StaticColumnMapping(_adapter, "ResourceIndexColumnName", "IndexInParent"));
            temporaryMappings.AddRange(_adapter.ResourceProperties);
            mappingsListBox.Items.Clear();
            mappingsListBox.Items.AddRange(temporaryMappings.ToArray());
            IResource tempResource = CreateTempResource();
            FillPropertyCombo(tempResource);
        }

        void FillReservationPage()
        {
            pageTitle.Text = reservationsPageTitle.Text;
            pageDescription.Text = reservationsPageDescription.Text;
            tableNameCombo.Text = _adapter.ReservationsTableName;
            List<GenericGanttModelAdapter.ColumnMapping> temporaryMappings = new List<GenericGanttModelAdapter.ColumnMapping>();
            // Reservations have two fixed rows, linking an activity ID column and a resource ID
            // column, then the custom mappings.
            temporaryMappings.Add((GenericGanttModelAdapter.ColumnMapping)new StaticColumnMapping(_adapter, "ReservationActivityIDColumnName", "ActivityID"));
            temporaryMappings.Add((GenericGanttModelAdapter.ColumnMapping)new StaticColumnMapping(_adapter, "ReservationResourceIDColumnName", "ResourceID"));
            temporaryMappings.AddRange(_adapter.ReservationProperties);
            mappingsListBox.Items.Clear();
            mappingsListBox.Items.AddRange(temporaryMappings.ToArray());
            IReservation tempReservation = CreateTempReservation();
            FillPropertyCombo(tempReservation);
        }

        void UpdateButtonStates()
        {
            // Previous is disabled on the first page and Next on the last, which keeps the ++ and
            // -- in the click handlers inside the enum's range.
            previousButton.Enabled = (_currentPage != WizardPage.ActivityPage);
            nextButton.Enabled = (_currentPage != WizardPage.ReservationPage);
            object value = mappingsListBox.SelectedItem;
            // Fixed rows stand for required key columns, so only custom mappings can be removed.
            removeButton.Enabled = value != null && !(value is StaticColumnMapping);
        }

        void FillPropertyCombo(object instance)
        {
            propertyNameCombo.Items.Clear();
            // The items are PropertyDescriptor objects; the combo's DisplayMember "Name" shows
            // each descriptor's property name.
            PropertyDescriptorCollection descriptors = GanttDescriptor.GetBrowsableProperties(instance);
            object[] array = new object[descriptors.Count];
            descriptors.CopyTo(array, 0);
            propertyNameCombo.Items.AddRange(array);
        }

        void ValidateColumnName()
        {
            _validatingMappingEditors = true;
            try
            {
                // SelectedIndex is captured so the same row can be reassigned below; with no
                // selection p is null and nothing changes.
                int selectedIndex = mappingsListBox.SelectedIndex;
                GenericGanttModelAdapter.ColumnMapping p =
                    mappingsListBox.SelectedItem as GenericGanttModelAdapter.ColumnMapping;
                if (p != null)
                {
                    // For a custom row this updates the adapter's mapping object directly, because
                    // the list holds that same instance.
                    p.ColumnName = columnNameCombo.Text;

                    StaticColumnMapping staticColumn = p as StaticColumnMapping;
                    if (staticColumn != null)
                    {
                        // A fixed row holds only a copy of the adapter value, so the new column
                        // name must also be written to the adapter property.
                        staticColumn.SetValueToAdapter(_adapter);
                    }
                    // Storing the row again makes the list redraw its text; this can raise the
                    // selection event, which the flag makes the handler ignore.
                    mappingsListBox.Items[selectedIndex] = p;
                }
            }
            finally
            {
                _validatingMappingEditors = false;
            }
        }

        void ValidateTableName()
        {
            _validatingMappingEditors = true;
            try
            {
                // The text is stored as typed, even if the chosen DataSet has no table by that
                // name; in that case the column combo is left empty.
                string newName = tableNameCombo.Text;
                switch (_currentPage)
                {
                    case WizardPage.ActivityPage:
                        _adapter.ActivitiesTableName = newName;
                        break;
                    case WizardPage.ConstraintPage:
                        _adapter.ConstraintsTableName = newName;
                        break;
                    case WizardPage.ResourcePage:
                        _adapter.ResourcesTableName = newName;
                        break;
                    case WizardPage.ReservationPage:
                        _adapter.ReservationsTableName = newName;
                        break;
                }
                // Column choices follow the table just chosen.
                FillColumnNamesCombo();
            }
            finally
            {
                _validatingMappingEditors = false;
            }
        }

        void ValidatePropertyName()
        {
            _validatingMappingEditors = true;
            try
            {
                int selectedIndex = mappingsListBox.SelectedIndex;
                GenericGanttModelAdapter.ColumnMapping p =
                    mappingsListBox.SelectedItem as GenericGanttModelAdapter.ColumnMapping;
                if (p != null)
                {
                    // A fixed row's property name is not mirrored to the adapter;
                    // FillMappingEditors disables this combo for fixed rows.
                    p.PropertyName = propertyNameCombo.Text;
                    mappingsListBox.Items[selectedIndex] = p;
                }
            }
            finally
            {
                _validatingMappingEditors = false;
            }
        }

        void FillTableNamesCombo()
        {
            DataSet ds = dataSetTemplateCombo.SelectedItem as DataSet;
            if (ds != null)
            {
                // The items are DataTable objects, shown through the combo's DisplayMember
                // "TableName".
                object[] array = new object[ds.Tables.Count];
                ds.Tables.CopyTo(array, 0);
                tableNameCombo.Items.Clear();
                tableNameCombo.Items.AddRange(array);
            }
            else
            {
                // With no template chosen there is nothing to offer, but the combo's text can
                // still be typed in freely.
                tableNameCombo.Items.Clear();
            }
        }

        void FillColumnNamesCombo()
        {
            DataSet ds = dataSetTemplateCombo.SelectedItem as DataSet;
            if (ds != null)
            {
                // The DataSet's table indexer returns null for an unknown name, which leads to the
                // cleared list below rather than an exception.
                DataTable table = ds.Tables[tableNameCombo.Text];
                if (table != null)
                {
                    // The items are DataColumn objects, shown through DisplayMember "ColumnName".
                    object[] array = new object[table.Columns.Count];
                    table.Columns.CopyTo(array, 0);
                    columnNameCombo.Items.Clear();
                    columnNameCombo.Items.AddRange(array);
                }
                else
                {
                    columnNameCombo.Items.Clear();
                }
            }
            else
            {
                columnNameCombo.Items.Clear();
            }
        }

        void FillMappingEditors()
        {
            GenericGanttModelAdapter.ColumnMapping p = mappingsListBox.SelectedItem as GenericGanttModelAdapter.ColumnMapping;
            if (p != null)
            {
                columnNameCombo.Text = p.ColumnName;
                propertyNameCombo.Text = p.PropertyName;
            }
            else
            {
                columnNameCombo.Text = "";
                propertyNameCombo.Text = "";
            }
            // A fixed row's model property is set by the wizard, so only its column can be edited;
            // with no selection both editors are blank and the property combo is disabled.
            propertyNameCombo.Enabled = p != null && !(p is StaticColumnMapping);
            UpdateButtonStates();
        }

        IActivity CreateTempActivity()
        {
            // Prefers the working copy's model so the sample object has that model's properties;
            // _fakeGanttModel is the fallback.
            IGanttModel model = (_adapter.GanttModel != null) ? _adapter.GanttModel : _fakeGanttModel;
            return model.NewActivity();
        }

        IResource CreateTempResource()
        {
            IGanttModel model = (_adapter.GanttModel != null) ? _adapter.GanttModel : _fakeGanttModel;
            return model.NewResource();
        }

        IConstraint CreateTempConstraint()
        {
            // A constraint needs two activities, so two sample activities are created; the result
            // is only inspected for its properties.
            IActivity fake1 = CreateTempActivity();
            IActivity fake2 = CreateTempActivity();
            IGanttModel model = (_adapter.GanttModel != null) ? _adapter.GanttModel : _fakeGanttModel;
            return model.NewConstraint(fake1, fake2, ConstraintType.EndToStart);
        }

        IReservation CreateTempReservation()
        {
            // A reservation needs an activity and a resource, both created here only as samples.
            IActivity fake1 = CreateTempActivity();
            IResource fake2 = CreateTempResource();
            IGanttModel model = (_adapter.GanttModel != null) ? _adapter.GanttModel : _fakeGanttModel;
            return model.NewReservation(fake1, fake2);
        }
        #endregion

        #region Event handlers
        //###################################################################
        void dataSetTemplateCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Tables are refilled before columns, because the column lookup uses the chosen
            // DataSet together with the current table name.
            FillTableNamesCombo();
            FillColumnNamesCombo();
        }

        void mappingsListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skips reloading the editors while a Validate method is writing into the selected
            // row.
            if (_validatingMappingEditors)
            {
                return;
            }
            FillMappingEditors();
        }

        void tableNameCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        void previousButton_Click(object sender, EventArgs e)
        {
            // The field is changed in place and then passed on; for example, on ConstraintPage (1)
            // Previous moves to ActivityPage (0). The disabled button keeps the value from going
            // below the first page.
            SetCurrentPage(--_currentPage);
        }

        void nextButton_Click(object sender, EventArgs e)
        {
            // For example, on ResourcePage (2) Next moves to ReservationPage (3), after which Next
            // is disabled.
            SetCurrentPage(++_currentPage);
        }

        List<GenericGanttModelAdapter.ColumnMapping> GetPropertyMappings()
        {
            // Returns the working copy's live list for the current page, so changes to it change
            // _adapter; null is returned only for a value outside the enum.
            switch (_currentPage)
            {
                case WizardPage.ActivityPage:
                    return _adapter.ActivityProperties;
                case WizardPage.ConstraintPage:
                    return _adapter.ConstraintProperties;
                case WizardPage.ResourcePage:
                    return _adapter.ResourceProperties;
                case WizardPage.ReservationPage:
                    return _adapter.ReservationProperties;
            }
            return null;
        }

        void addButton_Click(object sender, EventArgs e)
        {
            List<GenericGanttModelAdapter.ColumnMapping> l = GetPropertyMappings();
            // The new mapping has no column or property set until the user edits it.
            l.Add(new GenericGanttModelAdapter.ColumnMapping());
            FillCurrentPage();
            UpdateButtonStates();
            // The new row is last; for example, three fixed rows plus one custom row make five
            // items after the add, so index 4 is selected.
            mappingsListBox.SelectedIndex = mappingsListBox.Items.Count - 1;
        }

        void removeButton_Click(object sender, EventArgs e)
        {
            int selectedIndex = mappingsListBox.SelectedIndex;
            GenericGanttModelAdapter.ColumnMapping p =
                mappingsListBox.SelectedItem as GenericGanttModelAdapter.ColumnMapping;
            // Also guards against a click when nothing is selected or a fixed row is selected.
            if (p == null || p is StaticColumnMapping)
            {
                return;
            }

            List<GenericGanttModelAdapter.ColumnMapping> l = GetPropertyMappings();
            l.Remove(p);
            FillCurrentPage();
            UpdateButtonStates();
            // Keeps the selection near the removed row; for example, removing index 4 of five
            // items leaves four, and Min(3, 4) selects index 3, the new last row.
            selectedIndex = Math.Min(mappingsListBox.Items.Count - 1, selectedIndex);
            mappingsListBox.SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// Validated runs when focus leaves the combo, for example when a page button is clicked,
        /// so typed text is stored before the page changes.
        /// </summary>
        void columnNameCombo_Validated(object sender, EventArgs e)
        {
            ValidateColumnName();
        }

        void propertyNameCombo_Validated(object sender, EventArgs e)
        {
            ValidatePropertyName();
        }

        /// <summary>
        /// Picking an item from the list stores it at once, without waiting for focus to leave.
        /// </summary>
        void columnNameCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            ValidateColumnName();
        }

        void propertyNameCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            ValidatePropertyName();
        }

        /// <summary>
        /// The table name is stored only when the combo is validated, that is when focus leaves it;
        /// this also refreshes the column choices.
        /// </summary>
        void tableNameCombo_Validated(object sender, EventArgs e)
        {
            ValidateTableName();
        }
        #endregion

    }
}
