/*
 * Shows a two-column report of the open STL file. The caller sets DisplayUnits and StlSize, then
 * calls populateStlReport. That method clears the list and asks the insight engine for each
 * variable with a "set <name>" command, adding one row per answer. The size row is added only when
 * both units and size were given. Every other row shows the engine's text as it comes back.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using commonnet;

namespace raldeza
{
    /// <summary>
    /// Tools > STL Report: the open STL file's size, scale and the engine's facet checks.
    /// </summary>
    public class StlReportForm : Form
    {
        // Engine variables reported, with their captions.
        private static readonly string[,] _checks = new string[,]
        {
            { "stlFacetCount", "Facets" },
            { "stlUniqueVertices", "Unique vertices" },
            { "stlUniqueEdges", "Unique edges" },
            { "stlFreeEdges", "Free edges" },
            { "stlBadFacets", "Bad facets" },
            { "stlVeryBadFacets", "Very bad facets" },
            { "stlFlipNormal", "Flipped normals" },
            { "stlOpenIsle", "Open islands" },
            { "stlSelfIntersect", "Self intersections" },
            { "stlMemory", "Memory" }
        };

        /// <summary>
        /// These are write-only inputs, set through the DisplayUnits and StlSize properties. Both
        /// must be set before populateStlReport runs for the size row to appear.
        /// </summary>
        private DisplayUnits _displayUnits;
        private StlSize _stlSize;
        private ListView lvReport;
        private ColumnHeader chItem;
        private ColumnHeader chValue;
        private Button bcOK;

        public StlReportForm()
        {
            this.lvReport = new ListView();
            this.chItem = new ColumnHeader();
            this.chValue = new ColumnHeader();
            this.bcOK = new Button();
            this.SuspendLayout();
            this.chItem.Text = "Item";
            this.chItem.Width = 180;
            this.chValue.Text = "Value";
            this.chValue.Width = 260;
            this.lvReport.Name = "lvReport";
            this.lvReport.View = View.Details;
            this.lvReport.FullRowSelect = true;
            this.lvReport.Columns.AddRange(new ColumnHeader[] { this.chItem, this.chValue });
            this.lvReport.Location = new Point(12, 12);
            this.lvReport.Size = new Size(456, 300);
            this.lvReport.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.bcOK.Name = "bcOK";
            this.bcOK.Text = "OK";
            this.bcOK.DialogResult = DialogResult.OK;
            this.bcOK.Location = new Point(393, 322);
            this.bcOK.Size = new Size(75, 23);
            this.bcOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.ClientSize = new Size(480, 356);
            this.Controls.Add(this.lvReport);
            this.Controls.Add(this.bcOK);
            this.AcceptButton = this.bcOK;
            this.CancelButton = this.bcOK;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "StlReportForm";
            this.Text = "STL Report";
            this.ResumeLayout(false);
        }

        public DisplayUnits DisplayUnits
        {
            set { _displayUnits = value; }
        }

        public StlSize StlSize
        {
            set { _stlSize = value; }
        }

        /// <summary>The report's rows, as shown.</summary>
        public ListView.ListViewItemCollection Items
        {
            // This is the live collection, so callers read the rows that populateStlReport last
            // wrote.
            get { return this.lvReport.Items; }
        }

        /// <summary>Fills the report from the engine and the size subject.</summary>
        public void populateStlReport()
        {
            // Clearing first lets the report be filled again without duplicate rows.
            this.lvReport.Items.Clear();
            AddRow("File", Insight("stlPath"));
            AddRow("STL units", Insight("stlUnits"));
            if (_stlSize != null && _displayUnits != null)
            {
                // Indexes 0, 1 and 2 are read as X, Y and Z. Each is converted to display units
                // and written with three decimals in the current culture, e.g. "1.000 x 2.500 x
                // 0.750", followed by the localized unit name.
                float[] size = _stlSize.Size;
                AddRow("Size (X Y Z)", String.Format("{0} x {1} x {2} {3}",
                    _displayUnits.LengthToDisplayUnits(size[0]).ToString("F3"),
                    _displayUnits.LengthToDisplayUnits(size[1]).ToString("F3"),
                    _displayUnits.LengthToDisplayUnits(size[2]).ToString("F3"),
                    _displayUnits.LocalizedUnits));
            }
            AddRow("Scale", Insight("stlScale"));
            // GetLength(0) counts the ten rows of _checks. Column 0 is the engine variable
            // queried, and column 1 is the caption shown.
            for (int i = 0; i < _checks.GetLength(0); i++)
            {
                AddRow(_checks[i, 1], Insight(_checks[i, 0]));
            }
        }

        private void AddRow(string item, string value)
        {
            this.lvReport.Items.Add(new ListViewItem(new string[] { item, value }));
        }

        private static string Insight(string name)
        {
            StringBuilder sb = new StringBuilder(512);
            // The buffer and its 512-character capacity go to the engine command. Whatever text
            // the buffer holds afterwards, possibly none, is returned as the row's value.
            Module1.doInsightCmd(String.Format("set {0}", name), sb, sb.Capacity);
            return sb.ToString();
        }
    }
}
