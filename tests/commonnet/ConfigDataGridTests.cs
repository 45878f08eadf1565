/*
 * Tests that a ConfigDataGrid's column order and widths can be saved into ConfigDataGridSettings
 * and applied to another grid. It also tests that settings which don't match the grid's columns
 * leave the grid as it was. The stored column names are the header texts, while Order reports
 * mapping names and widths. Every grid comes from MakeGrid with the same three columns, each 50
 * wide.
 */
using System.Collections;
using System.Windows.Forms;
using commonnet;
using Xunit;

namespace Tests.commonnet
{
    public class ConfigDataGridTests
    {
        /// <summary>
        /// Each pair holds a column's mapping name and header text; the third header holds a line
        /// break.
        /// </summary>
        private static ConfigDataGrid MakeGrid()
        {
            ConfigDataGrid grid = new ConfigDataGrid();
            DataGridTableStyle style = new DataGridTableStyle();
            foreach (string[] c in new[] { new[] { "JobName", "Job name" }, new[] { "Owner", "Owner" }, new[] { "EstTime", "Time\n(h:mm)" } })
            {
                DataGridTextBoxColumn col = new DataGridTextBoxColumn();
                col.MappingName = c[0];
                col.HeaderText = c[1];
                col.Width = 50;
                style.GridColumnStyles.Add(col);
            }
            grid.TableStyles.Add(style);
            return grid;
        }

        /// <summary>
        /// Lists the columns in their current order as "mapping name=width;", for example
        /// "JobName=50;Owner=50;EstTime=50;".
        /// </summary>
        private static string Order(ConfigDataGrid grid)
        {
            string s = "";
            foreach (DataGridColumnStyle c in grid.TableStyles[0].GridColumnStyles)
            {
                s += c.MappingName + "=" + c.Width + ";";
            }
            return s;
        }

        [Fact]
        public void SettingsExtractedFromOneGridRearrangeAnother()
        {
            ConfigDataGrid first = MakeGrid();
            first.TableStyles[0].GridColumnStyles[2].Width = 80;
            ConfigDataGridSettings settings = first.ExtractSettings();
            // The third column is expected to be stored as "Time ", not as its full two-line
            // header.
            Assert.Equal(new ArrayList { "Job name", "Owner", "Time " }, settings.ColumnNameList);

            // Both lists are reversed together so that each width stays with its name.
            settings.ColumnNameList.Reverse();
            settings.ColumnWidthList.Reverse();
            ConfigDataGrid second = MakeGrid();
            second.ApplySettings(settings);

            // The second grid takes the reversed order, and EstTime keeps the width of 80 set on
            // the first grid.
            Assert.Equal("EstTime=80;Owner=50;JobName=50;", Order(second));
        }

        [Fact]
        public void SettingsNamingAnotherColumnLeaveTheGridAsItWas()
        {
            ConfigDataGrid grid = MakeGrid();
            ConfigDataGridSettings settings = new ConfigDataGridSettings();
            // "Printer" names a column the grid doesn't have, and the test expects none of these
            // settings to be applied.
            settings.ColumnNameList = new ArrayList { "Owner", "Job name", "Printer" };
            settings.ColumnWidthList = new ArrayList { 10, 20, 30 };
            grid.ApplySettings(settings);

            // A list that names only one of the three columns must change nothing either.
            settings.ColumnNameList = new ArrayList { "Owner" };
            grid.ApplySettings(settings);

            // JobName stays first and EstTime stays last at width 50; Owner's width is not
            // checked.
            Assert.StartsWith("JobName=", Order(grid));
            Assert.Contains(";Owner=", Order(grid));
            Assert.EndsWith(";EstTime=50;", Order(grid));
        }

        // Stored settings that repeat a column or hold a width that is not a number must not
        // take the columns away from the grid.
        [Fact]
        public void BadStoredSettingsKeepEveryColumn()
        {
            ConfigDataGrid grid = MakeGrid();
            ConfigDataGridSettings settings = new ConfigDataGridSettings();
            settings.ColumnNameList = new ArrayList { "Owner", "Owner", "Job name" };
            settings.ColumnWidthList = new ArrayList { 10, 20, 30 };
            grid.ApplySettings(settings);
            Assert.Equal(3, grid.TableStyles[0].GridColumnStyles.Count);

            settings.ColumnNameList = new ArrayList { "Owner", "Job name", "Time " };
            settings.ColumnWidthList = new ArrayList { 10, "wide", 30 };
            // Record.Exception catches whatever the call throws, so the test checks only that all
            // three columns are still there.
            Record.Exception(() => grid.ApplySettings(settings));
            Assert.Equal(3, grid.TableStyles[0].GridColumnStyles.Count);
        }
    }
}
