/*
 * Runs PrinterPackingControl inside a shown form and drives it as a user would: through buttons,
 * list selections, key presses, the static events of ButtonPanelControl and PackingGridControl,
 * and the dialogs it opens. The constructor builds a printers folder holding P1, points
 * ENGINE_PRINTERS at it and sets the engine's current modeler and modeler type, saving the
 * previous type so Dispose can restore it. Private fields and non-public raise methods are reached
 * by reflection through Get and Call. Results are read from the pack method's part list, the files
 * the control writes, and the queue file and jobs folder in P1's folder.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using ButtonPanel;
using commonnet;
using PackingGrid;
using PackMethods;
using PrinterPacking;
using Xunit;

namespace Tests.PrinterPacking
{
    /// <summary>
    /// The pack control in a shown form, with the engine stand-in: a simulated printer P1 (type
    /// kona, a 10 x 10 inch tray) in a fresh ENGINE_PRINTERS folder, and .cmb files written in the
    /// engine's format. Dialogs the control opens are answered from Application.Idle. Run under
    /// xvfb-run.
    /// </summary>
    public class PrinterPackingTests : IDisposable
    {
        /// <summary>
        /// Lets Call and Get find members whatever their access, whether instance or static.
        /// </summary>
        const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
        /// <summary>
        /// Saved so that Dispose can put the variable back for later tests.
        /// </summary>
        readonly string _oldPrinters = Environment.GetEnvironmentVariable("ENGINE_PRINTERS");
        /// <summary>
        /// Receives the engine's modeler type before this test changes it; 64 is the reply capacity
        /// passed to doInsightCmd.
        /// </summary>
        readonly StringBuilder _oldType = new StringBuilder(64);
        readonly string _dir = Path.Combine(Path.GetTempPath(), "pack-" + Guid.NewGuid().ToString("N"));
        readonly PrinterPackingControl _pack;
        readonly ModelerInfo _modeler = new ModelerInfo();
        readonly Form _form = new Form { ClientSize = new Size(728, 420) };

        public PrinterPackingTests()
        {
            string printers = Path.Combine(_dir, "printers");
            Directory.CreateDirectory(Path.Combine(printers, "P1"));
            // The tests later read P1's queue file and jobs folder beside this file.
            File.WriteAllText(Path.Combine(printers, "P1", "printer"), "type kona\nip 127.0.0.1\nmodelerStatus Idle\n");
            Environment.SetEnvironmentVariable("ENGINE_PRINTERS", printers);
            // ENGINE_PRINTERS is set before these engine calls, which refer to P1.
            Module1.doSpdqCmd("setVar currentModeler {P1}", null, 0);
            // "set modelerType" writes the current value into _oldType, and setGlobal then makes
            // it kona for this test.
            Module1.doInsightCmd("set modelerType", _oldType, _oldType.Capacity);
            Module1.doInsightCmd("setGlobal modelerType kona", null, 0);

            // A hidden ButtonPanelControl sits on the same form; the tests raise its static events
            // and read its _buttons field.
            _form.Controls.Add(new ButtonPanelControl { Visible = false });
            _pack = new PrinterPackingControl { Dock = DockStyle.Fill };
            _form.Controls.Add(_pack);
            DisplayUnits units = new DisplayUnits();
            units.SetUnits(this, "inches");
            LayerResolution layers = new LayerResolution();
            // 0.01 matches the sliceHeight of every CMB that Cmb writes.
            layers.SetLayerResolution(this, "0.01");
            // Later changes to _modeler, as in the print and printer-type tests, reach the control
            // through this list.
            _pack.ImportSubjects(new ArrayList { _modeler, units, layers, new RandDOptions(), new ModelerStatusData() });
            _modeler.SetModelerName(this, "P1");
            _modeler.SetModelerIP(this, "127.0.0.1");
            _modeler.SetModelerStatus(this, "Idle");
            _modeler.SetModelerType(this, "kona");
            _pack.DontShowPriorVersion = true;
            _form.Show();
            // Processes pending messages so the shown form is laid out before the test runs.
            Application.DoEvents();
        }

        public void Dispose()
        {
            _form.Dispose();
            // The controls answer static events; drop this test's handlers.
            foreach (Type t in new[] { typeof(ButtonPanelControl), typeof(PackingGridControl), typeof(global::PrinterOptions.PrinterOptionsEvents), typeof(global::PrinterSelect.PrinterSelectControl) })
                foreach (FieldInfo f in t.GetFields(BindingFlags.NonPublic | BindingFlags.Static).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
                    f.SetValue(null, null);
            // Restores the modeler type saved in the constructor.
            Module1.doInsightCmd("setGlobal modelerType {" + _oldType + "}", null, 0);
            Environment.SetEnvironmentVariable("ENGINE_PRINTERS", _oldPrinters);
            Directory.Delete(_dir, true);
        }

        /// <summary>A CMB of a w x h inch part, centred on a 10 x 10 tray as the engine writes them.</summary>
        string Cmb(string name, double w, double h)
        {
            // Centres the box as PackMethodTests does, so a 3 x 2 part spans 3.5 to 6.5 in x and 4
            // to 6 in y. Its one contour is the box's four corners, so each part adds one contour
            // to a merged pack, and each partVolume of 1.5 makes two parts total 3.
            double x0 = (10 - w) / 2, y0 = (10 - h) / 2;
            string path = Path.Combine(_dir, name + ".cmb");
            File.WriteAllText(path, string.Format(CultureInfo.InvariantCulture,
                "majorVersion 9\nminorVersion 2\nmachineType {{kona}}\npartMaterial {{ABSplus}}\npartTip {{T12}}\n" +
                "supportMaterial {{SR30}}\nsupportTip {{T12}}\nbuildMode {{normal}}\npartBuildStyle {{solid}}\n" +
                "sliceHeight 0.01\ntimeEstimate 3600\npartVolume 1.5\nsupportVolume 0.25\nnumLayers 100\n" +
                "boundingBox {{{0} {1} 0 {2} {3} 1}}\ncontour {{{0} {1} {2} {1} {2} {3} {0} {3}}}\n", x0, y0, x0 + w, y0 + h));
            return path;
        }

        /// <summary>
        /// Takes the first method with a matching name and argument count, which lets it reach
        /// non-public raise methods; among overloads with equal counts it takes whichever comes
        /// first.
        /// </summary>
        static object Call(Type t, object target, string name, params object[] args) =>
            t.GetMethods(Any).First(m => m.Name == name && m.GetParameters().Length == args.Length).Invoke(target, args);

        static T Get<T>(object o, string name)
        {
            // GetField doesn't return private fields declared on a base class, so each base type
            // is searched in turn.
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Any);
                if (f != null) return (T)f.GetValue(o);
            }
            throw new MissingFieldException(name);
        }

        PackMethod Pm => Get<PackMethod>(_pack, "_pm");

        void Click(string button) => Get<Button>(_pack, button).PerformClick();

        void Select(int index)
        {
            ListView list = Get<ListView>(_pack, "lvPackList");
            // Clears earlier selections so that only the given row is selected.
            list.SelectedItems.Clear();
            list.Items[index].Selected = true;
        }

        /// <summary>Answers the next modal form the control opens.</summary>
        static void Answer<T>(Action<T> act) where T : Form
        {
            // idle is declared before it is assigned so that the handler can remove itself.
            EventHandler idle = null;
            idle = (s, e) =>
            {
                // Application.Idle keeps firing while a modal dialog runs its own message loop, so
                // the dialog opened by a click is found here while that click is still blocked in
                // ShowDialog.
                T f = Application.OpenForms.OfType<T>().FirstOrDefault(x => x.Visible);
                if (f == null) return;
                // Unsubscribing before act runs it only once, even if act opens another form.
                Application.Idle -= idle;
                act(f);
            };
            Application.Idle += idle;
        }

        /// <summary>
        /// Returns min x, min y, max x, max y, in that order.
        /// </summary>
        static double[] Box(CmbInfo c) => new[] { c.boundingBox[0, 0], c.boundingBox[0, 1], c.boundingBox[1, 0], c.boundingBox[1, 1] };

        /// <summary>
        /// Raises ButtonPanelControl's static pack event as its buttons would, and returns the
        /// handler's result.
        /// </summary>
        static bool RaisePackEvent(PackOperation op) => (bool)Call(typeof(ButtonPanelControl), null, "raise_PrinterPackingEvent", op);

        /// <summary>
        /// A missing queue file reads as an empty queue.
        /// </summary>
        string[] Queue() => File.Exists(Path.Combine(_dir, "printers", "P1", "queue"))
            ? File.ReadAllLines(Path.Combine(_dir, "printers", "P1", "queue")) : new string[0];

        [Fact]
        public void PackOfTwoPartsIsMergedAndSentToThePrinterQueue()
        {
            // Gear (3.5 to 6.5 by 4 to 6) and bracket (3 to 7 by 3.5 to 6.5) are both written
            // centred, yet partsOverlap below is -1, so adding must have placed them apart.
            Assert.True(_pack.AddToPack(Cmb("gear", 3, 2), 1, 0));
            Assert.True(_pack.AddToPack(Cmb("bracket", 4, 3), 1, 0));
            // The pack takes its name from the first part added.
            Assert.Equal("Pack_gear", _pack.getPackName());
            Assert.Equal(-1, Pm.partsOverlap());

            // Download must write one queue line naming the pack, plus a single merged file in
            // P1's jobs folder.
            Assert.True(RaisePackEvent(PackOperation.Download));

            Assert.Contains("Pack_gear", Assert.Single(Queue()));
            CmbInfo sent = new CmbInfo(Directory.GetFiles(Path.Combine(_dir, "printers", "P1", "jobs")).Single(), false, 0);
            Assert.Equal(2, sent.contourList.Count);
            // Each part's partVolume of 1.5 adds up to 3.
            Assert.Equal(3.0, sent.partVolume, 3);
        }

        [Fact]
        public void PrintOfOneToolpathLeavesTheSendsMessageOnTheStatusBar()
        {
            ButtonPanelControl buttons = ButtonPanelControl._buttons;
            // A single CMB path is set on the button panel, with nothing in the pack.
            buttons.CmbPath = new StringBuilder(Cmb("gear", 3, 2));
            string text = "";
            StatusMsgType type = StatusMsgType.Info;
            ResourceManager app = RaldezaUtil.GetApplicationResources();

            // With the printer disconnected, the print is refused and the status bar shows
            // PrinterDisconnected.
            _modeler.SetModelerStatus(this, "Disconnected");
            buttons.Print(PackOperation.SendPack);
            RaldezaStatusBar.GetStatusText(ref text, ref type);
            Assert.Equal(app.GetString("PrinterDisconnected"), text);

            _modeler.SetModelerStatus(this, "Idle");
            // With the printer idle, the same print adds one queue line and shows DownloadCMBName
            // filled in with "gear", while the pack stays empty.
            buttons.Print(PackOperation.SendPack);
            RaldezaStatusBar.GetStatusText(ref text, ref type);
            Assert.Equal(string.Format(app.GetString("PrinterPacking.DownloadCMBName"), "gear"), text);
            Assert.Single(Queue());
            Assert.Equal(0, _pack.getPackCount());
        }

        [Fact]
        public void DownloadLaterHandsTheMergedPackToTheSchedule()
        {
            string scheduled = null;
            _pack.AddToScheduleEvent += path => scheduled = path;
            // Two copies of gear, so the merged pack has two contours.
            _pack.AddToPack(Cmb("gear", 3, 2), 2, 0);

            // DownloadLater passes the merged file's path to AddToScheduleEvent, captured in
            // scheduled, and writes nothing to the queue.
            Assert.True(RaisePackEvent(PackOperation.DownloadLater));

            Assert.Equal(2, new CmbInfo(scheduled, false, 0).contourList.Count);
            Assert.Empty(Queue());
        }

        [Fact]
        public void SaveThroughTheButtonPanelWritesThePackAndEstimateOnlyKeepsNoFile()
        {
            _pack.AddToPack(Cmb("gear", 3, 2), 1, 0);
            _pack.AddToPack(Cmb("bracket", 4, 3), 1, 0);
            string saved = Path.Combine(_dir, "saved.cmb.gz"), estimate = Path.Combine(_dir, "estimate.cmb");

            // Both calls return 0: the first saves a gzip pack with a comment, and the second,
            // with its third argument true, must leave no file at estimate.
            Assert.Equal(0, Call(typeof(ButtonPanelControl), null, "raise_SaveAndUpdatePackEvent", saved, "prog!!!!!hello", false, false, "9.2"));
            Assert.Equal(0, Call(typeof(ButtonPanelControl), null, "raise_SaveAndUpdatePackEvent", estimate, "estimateOnly", true, false, "9.2"));

            CmbInfo pack = new CmbInfo(saved, false, 0);
            Assert.Equal("prog!!!!!hello", pack.comment.ToString());
            Assert.Equal(1.0, pack.boundingBox[1, 2], 3);   // the parts' top
            Assert.Equal(2, pack.contourList.Count);
            Assert.False(File.Exists(estimate));
        }

        [Fact]
        public void CopyDialogAddsCopiesWithoutOverlap()
        {
            _pack.AddToPack(Cmb("gear", 3, 2), 1, 0);
            Select(0);
            // Answers the copy dialog that the click below opens, asking for 3 copies.
            Answer<CopyDialog>(d => { Get<NumericUpDown>(d, "numericUpDown1").Value = 3; Get<Button>(d, "bcOK").PerformClick(); });

            Click("bcCopyModel");

            // One original plus 3 copies make 4 parts, none overlapping.
            Assert.Equal(4, _pack.getPackCount());
            Assert.Equal(-1, Pm.partsOverlap());
        }

        [Fact]
        public void DeleteKeyRemovesTheSelectedPart()
        {
            // Two copies of gear; selecting row 0 and pressing Delete must leave only model number
            // 2.
            _pack.AddToPack(Cmb("gear", 3, 2), 2, 0);
            Select(0);
            Message msg = new Message();

            // ProcessAccelKey returns true when it handles the key.
            Assert.True(_pack.ProcessAccelKey(ref msg, Keys.Delete));

            Assert.Equal("2", Assert.Single(Pm._cmbList).modelNumber.ToString());
        }

        [Fact]
        public void RotateTurnsTheSelectedPartAQuarter()
        {
            _pack.AddToPack(Cmb("bar", 4, 2), 1, 0);
            Select(0);

            // Turned a quarter, a 4 x 2 bar becomes 2 wide and 4 tall.
            Click("bcRotateModelCCW");

            double[] b = Box(Pm._cmbList[0]);
            Assert.Equal(2.0, b[2] - b[0], 3);
            Assert.Equal(4.0, b[3] - b[1], 3);
        }

        [Fact]
        public void RepackPacksFromTheCornerAndCentresThePack()
        {
            // Three 3 x 3 copies, each written centred on the tray.
            _pack.AddToPack(Cmb("a", 3, 3), 3, 0);

            Click("bcRepack");

            Assert.Equal(-1, Pm.partsOverlap());
            double x0 = Pm._cmbList.Min(c => c.boundingBox[0, 0]), x1 = Pm._cmbList.Max(c => c.boundingBox[1, 0]);
            // The pack's x extent is centred on the 10-inch tray, so its midpoint is 5.
            Assert.Equal(5.0, (x0 + x1) / 2, 3);
        }

        [Fact]
        public void SelectedPartsStaySelectedWhenTheTrayIsRedrawn()
        {
            _pack.AddToPack(Cmb("gear", 2, 2), 3, 0);
            ListView list = Get<ListView>(_pack, "lvPackList");
            list.SelectedItems.Clear();
            list.Items[0].Selected = true;
            list.Items[2].Selected = true;
            // The tray's GoView is private to the grid control, and the grid control is private to
            // the pack control.
            Northwoods.Go.GoView tray = Get<Northwoods.Go.GoView>(Get<PackingGridControl>(_pack, "packingGridControl1"), "goView1");

            // Centring and the rescale below both redraw the tray; rows 0 and 2 must stay selected
            // both in the list and on the tray.
            Click("bcCenterPack");
            Assert.Equal(new[] { 2, 2 }, new[] { list.SelectedItems.Count, tray.Selection.Count });
            _pack.rescalePackWindow(false);   // as a resize of the window does
            Assert.Equal(new[] { 2, 2 }, new[] { list.SelectedItems.Count, tray.Selection.Count });
        }

        [Fact]
        public void DraggedPartsMoveOnTheTrayAndCenterBringsThemBack()
        {
            _pack.AddToPack(Cmb("gear", 2, 2), 1, 0);
            Select(0);
            // Pixels per inch, so the move below is 1 inch in x and 2 inches in y.
            float sf = _pack.SizingFactor;

            // A pixel offset of (sf, -2 sf) moves the 4 to 6 box by +1 in x and +2 in y, because
            // screen y and tray y run in opposite directions.
            Call(typeof(PackingGridControl), null, "raise_SelectedPartsMovedEvent", new PointF(sf, -2 * sf));
            Assert.Equal(new[] { 5.0, 6.0, 7.0, 8.0 }, Box(Pm._cmbList[0]).Select(v => Math.Round(v, 3)));

            // Centring brings the 2 x 2 part back to 4 to 6 on both axes.
            Click("bcCenterPack");
            Assert.Equal(new[] { 4.0, 4.0, 6.0, 6.0 }, Box(Pm._cmbList[0]).Select(v => Math.Round(v, 3)));
        }

        [Fact]
        public void PackOptionsSetTheGutterAndAddASacrificialTower()
        {
            _pack.AddToPack(Cmb("gear", 3, 2), 1, 0);
            // Sets a 0.5 gutter, picks the second sacrificial-part choice and presses OK.
            Answer<PackOptions>(d =>
            {
                Get<NumericUpDown>(d, "ncXYGutter").Value = 0.5m;
                Get<ComboBox>(d, "SacPartCombo").SelectedIndex = 1;
                Get<Button>(d, "bcOK").PerformClick();
            });

            Click("bcPackOptions");

            // The gutter is read back from the engine's packGutter variable.
            StringBuilder gutter = new StringBuilder(32);
            Module1.doSpdqCmd("set packGutter", gutter, gutter.Capacity);
            Assert.Equal("0.5", gutter.ToString());
            // The tower adds a part, making 2, and the first entry in the part list is flagged as
            // sacrificial.
            Assert.Equal(2, _pack.getPackCount());
            Assert.True(Pm._cmbList[0].sacrificePart);
            Assert.Equal(CmbTowerType.cmbIsSacrificialPart, _pack.TowerType);
        }

        [Fact]
        public void CmbInfoShowsTheSelectedPart()
        {
            _pack.AddToPack(Cmb("gear", 3, 2), 1, 0);
            Select(0);
            string file = null, material = null, size = null;
            // The dialog's labels are read and the dialog is closed, so that the click below
            // returns.
            Answer<CmbInfoDlg>(d =>
            {
                file = Get<Label>(d, "lblFileName").Text;
                material = Get<Label>(d, "lblModelMaterial").Text;
                size = Get<Label>(d, "xSize").Text;
                d.Close();
            });

            Click("bcCmbInfo");

            Assert.EndsWith("gear.cmb", file);
            Assert.Equal("ABSplus", material);
            // ToString("F") uses the current culture, matching how the size label is expected to
            // read.
            Assert.Equal(3.0.ToString("F"), size);
        }

        [Fact]
        public void SliceHeightKeepsItsDecimalPointInACommaCulture()
        {
            CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // de-DE writes decimals with a comma, but values passed to the engine must still use a
            // point.
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                _pack.AddToPack(Cmb("gear", 3, 2), 1, 0);   // 0.01 slices, as the layer resolution "0.01"
                Assert.True((bool)Call(typeof(PrinterPackingControl), _pack, "isPackCompatible"));

                // 0.013 must reach the engine as "0.0130", with four decimals and a point.
                Call(typeof(PrinterPackingControl), _pack, "confirmMaterialConfig", "kona", "ABSplus", "SR30", 0.013);
                StringBuilder slice = new StringBuilder(32);
                Module1.doInsightCmd("set sliceHeight", slice, slice.Capacity);
                Assert.Equal("0.0130", slice.ToString());
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
                // Restores the culture and the 0.0100 slice height for later tests, even if an
                // assertion failed.
                Module1.doInsightCmd("setGlobal sliceHeight 0.0100", null, 0);
            }
        }

        [Fact]
        public void PrinterTypeChangeClearsThePackAndTakesTheEngineTray()
        {
            _pack.AddToPack(Cmb("gear", 3, 2), 1, 0);
            // The engine switches to vt2s first, so when the type change below reaches the
            // control, the labels are expected to show a 14 x 10 tray.
            Module1.doInsightCmd("setGlobal modelerType vt2s", null, 0);

            _modeler.SetModelerType(this, "vt2s");

            Assert.Equal(0, _pack.getPackCount());
            Assert.StartsWith(14.0.ToString("F"), Get<Label>(_pack, "xEnvSize").Text);
            Assert.StartsWith(10.0.ToString("F"), Get<Label>(_pack, "yEnvSize").Text);
        }

        [Fact]
        public void ClearEmptiesThePackAndItsName()
        {
            _pack.AddToPack(Cmb("gear", 3, 2), 2, 0);

            // Clear must empty both the part list and the pack name box.
            RaisePackEvent(PackOperation.Clear);

            Assert.Equal(0, _pack.getPackCount());
            Assert.Equal("", Get<TextBox>(_pack, "tbPackName").Text);
        }
    }
}
