using System.IO;
using System.Reflection;
using System.Text;
using ButtonPanel;
using Xunit;

namespace Tests.ButtonPanel
{
    // Creates WinForms controls (run under xvfb-run) and needs the engine stand-in (stubs/engine)
    // beside the tests.
    public class ButtonPanelTests : System.IDisposable
    {
        // The pack events are static: controls other tests made (a packing control, the main
        // window) may still listen, and would answer for the pack. Set aside while a test runs.
        private readonly System.Collections.Generic.Dictionary<FieldInfo, object> _listeners = new System.Collections.Generic.Dictionary<FieldInfo, object>();

        public ButtonPanelTests()
        {
            // Takes every non-public static field whose type is a delegate, which includes the
            // backing fields of the static events.
            foreach (FieldInfo f in typeof(ButtonPanelControl).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
                if (typeof(System.Delegate).IsAssignableFrom(f.FieldType))
                {
                    _listeners[f] = f.GetValue(null);
                    f.SetValue(null, null);
                }
        }

        public void Dispose()
        {
            foreach (var l in _listeners)
                l.Key.SetValue(null, l.Value);
        }

        /// <summary>
        /// Runs an engine query into a 256-character buffer and returns its text; callers pass the
        /// builder's capacity as the size the engine may fill.
        /// </summary>
        private static string Engine(System.Action<StringBuilder> ask)
        {
            StringBuilder sb = new StringBuilder(256);
            ask(sb);
            return sb.ToString();
        }

        [Fact]
        public void ProcessTurnsTheOpenStlIntoAToolpathFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            // A 1 by 1 by 1 box, written by the openGLWindow tests' helper.
            string stl = Tests.openGLWindow.Form1Tests.StlBox(Path.Combine(dir, "cube.stl"), 1, 1, 1);
            // Doubled braces in the format string give literal braces, so the path reaches the
            // engine wrapped in braces.
            Module1.doInsightCmd(string.Format("fileOpenJob {{{0}}}", stl), null, 0);
            using (ButtonPanelControl panel = new ButtonPanelControl())
            {
                string reported = null;
                panel.STLProcessCompleteEvent += (s, e) => reported = e.CmbPath;
                // Without zipping, the toolpath is expected as cube.cmb beside the STL.
                panel.ZipCMB = false;
                panel.set_JobPath(new StringBuilder(stl), new StringBuilder(dir));
                panel.Source = PrintSource.Stl;
                panel.Destination = PrintDestination.Process;

                panel.Print(PackOperation.SendPack);

                Assert.EndsWith("cube.cmb", reported);
                Assert.True(File.Exists(Path.Combine(dir, "cube.cmb")));
                Assert.Equal("ok", Engine(sb => Module1.doInsightCmd("set progressResult", sb, sb.Capacity)));
            }
            // Closes the job and removes the folder, so later tests find the engine with no open
            // job.
            Module1.doInsightCmd("fileCloseJob true", null, 0);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void CancelInterruptsAndIsReportedOnce()
        {
            using (ButtonPanelControl panel = new ButtonPanelControl())
            {
                // The cancel handler is private, so it is called by reflection, as a click would
                // call it.
                typeof(ButtonPanelControl).GetMethod("bcCancel_Click", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(panel, new object[] { panel, System.EventArgs.Empty });

                Assert.True(panel.Interrupted());
                Assert.True(panel.printCanceled());
                // printCanceled reports the cancel once, then returns false.
                Assert.False(panel.printCanceled());
            }
            // The interrupt is cleared in all three engines so that it does not stop later tests.
            Module1.doInsightCmd("resetInterrupt", null, 0);
            Module1.doSpdqCmd("resetInterrupt", null, 0);
            Module1.doAdminCmd("resetInterrupt", null, 0);
        }

        [Fact]
        public void TclCommandRunsInTheEngineOfItsDestination()
        {
            new TclCommand.Command(TclCommand.Destination.CLIENT, "setVar h5route admin", new StringBuilder());
            new TclCommand.Command(TclCommand.Destination.PRINTER, "setVar h5route spdq", new StringBuilder());
            new TclCommand.Command(TclCommand.Destination.INSIGHT, "setVar h5route insight", new StringBuilder());
            // The reply builder starts with capacity 2, shorter than admin, and must still come
            // back with the whole value.
            StringBuilder reply = new StringBuilder(2);
            // Each destination set its own engine's variable. The CLIENT read sees admin, and the
            // other two engines are read directly.
            new TclCommand.Command(TclCommand.Destination.CLIENT, "set h5route", reply);

            Assert.Equal("admin", reply.ToString());
            Assert.Equal("spdq", Engine(sb => Module1.doSpdqCmd("set h5route", sb, sb.Capacity)));
            Assert.Equal("insight", Engine(sb => Module1.doInsightCmd("set h5route", sb, sb.Capacity)));
        }

        [Fact]
        public void PrintAddsTheToolpathToAnEmptyPackSendsItAndClearsThePack()
        {
            System.Collections.Generic.List<string> calls = new System.Collections.Generic.List<string>();
            // Both handlers log their calls so the order add, send, clear can be checked.
            ButtonPanelControl.AddToPackEventHandler add = (cmb, copies, id) => { calls.Add("add " + cmb); return true; };
            ButtonPanelControl.PrinterPackingEventHandler pack = op => { calls.Add(op == PackOperation.SendPack ? "send" : op == PackOperation.ClearPack ? "clear" : "other"); return true; };
            ButtonPanelControl.AddToPackEvent += add;
            ButtonPanelControl.PrinterPackingEvent += pack;
            // The events are static, so the handlers are removed in finally even when printing
            // throws.
            try
            {
                using (ButtonPanelControl panel = new ButtonPanelControl())
                {
                    panel.CmbPath = new StringBuilder("/parts/ready.cmb");
                    panel.Print(PackOperation.SendPack);
                }
            }
            finally
            {
                ButtonPanelControl.AddToPackEvent -= add;
                ButtonPanelControl.PrinterPackingEvent -= pack;
            }
            Assert.Equal(new[] { "add /parts/ready.cmb", "send", "clear" }, calls.ToArray());
        }
    }
}
