/*
 * Tests the part summary, process history and maintenance alert controls. Part builds a
 * PartSummaryInfo without running its constructor and sets only the fields these displays read.
 * Texts gathers the Text of every nested control, depth-first, so a test can check what a control
 * shows without knowing its label names. Settings tests save and restore column widths through a
 * temporary file with BinaryFormatter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using commonnet;
using RaldezaControls;
using Xunit;

namespace Tests.RaldezaControls
{
    // Creates WinForms controls: run under xvfb-run.
    public class RaldezaControlsTests
    {
        private static PartSummaryInfo Part()
        {
            // The constructor reads the entry assembly's version, which a test host lacks.
            PartSummaryInfo info = (PartSummaryInfo)FormatterServices.GetUninitializedObject(typeof(PartSummaryInfo));
            info.StlPath = "/parts/bracket.stl";
            info.CmbPath = "/parts/bracket.cmb";
            info.ModelerType = "Maxum";
            // Sizes are shown in inches with three decimals, here as 1.500 x 2.000 x 0.250 in.
            info.StlSize = new float[] { 1.5f, 2f, 0.25f };
            info.StlScale = 1f;
            // 26 × 60 + 5 = 1565 minutes, shown as "26:05": hours are not wrapped at 24.
            info.EstimatedBuildTime = TimeSpan.FromMinutes(26 * 60 + 5);
            info.ModelMatlVolume = 0.5;
            return info;
        }

        private static List<string> Texts(Control c)
        {
            List<string> texts = new List<string>();
            foreach (Control child in c.Controls)
            {
                texts.Add(child.Text);
                texts.AddRange(Texts(child));
            }
            return texts;
        }

        [Fact]
        public void PartSummaryShowsTheProcessedPartAndTheCurrentPaths()
        {
            using (PartSummaryControl ctl = new PartSummaryControl())
            {
                // A path unlike the part's STL path: the display shows this one, while the CMB
                // path comes from the part.
                ctl.STLPath = "/parts/open.stl";
                ctl.UpdateDisplay(Part(), new DisplayUnits());

                List<string> texts = Texts(ctl);
                Assert.Contains("/parts/open.stl", texts);
                Assert.Contains("/parts/bracket.cmb", texts);
                Assert.Contains("Maxum", texts);
                Assert.Contains("26:05", texts);
                Assert.Contains(string.Format("{0:F3} x {1:F3} x {2:F3} in", 1.5, 2.0, 0.25), texts);

                // Null part and units clear the fields that showed the part.
                ctl.UpdateDisplay(null, null);
                Assert.DoesNotContain("Maxum", Texts(ctl));
            }
        }

        [Fact]
        public void PartSummaryPlacesThePreviewOverItsPreviewArea()
        {
            using (PartSummaryControl ctl = new PartSummaryControl())
            {
                Panel preview = new Panel();
                // Assigning the preview makes the summary control its parent.
                ctl.PreviewControl = preview;
                Assert.Same(ctl, preview.Parent);
                Assert.True(ctl.PreviewWidth > 0 && ctl.PreviewHeight > 0);
                Assert.True(ctl.PreviewLocation.X > 0);
            }
        }

        [Fact]
        public void ProcessHistoryListsRecordsAndKeepsItsColumnWidths()
        {
            using (ProcessHistoryControl ctl = new ProcessHistoryControl())
            {
                // The null entry and the string are skipped, so only the two parts become rows.
                ctl.DisplayHistoryData(new ArrayList { Part(), null, "not a part", Part() });
                ListView lv = (ListView)ctl.Controls[0];
                Assert.Equal(2, lv.Items.Count);
                // Column 1 shows the STL file name without its folder.
                Assert.Equal("bracket.stl", lv.Items[0].SubItems[1].Text);

                lv.Columns[0].Width = 77;
                string file = Path.GetTempFileName();
                using (FileStream fs = new FileStream(file, FileMode.Create))
                {
                    ctl.SaveSettings(new BinaryFormatter(), fs);
                }
                // Changed between save and restore so 77 can only come from the file.
                lv.Columns[0].Width = 10;
                using (FileStream fs = new FileStream(file, FileMode.Open))
                {
                    ctl.RestoreSettings(new BinaryFormatter(), fs);
                }
                File.Delete(file);
                Assert.Equal(77, lv.Columns[0].Width);
            }
        }

        private static TableLayoutPanel Table(PMAlertForm form)
        {
            // The alert's table sits two levels below the form.
            foreach (Control c in form.Controls)
                foreach (Control inner in c.Controls)
                    if (inner is TableLayoutPanel) return (TableLayoutPanel)inner;
            return null;
        }

        [Theory]
        [InlineData(PrinterClass.Bot, 8)]
        [InlineData(PrinterClass.Fortus, 4)]
        [InlineData(PrinterClass.DClass, 6)]
        public void MaintenanceAlertListsThePartsOfThePrinterClass(PrinterClass cls, int controls)
        {
            // Each printer class gets a different number of rows in the table, counted here as
            // controls.
            using (PMAlertForm form = new PMAlertForm(cls))
            {
                Assert.Equal(controls, Table(form).Controls.Count);
            }
        }

        [Fact]
        public void MaintenanceAlertMarksOnlyPartsWithText()
        {
            using (PMAlertForm form = new PMAlertForm(PrinterClass.Fortus))
            {
                // Only the model tip has text, so enabling both checks the model tip alone.
                form.ModelExtrusionTipText = "Model tip";
                form.EnableModelExtrusionTip();
                form.EnableSupportExtrusionTip();

                RadioButton model = null, support = null;
                foreach (Control c in Table(form).Controls)
                {
                    if (c.Name == "rbModelExtrusionTip") model = (RadioButton)c;
                    if (c.Name == "rbSupportExtrusionTip") support = (RadioButton)c;
                }
                Assert.True(model.Checked && model.Enabled);
                Assert.False(support.Checked);
            }
        }
    }
}
