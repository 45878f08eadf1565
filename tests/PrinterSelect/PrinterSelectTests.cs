/*
 * Tests the printer selector control against simulated printers. Tests that build the control
 * first call Printers, which makes fresh temporary folders and points ENGINE_PRINTERS and
 * XDG_DATA_HOME at them. It then writes one "printer" file per printer and a tab-separated
 * modeler.setup listing, all before the PrinterSelectControl that reads them is constructed.
 * Helpers find the control's ListView, read the ModelerInfo it exports and query the engine's
 * current settings. Dialog tests put the control on a shown form and answer its modal dialogs from
 * the UI thread. They then check the modeler.setup file the control wrote back.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using commonnet;
using ModelServerTypes;
using PrinterSelect;
using SaveListView;
using Tests.commonnet;
using Xunit;

namespace Tests.PrinterSelect
{
    /// <summary>
    /// The printer selector over the engine stand-in's simulated printers (ENGINE_PRINTERS), with
    /// its modeler.setup in a private data folder (XDG_DATA_HOME). Creates WinForms controls: run
    /// under xvfb-run.
    /// </summary>
    public class PrinterSelectTests : IDisposable
    {
        // Each test leaves a fresh StatusWorker mutex for the next.
        public void Dispose() => StatusWorker.mutStatus = new Mutex();

        private static string NewDir()
        {
            // The "N" format gives 32 hex digits with no dashes, so each call makes a folder of
            // its own and tests do not share files.
            string d = Path.Combine(Path.GetTempPath(), "ps-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(d);
            return d;
        }

        /// <summary>Printers as "name type", all at 127.0.0.1, listed in a fresh modeler.setup.</summary>
        private static void Printers(params string[] printers)
        {
            // Two separate folders: the engine's printer folders go in one, the data home that
            // holds modeler.setup in the other.
            string engine = NewDir(), data = NewDir();
            Environment.SetEnvironmentVariable("ENGINE_PRINTERS", engine);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
            StringBuilder setup = new StringBuilder();
            foreach (string p in printers)
            {
                string[] f = p.Split(' ');
                Directory.CreateDirectory(Path.Combine(engine, f[0]));
                File.WriteAllText(Path.Combine(engine, f[0], "printer"), "type " + f[1] + "\nip 127.0.0.1\nmodelerStatus Idle\n");
                // Setup columns are name, type and address, followed by two empty fields.
                setup.AppendFormat("{0}\t{1}\t127.0.0.1\t\t\n", f[0], f[1]);
            }
            // With no arguments the setup file is still written, empty, which the first-run test
            // relies on.
            Directory.CreateDirectory(Path.Combine(RaldezaUtil.StrataDatadir, "modelers"));
            File.WriteAllText(Path.Combine(RaldezaUtil.StrataDatadir, "modelers", "modeler.setup"), setup.ToString());
        }

        private static ListView List(Control c)
        {
            // Depth-first in Controls order: a child's own descendants are searched before its
            // later siblings, and null comes back when no ListView exists anywhere below.
            foreach (Control child in c.Controls)
            {
                if (child is ListView) return (ListView)child;
                ListView found = List(child);
                if (found != null) return found;
            }
            return null;
        }

        private static ModelerInfo Info(PrinterSelectControl ctl)
        {
            ArrayList subjects = new ArrayList();
            // The control appends what it shares with other controls; element 0 is cast to
            // ModelerInfo, so a different first element would throw here.
            ctl.ExportSubjects(subjects);
            return (ModelerInfo)subjects[0];
        }

        private static string Engine(string cmd)
        {
            // The buffer's capacity, 256, is passed as the most the engine may write; whatever it
            // wrote is the reply.
            StringBuilder sb = new StringBuilder(256);
            Module1.doSpdqCmd(cmd, sb, sb.Capacity);
            return sb.ToString();
        }

        [Fact]
        public void ListsThePrintersOfModelerSetupWithLiveStatus()
        {
            Printers("P1 uprint", "P2 titan");
            using (PrinterSelectControl ctl = new PrinterSelectControl())
            {
                ListView lv = List(ctl);
                // Rows follow the order of modeler.setup, and the first row is the selection
                // before anything is chosen.
                Assert.Equal(new[] { "P1", "P2" }, new[] { lv.Items[0].Text, lv.Items[1].Text });
                Assert.Equal("P1", ctl.selectedName());

                int started = 0;
                // Calling StartStatus twice must raise StatusStartedEvent once, so a second start
                // on a running worker does nothing new.
                ctl.StatusStartedEvent += s => started++;
                ctl.StartStatus();
                ctl.StartStatus();
                Assert.Equal(1, started);
                // Polls every 200 ms for up to 30 s until both rows show a status in column 2; on
                // timeout the loop just ends and the asserts below fail.
                DateTime end = DateTime.Now.AddSeconds(30);
                while ((lv.Items[0].SubItems[2].Text.Length == 0 || lv.Items[1].SubItems[2].Text.Length == 0) && DateTime.Now < end)
                {
                    Thread.Sleep(200);
                }
                // Stopped before asserting so the worker no longer rewrites the rows being
                // checked.
                ctl.StopStatus();

                // The list shows the localized status text while the exported ModelerInfo keeps
                // the engine's raw "Idle".
                Assert.Equal(ModelerStateUtil.LocalizeStatusString("Idle"), lv.Items[1].SubItems[2].Text);
                Assert.Equal("Idle", Info(ctl).ModelerStatus);
                Assert.Null(ctl.ModelServerStatus);
            }
        }

        [Fact]
        public void SelectingAPrinterMakesItCurrentForTheOtherControlsAndTheEngines()
        {
            Printers("P1 uprint", "P2 titan");
            using (PrinterSelectControl ctl = new PrinterSelectControl())
            {
                ctl.set3DPrinterName("P2");
                // A name not in the list leaves the earlier choice, P2, in place.
                ctl.set3DPrinterName("nobody");

                Assert.Equal("P2", ctl.selectedName());
                Assert.Equal("P2", Info(ctl).ModelerName);
                Assert.Equal("titan", Info(ctl).ModelerType);
                // Selection is pushed to the engine too: its currentModeler setting now reads P2.
                Assert.Equal("P2", Engine("set currentModeler"));
            }
        }

        [Fact]
        public void SettingsKeepTheCurrentPrinterAndListLayout()
        {
            Printers("P1 uprint", "P2 titan");
            // One file carries the settings from the first control to a second control built over
            // the same modeler.setup.
            string file = Path.GetTempFileName();
            using (PrinterSelectControl ctl = new PrinterSelectControl())
            {
                ctl.set3DPrinterName("P2");
                // A width unlike the default, so the second control can only show 123 if it came
                // from the file.
                List(ctl).Columns[0].Width = 123;
                using (FileStream fs = new FileStream(file, FileMode.Create))
                    ctl.SaveSettings(new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter(), fs);
            }
            using (PrinterSelectControl ctl = new PrinterSelectControl())
            {
                using (FileStream fs = new FileStream(file, FileMode.Open))
                    ctl.RestoreSettings(new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter(), fs);
                Assert.Equal("P2", ctl.selectedName());
                Assert.Equal(123, List(ctl).Columns[0].Width);
            }
            File.Delete(file);
        }

        [Fact]
        public void AddByAddressReplacesThePrinterAtThatAddress()
        {
            Printers("P1 hana");
            using (Form form = new Form())
            using (PrinterSelectControl ctl = new PrinterSelectControl())
            {
                form.Controls.Add(ctl);
                form.Show();
                // Any other dialog (a failed printer check) is noted and closed, not left open.
                string unexpected = null;
                bool answered = false;
                // PerformClick on the Add button only returns once its dialog closes; a WinForms
                // timer still ticks inside that modal loop, so it answers the dialog from the UI
                // thread.
                System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
                t.Interval = 200;
                t.Tick += (s, e) =>
                {
                    // OpenForms is copied first because closing a form changes the collection
                    // while it is being walked.
                    foreach (Form f in new ArrayList(Application.OpenForms))
                    {
                        AddPrinterManualDialog dlg = f as AddPrinterManualDialog;
                        if (dlg == null)
                        {
                            // Non-modal forms, such as the test's own host form, are passed over.
                            if (f.Modal) { unexpected = f.Text; f.Close(); }
                            continue;
                        }
                        // Only the first dialog found is filled in; later ticks ignore it while it
                        // closes.
                        if (answered) continue;
                        answered = true;
                        dlg.Controls["txtName"].Text = "Lab uPrint";
                        dlg.Controls["txtIPAddress"].Text = "127.0.0.1";
                        dlg.Controls["txtLocation"].Text = "Room 2";
                        // The type combo holds display names, so the item matching the display
                        // name of internal type "hana" is chosen.
                        ComboBox types = (ComboBox)dlg.Controls["cmbType"];
                        foreach (object item in types.Items)
                            if (item.ToString() == Modeler.DisplayTypeFromInternalMType("hana")) types.SelectedItem = item;
                        ((Button)dlg.AcceptButton).PerformClick();
                        return;
                    }
                };
                // Each event should fire exactly once for one add that replaces the current
                // printer.
                int listChanged = 0, settingsChanged = 0;
                ctl.PrinterListChangedEvent += s => listChanged++;
                ctl.SettingsChangedEvent += s => settingsChanged++;
                t.Start();
                Control addManual = List(ctl).Parent.Controls["btnAddManual"];
                ((Button)addManual).PerformClick();
                // The click has returned, so the dialog is closed and the timer has no further
                // work.
                t.Dispose();
                ctl.StopStatus();

                Assert.Null(unexpected);
                // The printer at the current one's address replaced it, so the current printer changed too.
                Assert.Equal(new[] { 1, 1 }, new[] { listChanged, settingsChanged });

                // Read back from the file the control saved to, not from the control, so what was
                // written to disk is what gets checked.
                ModelersByName saved = new ModelerSetupCollection(ctl.ModelerSetupPath).ModelerList;
                // One entry, not two: the new printer took P1's place at the shared address.
                Assert.Equal(1, saved.Count);
                Assert.Equal("Room 2", saved["Lab uPrint"].Location);
                Assert.Equal("Lab uPrint", List(ctl).Items[0].Text);
            }
        }

        [Fact]
        public void AddDialogsStayOpenWithWhatWasTypedWhenTheirCheckRefusesIt()
        {
            Printers("P1 hana");
            using (Form form = new Form())
            using (PrinterSelectControl ctl = new PrinterSelectControl())
            {
                form.Controls.Add(ctl);
                form.Show();
                // The add and edit buttons share a parent with the list.
                Control buttons = List(ctl).Parent;
                // Holds the location text seen when each dialog reopens, proving what was typed
                // survived the refusal.
                string[] kept = new string[2];

                // by address: no name is refused ("Enter modeler name")
                int taken = Dialogs.Answer(() => ((Button)buttons.Controls["btnAddManual"]).PerformClick(),
                    Dialogs.On<AddPrinterManualDialog>(d =>
                    {
                        // Name left empty, so OK is refused with a message box, answered by
                        // Press("OK"), and the dialog opens again.
                        Dialogs.Field(d, "txtIPAddress").Text = "127.0.0.1";
                        Dialogs.Field(d, "txtLocation").Text = "Room 2";
                        Dialogs.Click(d, "btnOK");
                    }),
                    Dialogs.Press("OK"),
                    Dialogs.On<AddPrinterManualDialog>(d =>
                    {
                        kept[0] = Dialogs.Field(d, "txtLocation").Text;
                        Dialogs.Field(d, "txtName").Text = "Lab";
                        Dialogs.Click(d, "btnOK");
                    }),
                    Dialogs.Press("OK"));   // the printer at that address tells its own type
                // Four answers: the dialog, the refusal box, the reopened dialog and the closing
                // message box.
                Assert.Equal(4, taken);
                Assert.Equal("Room 2", new ModelerSetupCollection(ctl.ModelerSetupPath).ModelerList["Lab"].Location);

                // from the network: no name is refused too
                taken = Dialogs.Answer(() => ((Button)buttons.Controls["btnAddAuto"]).PerformClick(),
                    Dialogs.On<AddPrinterAutoDialog>(d =>
                    {
                        // Cleared explicitly, since this dialog may come up with a name already
                        // filled from what it found.
                        Dialogs.Field(d, "txtName").Text = "";
                        Dialogs.Field(d, "txtLocation").Text = "Room 3";
                        Dialogs.Click(d, "btnAdd");
                    }),
                    Dialogs.Press("OK"),
                    Dialogs.On<AddPrinterAutoDialog>(d =>
                    {
                        kept[1] = Dialogs.Field(d, "txtLocation").Text;
                        Dialogs.Field(d, "txtName").Text = "Found";
                        Dialogs.Click(d, "btnAdd");
                    }));
                // Three answers: on this path no message box follows the successful add.
                Assert.Equal(3, taken);
                ctl.StopStatus();

                // Both reopened dialogs still held the location typed before the refusal.
                Assert.Equal(new[] { "Room 2", "Room 3" }, kept);
                Assert.Equal("Room 3", new ModelerSetupCollection(ctl.ModelerSetupPath).ModelerList["Found"].Location);
            }
        }

        [Fact]
        public void EditWorksWhileTheCurrentPrinterIsNoLongerListed()
        {
            Printers("P1 hana", "P2 hana");
            using (Form form = new Form())
            using (PrinterSelectControl ctl = new PrinterSelectControl())
            {
                form.Controls.Add(ctl);
                form.Show();
                // The printer list is a private field, reached by reflection to make its current
                // printer one the setup no longer lists.
                PrinterList printers = (PrinterList)typeof(PrinterSelectControl)
                    .GetField("printerList1", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(ctl);
                printers.SetCurrentModeler("Gone");   // removed from modeler.setup meanwhile
                ListView lv = List(ctl);
                // Only P2's row is selected, so the edit applies to P2 while the current printer
                // is "Gone".
                lv.SelectedItems.Clear();
                lv.Items[1].Selected = true;

                Dialogs.Answer(() => ((Button)lv.Parent.Controls["btnEdit"]).PerformClick(),
                    Dialogs.On<EditPrinterDialog>(d =>
                    {
                        Dialogs.Field(d, "txtLocation").Text = "Room 5";
                        Dialogs.Click(d, "btnOK");
                    }));
                ctl.StopStatus();

                Assert.Equal("Room 5", new ModelerSetupCollection(ctl.ModelerSetupPath).ModelerList["P2"].Location);
            }
        }

        [Fact]
        public void FirstRunAddsThePrinterFoundOnTheNetwork()
        {
            // An empty list, the state in which a printer found on the network may be added on its
            // own.
            Printers();
            string lab = Path.Combine(Environment.GetEnvironmentVariable("ENGINE_PRINTERS"), "Lab");
            Directory.CreateDirectory(lab);
            // The found printer's file gives a type and serial number but no ip line; the added
            // entry still carries 127.0.0.1.
            File.WriteAllText(Path.Combine(lab, "printer"), "type hana\nserialNumber 1234567\n");
            using (PrinterSelectControl ctl = new PrinterSelectControl())
            {
                // True means a printer was added; the second call below returns false because the
                // list is no longer empty.
                Assert.True(ctl.AutoAddInitialUPnPModeler());
                Modeler m = new ModelerSetupCollection(ctl.ModelerSetupPath).ModelerList.GetByIndex(0);
                Assert.Equal(new[] { "hana", "127.0.0.1", "1234567" }, new[] { m.InternalModel, m.IPAddress, m.SerialNumber });
                Assert.False(ctl.AutoAddInitialUPnPModeler());   // only into an empty list
            }
        }

        [Fact]
        public void PrinterAddressMustBeFourNumbersUpTo255()
        {
            // A dotted quad of four numbers each at most 255 passes; three parts, a part over 255,
            // a host name and an IPv6 loopback fail.
            Assert.True(PrinterFieldsDialog.IsValidIPAddress("127.0.0.1"));
            Assert.False(PrinterFieldsDialog.IsValidIPAddress("127.0.0"));
            Assert.False(PrinterFieldsDialog.IsValidIPAddress("300.0.0.1"));
            Assert.False(PrinterFieldsDialog.IsValidIPAddress("printer.local"));
            Assert.False(PrinterFieldsDialog.IsValidIPAddress("::1"));
        }

        [Fact]
        public void VolumeAndTimeColumnsSortByValue()
        {
            // Example: column 1 holds 10.50 against 9.75, column 2 holds 2:05 against 12:00.
            ListViewItem a = new ListViewItem(new[] { "a", "10.50 in³", "2:05" });
            ListViewItem b = new ListViewItem(new[] { "b", "9.75 in³", "12:00" });

            // As volumes 10.50 > 9.75, so a sorts after b; as plain text "1" < "9", so a sorts
            // first.
            Assert.True(new ListViewItemComparer(1, SortOrder.Ascending, NumType.Volume).Compare(a, b) > 0);
            Assert.True(new ListViewItemComparer(1, SortOrder.Ascending, NumType.NotNumber).Compare(a, b) < 0);
            // 2:05 is shorter than 12:00, and the descending order turns that into a positive
            // result.
            Assert.True(new ListViewItemComparer(2, SortOrder.Descending, NumType.Duration).Compare(a, b) > 0);
        }

        [Fact]
        public void ListLayoutIsRestoredOnlyOnAListOfTheSameShape()
        {
            ListView two = new ListView();
            two.Columns.Add("a", 40);
            two.Columns.Add("b", 50);
            ListViewSettings settings = new ListViewSettings();
            // Nothing is saved yet, so there is nothing to restore.
            Assert.False(settings.RestoreFormat(two));
            settings.SaveFormat(two);

            ListView three = new ListView();
            three.Columns.Add("a", 10); three.Columns.Add("b", 10); three.Columns.Add("c", 10);
            // A three-column list does not match the two saved widths and is left alone.
            Assert.False(settings.RestoreFormat(three));
            two.Columns[1].Width = 5;
            // A list of the same shape gets the saved 50 back over the 5 set after saving.
            Assert.True(settings.RestoreFormat(two));
            Assert.Equal(50, two.Columns[1].Width);
        }
    }
}
