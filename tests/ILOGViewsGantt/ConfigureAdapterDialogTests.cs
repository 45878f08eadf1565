/*
 * Opens the adapter configuration dialog, found by name in the adapter's assembly, and validates
 * its column and property editors while no mapping is selected. The test passes only if that
 * validation does not throw. It then checks that a mapping chosen afterwards still gets its column
 * when ApplyChanges runs.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using ILOG.Views.Gantt.Data;
using Xunit;

namespace Tests.ILOGViewsGantt
{
    public class ConfigureAdapterDialogTests
    {
        /// <summary>
        /// Reads a non-public instance field of the dialog, such as one of its controls.
        /// </summary>
        static T Field<T>(Form dialog, string name)
        {
            return (T)dialog.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
        }

        static void Call(Form dialog, string name)
        {
            // Event handlers are called with a null sender and empty arguments.
            dialog.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dialog, new object[] { null, EventArgs.Empty });
        }

        [Fact]
        public void EditorsValidatedWithNoMappingSelected()
        {
            // One table, Activities, holding one column, Key, so the first column choice is Key.
            var data = new DataSet();
            data.Tables.Add("Activities").Columns.Add("Key");
            var container = new Container();
            var adapter = new GenericGanttModelAdapter { ActivitiesTableName = "Activities" };
            container.Add(data);
            container.Add(adapter);
            Type type = typeof(GenericGanttModelAdapter).Assembly.GetType("ILOG.Views.Gantt.Data.Design.ConfigureAdapterDialog");
            using (var dialog = (Form)Activator.CreateInstance(type, new object[] { adapter }))
            {
                // The mapping list loses its selection, as it does when a page refills it; the
                // editors are then validated with nothing to write to.
                Field<ListBox>(dialog, "mappingsListBox").SelectedIndex = -1;
                Call(dialog, "columnNameCombo_Validated");
                Call(dialog, "propertyNameCombo_Validated");
                // A mapping picked again still takes the column.
                Field<ComboBox>(dialog, "dataSetTemplateCombo").SelectedIndex = 0;
                // The first mapping is the one for the activity ID column, which the final
                // assertion checks.
                Field<ListBox>(dialog, "mappingsListBox").SelectedIndex = 0;
                Field<ComboBox>(dialog, "columnNameCombo").SelectedIndex = 0;
                type.GetMethod("ApplyChanges").Invoke(dialog, null);
            }
            Assert.Equal("Key", adapter.ActivityIDColumnName);
        }
    }
}
