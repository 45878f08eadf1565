/*
 * Tests the printer services control against one simulated printer, P1. The constructor writes
 * P1's printer file in a new temporary folder and points ENGINE_PRINTERS at it. It makes P1
 * current for both the spdq and admin engines and passes the control a ModelerInfo describing P1
 * along with display units and status data. The service buttons' handlers are private, so Click
 * invokes them by reflection. Field initializers run before the constructor body, so the earlier
 * ENGINE_PRINTERS value and both engines' current printers are captured before anything changes.
 * Dispose closes information windows, disposes the controls and restores those values.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ButtonPanel;
using commonnet;
using PrinterServices;
using Tests.commonnet;
using Xunit;

namespace Tests.PrinterServices
{
    /// <summary>
    /// The printer services over the engine stand-in's simulated printer P1 (ENGINE_PRINTERS).
    /// Creates WinForms controls: run under xvfb-run.
    /// </summary>
    public class PrinterServicesTests : IDisposable
    {
        private readonly ButtonPanelControl _buttons = new ButtonPanelControl();   // the one panel the services use
        private readonly PrinterServicesControl _services = new PrinterServicesControl();
        private readonly ModelerInfo _info = new ModelerInfo();
        private readonly string _printer;
        // the engines' printers and current printer, put back by Dispose
        private readonly string _oldPrinters = Environment.GetEnvironmentVariable("ENGINE_PRINTERS");
        /// <summary>
        /// Index 0 is the spdq engine's current printer and index 1 the admin engine's, the same
        /// order Dispose uses when restoring them.
        /// </summary>
        private readonly string[] _oldModeler = { Current(Module1.doSpdqCmd), Current(Module1.doAdminCmd) };

        /// <summary>
        /// Either engine's command function fits this delegate, so one helper reads currentModeler
        /// from both.
        /// </summary>
        private static string Current(Action<string, System.Text.StringBuilder, int> engine)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(256);
            engine("set currentModeler", sb, sb.Capacity);
            return sb.ToString();
        }

        public PrinterServicesTests()
        {
            string engine = Path.Combine(Path.GetTempPath(), "svc-" + Guid.NewGuid().ToString("N"));
            _printer = Path.Combine(engine, "P1");
            Directory.CreateDirectory(_printer);
            // The explanation is stored in braces; the information window shows it as "Door open",
            // without them.
            File.WriteAllText(Path.Combine(_printer, "printer"), "type titan\nip 127.0.0.1\nmodelerStatus Idle\nserialNumber T1234\nmodelMaterial ABS-M30\nmodelerExplanation {Door open}\n");
            Environment.SetEnvironmentVariable("ENGINE_PRINTERS", engine);
            // No reply is wanted, so no buffer is given and its length is 0.
            Module1.doSpdqCmd("setVar currentModeler {P1}", null, 0);
            Module1.doAdminCmd("setVar currentModeler {P1}", null, 0);

            _info.SetModelerName(this, "P1");
            _info.SetModelerType(this, "titan");
            _info.SetModelerIP(this, "127.0.0.1");
            _info.SetModelerStatus(this, "Idle");
            // The control takes what it needs from the subjects list: the printer, display units
            // and status data.
            _services.ImportSubjects(new ArrayList { _info, new DisplayUnits(), new ModelerStatusData() });
        }

        public void Dispose()
        {
            // A copy of OpenForms, because closing a form removes it from the live collection.
            foreach (Form f in new ArrayList(Application.OpenForms))
                if (f is TClassInfoForm) f.Close();
            _services.Dispose();
            _buttons.Dispose();
            StatusWorker.mutStatus = new System.Threading.Mutex();   // see PrinterSelectTests.Dispose
            Environment.SetEnvironmentVariable("ENGINE_PRINTERS", _oldPrinters);
            Module1.doSpdqCmd("setVar currentModeler {" + _oldModeler[0] + "}", null, 0);
            Module1.doAdminCmd("setVar currentModeler {" + _oldModeler[1] + "}", null, 0);
        }

        private void Click(string handler)
        {
            // The control is passed as sender with empty event arguments, as a button click on the
            // control would deliver them.
            typeof(PrinterServicesControl).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(_services, new object[] { _services, EventArgs.Empty });
        }

        [Fact]
        public void PrinterInformationWindowShowsThePrinterFromItsStatus()
        {
            // The handler returns with the information window still open, which is why the test
            // can find it and Dispose closes it.
            Click("bcAbout_Click");

            TClassInfoForm form = null;
            foreach (Form f in Application.OpenForms)
                if (f is TClassInfoForm) form = (TClassInfoForm)f;
            Assert.NotNull(form);
            Assert.Equal("P1", form.ModelerName);
            Assert.Equal("ABS-M30", form.Controls.Find("lblModelMaterialTxt", true)[0].Text);
            Assert.Equal("Door open", form.Controls.Find("lblPrinterStatusTxt", true)[0].Text);
        }

        [Fact]
        public void PrinterHistoryIsFetchedIntoTheGrid()
        {
            // One tab-separated history record: finish time, job ID, job name, owner, status,
            // build duration and report file name.
            File.WriteAllText(Path.Combine(_printer, "history"),
                "2024-01-02 10:00:00\t7\tbracket\tann\tUser abort\t3600\tJobReport_7.sjr\n");

            Click("bc3DPrinterLog_Click");

            // The grid sits two levels down, inside one of the control's children.
            DataGrid grid = null;
            foreach (Control c in _services.Controls)
                foreach (Control inner in c.Controls)
                    if (inner is DataGrid) grid = (DataGrid)inner;
            DataView rows = (DataView)grid.DataSource;
            Assert.Equal(1, rows.Count);
            Assert.Equal("bracket", rows[0]["jobName"]);
            // The raw status "User abort" is shown as "Cancelled by user".
            Assert.Equal("Cancelled by user", rows[0]["status"]);

            // Job Report of the selected row suggests the job's name; Export History names each column.
            Assert.NotEqual(IntPtr.Zero, grid.Handle);   // (a row is selected on a grid that has its window)
            ((ConfigDataGrid)grid).Select(0);
            string suggested = null, export = Path.Combine(Path.GetDirectoryName(_printer), "history.txt");
            // The file responder records the name the save dialog suggests and answers null.
            Dialogs.Answer(() => Click("bcDetailedJobReport_Click"), Dialogs.File(name => { suggested = name; return null; }));
            Assert.Equal("JobReport_bracket", suggested);
            // This time the responder gives a real path, so the export is written where the header
            // line can be read.
            Dialogs.Answer(() => Click("bcExportHistory_Click"), Dialogs.File(name => export));
            // Export writes the column captions on the first line, each followed by a tab,
            // including the last.
            Assert.Equal("Finished\tJob ID\tJob\tOwner\tStatus\tBuild duration\tReport name\t", File.ReadLines(export).First());
        }

        [Fact]
        public void JobReportOfASortedHistoryIsTheSelectedRowsJob()
        {
            File.WriteAllText(Path.Combine(_printer, "history"),
                "2024-01-02 10:00:00\t7\tbracket\tann\tCompleted\t3600\tJobReport_7.sjr\n" +
                "2024-01-03 10:00:00\t8\tgear\tann\tCompleted\t1800\tJobReport_8.sjr\n");
            Click("bc3DPrinterLog_Click");
            // The first ConfigDataGrid among the control's children's children.
            ConfigDataGrid grid = _services.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>()).OfType<ConfigDataGrid>().First();
            ((DataView)grid.DataSource).Sort = "jobName DESC";   // as a click on the Job header does
            // Reading Handle creates the grid's window, which row selection requires.
            Assert.NotEqual(IntPtr.Zero, grid.Handle);
            grid.Select(0);   // the first row shown: gear

            string suggested = null;
            Dialogs.Answer(() => Click("bcDetailedJobReport_Click"), Dialogs.File(name => { suggested = name; return null; }));
            // Row 0 of the table is bracket, so "gear" shows the handler follows the sorted view,
            // not the table's order.
            Assert.Equal("JobReport_gear", suggested);
        }

        [Fact]
        public void TimeZoneOutsideTheMapGoesToThePrinterWithOlsonsSign()
        {
            // The dialog's zone map is replaced through reflection so no system zone can be found
            // in it.
            using (ModelerTime dlg = new ModelerTime(true))
            {
                // a map that holds none of the system's zones
                typeof(ModelerTime).GetField("_tzMap", BindingFlags.NonPublic | BindingFlags.Instance)
                    .SetValue(dlg, new System.Collections.Generic.Dictionary<string, string> { { "Nowhere Standard Time", "Etc/Nowhere" } });
                ComboBox zones = (ComboBox)Dialogs.Field(dlg, "cbTimeZones");
                // The combo's items are taken to be in GetSystemTimeZones order, so an index into
                // that list selects the same zone in the combo.
                var all = TimeZoneInfo.GetSystemTimeZones();

                // Example: a +5:30 zone becomes Etc/GMT-5, so whole hours are kept and the sign is
                // inverted, as the Etc zones are written.
                zones.SelectedIndex = all.IndexOf(all.First(z => z.BaseUtcOffset == new TimeSpan(5, 30, 0)));
                Assert.Equal("Etc/GMT-5", dlg.NewOlsonTimeZone);   // UTC+5
                zones.SelectedIndex = all.IndexOf(all.First(z => z.BaseUtcOffset == new TimeSpan(-3, 0, 0)));
                Assert.Equal("Etc/GMT+3", dlg.NewOlsonTimeZone);   // UTC-3
                zones.SelectedIndex = -1;   // no zone chosen
                Assert.StartsWith("Etc/GMT", dlg.NewOlsonTimeZone);
            }
        }

        [Fact]
        public void PasswordCheckPassesAPrinterWithItsDefaultPassword()
        {
            // P1 passes with its default password; a printer the engine does not know fails.
            Assert.True(new ValidatePassword("P1").ValidatePasswordNeeds());

            // The admin engine's current printer is changed here and put back by Dispose.
            Module1.doAdminCmd("setVar currentModeler {nobody}", null, 0);
            Assert.False(new ValidatePassword("nobody").ValidatePasswordNeeds());
        }

        [Fact]
        public void PasswordAndSetupCodeDialogsStayOpenWithWhatWasTypedWhenTheirCheckRefusesIt()
        {
            // A fox printer in Upgrade status with a serial number, the state the setup-code path
            // below needs.
            File.WriteAllText(Path.Combine(_printer, "printer"), "type fox\nip 127.0.0.1\nmodelerStatus Upgrade\nserialNumber 1234\n");
            _info.SetModelerType(this, "fox");
            string[] kept = new string[2];
            Func<Form, TextBox> box = d => d.Controls.OfType<TextBox>().First();   // the dialog's one text box

            // Two answers with no message box between: a mismatched confirmation simply reopens
            // the dialog.
            int taken = Dialogs.Answer(() => Click("bc3DPrinterPassword_Click"),
                Dialogs.On<PasswordChange>(d =>
                {
                    Dialogs.Field(d, "txtNewPassword1").Text = "abc";
                    Dialogs.Field(d, "txtNewPassword2").Text = "abd";   // refused: the confirmation differs
                    Dialogs.Click(d, "bcOK");
                }),
                Dialogs.On<PasswordChange>(d =>
                {
                    kept[0] = Dialogs.Field(d, "txtNewPassword1").Text;
                    Dialogs.Field(d, "txtNewPassword2").Text = "abc";
                    Dialogs.Click(d, "bcOK");
                }));
            Assert.Equal(2, taken);
            System.Text.StringBuilder password = new System.Text.StringBuilder(256);
            // The admin engine reports the password the dialog set.
            Module1.doAdminCmd("getAdminPassword", password, password.Capacity);
            Assert.Equal("abc", password.ToString());

            // Four answers: the password check, a setup code with a double dash, its refusal box
            // and the reopened setup dialog.
            taken = Dialogs.Answer(() => Click("bcSetup_Click"),
                // the printer now has a password of its own: its OK (no refusal) still closes
                Dialogs.On<ValidatePassword>(d => { box(d).Text = "abc"; Dialogs.Click(d, "bcOK"); }),
                Dialogs.On<SetupCode>(d => { box(d).Text = "AB12--CD34"; Dialogs.Click(d, "bcOK"); }),
                Dialogs.Press("OK"),
                Dialogs.On<SetupCode>(d =>
                {
                    kept[1] = box(d).Text;
                    box(d).Text = "AB12-CD34";
                    Dialogs.Click(d, "bcOK");
                }));
            Assert.Equal(4, taken);
            Assert.Equal(new[] { "abc", "AB12--CD34" }, kept);
            // Sending the code changed P1's printer file, which now mentions software.
            Assert.Contains("software", File.ReadAllText(Path.Combine(_printer, "printer")));   // the code was sent
        }

        [Fact]
        public void SetupCodeIsLettersAndDigitsInGroups()
        {
            // Spaces around the code are accepted; an empty group, as in a double dash, and an
            // empty string are not.
            Assert.True(SetupCode.IsValidCode(" AB12-CD34 "));
            Assert.False(SetupCode.IsValidCode("AB12--CD34"));
            Assert.False(SetupCode.IsValidCode(""));
        }
    }
}
