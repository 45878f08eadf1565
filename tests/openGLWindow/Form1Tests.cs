/*
 * Drives the openGLWindow main window, Form1, both in this process and through separate program
 * runs, checking its settings file, recent files, command line, menus, drag and drop, reports and
 * tabs. Each test gets fresh private folders and a reset engine from the constructor, and Start
 * builds and shows a Form1 kept in _form so Dispose can tear it down. Private members are reached
 * by reflection through Call and Get, and engine state is read back with "set" queries through
 * Insight. RunProgram starts the built program under mono, and its results are read from the
 * settings file, an output folder or a printer's queue file.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using commonnet;
using raldeza;
using RaldezaControls;
using TD.SandDock;
using Xunit;

namespace Tests.openGLWindow
{
    /// <summary>
    /// The main window as Program.Main makes it (engines started, Form1 with the arguments),
    /// over the engine stand-in with two simulated printers at 127.0.0.1 listed in modeler.setup,
    /// and private settings and data folders (XDG_CONFIG_HOME, XDG_DATA_HOME). Run under xvfb-run.
    /// </summary>
    public class Form1Tests : IDisposable
    {
        /// <summary>
        /// A fresh temp folder for each test instance; the XDG folders, the printer folders and
        /// every file a test writes live under it.
        /// </summary>
        private readonly string _dir;
        /// <summary>
        /// The window built by Start or by a test, disposed in Dispose; null when a test makes
        /// none.
        /// </summary>
        private Form1 _form;

        /// <summary>
        /// The environment variables are set first, then the printer folders and modeler.setup are
        /// written, and the engines are started last, so they start with all of these in place.
        /// Each printer gets a folder holding a "printer" file and a tab-separated line in
        /// modeler.setup.
        /// </summary>
        public Form1Tests()
        {
            _dir = Path.Combine(Path.GetTempPath(), "f1-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(_dir, "config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(_dir, "data"));
            string printers = Path.Combine(_dir, "printers");
            Environment.SetEnvironmentVariable("ENGINE_PRINTERS", printers);
            StringBuilder setup = new StringBuilder();
            foreach (string p in new[] { "P1", "P2" })
            {
                Directory.CreateDirectory(Path.Combine(printers, p));
                File.WriteAllText(Path.Combine(printers, p, "printer"), "type hana\nip 127.0.0.1\nmodelerStatus Idle\n");
                setup.AppendFormat("{0}\thana\t127.0.0.1\tlab\t\n", p);
            }
            Directory.CreateDirectory(Path.Combine(RaldezaUtil.StrataDatadir, "modelers"));
            File.WriteAllText(Path.Combine(RaldezaUtil.StrataDatadir, "modelers", "modeler.setup"), setup.ToString());

            // The engine is reset here so each test starts with no job open, STL units in inches
            // and scale 1, whatever the test before it left.
            Program.StartEngines();
            Module1.doInsightCmd("fileCloseJob false", null, 0);
            Module1.doInsightCmd("set stlUnits inches", null, 0);
            Module1.doInsightCmd("set stlScale 1", null, 0);
            Form1._exitingAppl = false;
        }

        /// <summary>
        /// The static exit flag is set only while the window is disposed and is then cleared, since
        /// it is static and the next test's window must start with it false.
        /// </summary>
        public void Dispose()
        {
            if (_form != null && !_form.IsDisposed)
            {
                Form1._exitingAppl = true;
                _form.Dispose();
            }
            Form1._exitingAppl = false;
            // The window's printer selector stopped status, which closes StatusWorker's shared
            // mutex (the program does so only at exit): the next test gets a fresh one.
            StatusWorker.mutStatus = new Mutex();
        }

        private Form1 Start(params string[] args)
        {
            // The window is kept in _form so Dispose tears it down even when an assertion fails,
            // and the pump lets the show and load handlers run before the test looks.
            _form = new Form1(args);
            _form.Show();
            Pump();
            return _form;
        }

        private static void Pump()
        {
            // Twenty rounds of DoEvents with a 10 ms sleep give queued messages and timers about
            // 200 ms of pumping on the test thread.
            for (int i = 0; i < 20; i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        private static object Call(object o, string name, params object[] args)
        {
            // This takes the first instance method, public or not, that has this name, the same
            // number of parameters, and each argument either null or an instance of its parameter
            // type, which chooses between overloads by the arguments' runtime types. With no
            // match, First throws InvalidOperationException, and an exception inside the method
            // comes back wrapped in TargetInvocationException.
            MethodInfo m = o.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .First(x => x.Name == name && x.GetParameters().Length == args.Length
                    && x.GetParameters().Select((p, i) => args[i] == null || p.ParameterType.IsInstanceOfType(args[i])).All(ok => ok));
            return m.Invoke(o, args);
        }

        private static T Get<T>(object o, string name)
        {
            // A missing field makes GetField return null and this line throw
            // NullReferenceException, and a field of another type makes the cast throw.
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
        }

        private static string Insight(string cmd)
        {
            // The reply buffer holds 512 characters; a "set name" command without a value answers
            // with the current value, for example "true" for stlIsOpen.
            StringBuilder sb = new StringBuilder(512);
            Module1.doInsightCmd(cmd, sb, sb.Capacity);
            return sb.ToString();
        }

        private static string StatusText()
        {
            string text = "";
            StatusMsgType type = StatusMsgType.Info;
            // Only the text is returned; the message type that GetStatusText fills in is dropped.
            RaldezaStatusBar.GetStatusText(ref text, ref type);
            return text;
        }

        /// <summary>
        /// Writes the box into the test's own folder and returns its full path.
        /// </summary>
        private string Stl(string name, double x, double y, double z) => StlBox(Path.Combine(_dir, name), x, y, z);

        /// <summary>Writes an ASCII STL box of the given size (in the file's units) to path.</summary>
        internal static string StlBox(string path, double x, double y, double z)
        {
            // Bit 0 of the corner number picks x, bit 1 picks y and bit 2 picks z, so corner 5
            // (binary 101) is (x, 0, z) and corner 7 is (x, y, z).
            double[][] v = new double[8][];
            for (int i = 0; i < 8; i++)
            {
                v[i] = new[] { (i & 1) * x, ((i >> 1) & 1) * y, ((i >> 2) & 1) * z };
            }
            // Twelve triangles, two for each side of the box, each listed by corner numbers.
            int[][] faces = { new[] { 0, 2, 1 }, new[] { 1, 2, 3 }, new[] { 4, 5, 6 }, new[] { 5, 7, 6 }, new[] { 0, 1, 4 }, new[] { 1, 5, 4 },
                              new[] { 2, 6, 3 }, new[] { 3, 6, 7 }, new[] { 0, 4, 2 }, new[] { 2, 4, 6 }, new[] { 1, 3, 5 }, new[] { 3, 7, 5 } };
            StringBuilder sb = new StringBuilder("solid box\n");
            foreach (int[] f in faces)
            {
                sb.Append(" facet normal 0 0 0\n  outer loop\n");
                foreach (int k in f)
                {
                    // The invariant culture keeps '.' as the decimal point on any locale, so 2.5
                    // is never written as 2,5.
                    sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "   vertex {0} {1} {2}\n", v[k][0], v[k][1], v[k][2]);
                }
                sb.Append("  endloop\n endfacet\n");
            }
            sb.Append("endsolid box\n");
            File.WriteAllText(path, sb.ToString());
            return path;
        }

        /// <summary>
        /// Runs the program itself (Program.Main) with a command line, as a user would start it;
        /// true when it ended by itself within a minute, with exit code 0.
        /// </summary>
        private static bool RunProgram(string arguments)
        {
            // The program's own assembly, found from Form1's type, is started under mono with its
            // path quoted and the arguments appended as given. The child inherits this process's
            // environment, so it sees the test's XDG and printer folders.
            System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo("mono",
                string.Format("\"{0}\" {1}", typeof(Form1).Assembly.Location, arguments));
            psi.UseShellExecute = false;
            // MONO_IOMAP=all makes Mono map backslashes and letter case in paths, and the
            // Windows-style paths passed to the program rely on this.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            // The engines' temp folder is the test's own: any other program or engine that shuts
            // down on this machine empties the shared one, which could take the program's pack.
            psi.EnvironmentVariables["ENGINE_TEMP_DIR"] = Path.Combine(Environment.GetEnvironmentVariable("XDG_DATA_HOME"), "engine-temp");
            using (System.Diagnostics.Process p = System.Diagnostics.Process.Start(psi))
            {
                // A run that hasn't ended within 60 seconds is killed and counts as failed, like
                // one that ends with a nonzero exit code.
                if (p.WaitForExit(60000))
                {
                    return p.ExitCode == 0;
                }
                p.Kill();
                return false;
            }
        }

        private string SettingsFile
        {
            // The file that Form1 reads at start and writes at exit, as the tests below show.
            get { return Path.Combine(RaldezaUtil.GetUserAppDataPath(false), "Form1Settings.dat"); }
        }

        // ---- the start, settings and MRU ----

        [Fact]
        public void SettingsAreSavedOnExitAndRestoredAtTheNextStart()
        {
            string part = Stl("part.stl", 1, 1, 1);
            // The first run opens the part and exits, which writes the settings with the part as a
            // recent file.
            Assert.True(RunProgram(string.Format("\"{0}\" /exit", part)));
            // The second start restores the recent file and saves it again on exit.
            Assert.True(RunProgram("/exit"));

            // The sections are separate BinaryFormatter objects that must be read back in order,
            // and only the last one read is kept.
            object section = null;
            using (FileStream fs = new FileStream(SettingsFile, FileMode.Open))
            {
                // six control sections, then the window's own
                for (int i = 0; i < 7; i++)
                {
                    section = new BinaryFormatter().Deserialize(fs);
                }
            }
            // The menu keeps Windows separators.
            Assert.Equal(part.Replace('/', '\\'), ((Form1Settings)section).MruNames[0]);
            // The frame too, which the next start sizes the window from.
            Assert.False(((Form1Settings)section).WindowSize.IsEmpty);
        }

        [Fact]
        public void DamagedSettingsFileIsReportedAndMissingOneGivesDefaults()
        {
            // A fresh XDG folder means there is no settings file yet. A Form1 that is built but
            // never shown reports no settings error and takes its display units from the UI
            // culture: inches for en-US and mm otherwise.
            Assert.False(File.Exists(SettingsFile));
            Form1 fresh = new Form1(new string[0]);
            Assert.False(Get<bool>(fresh, "_settingsError"));
            Assert.Equal(Thread.CurrentThread.CurrentUICulture.Name == "en-US" ? "inches" : "mm", Get<DisplayUnits>(fresh, "_displayUnits").Units);
            fresh.Dispose();

            // Text that BinaryFormatter can't read sets the error flag during Start and puts the
            // load-failure message on the status bar.
            File.WriteAllText(SettingsFile, "not a settings file");
            Start();
            Assert.True(Get<bool>(_form, "_settingsError"));
            Assert.Equal(Form1.rmStr.GetString("Form1.LoadUserSettingsFailed"), StatusText());
        }

        [Fact]
        public void SettingsFileWhoseWindowSectionIsAnotherTypeDoesNotStopTheStart()
        {
            // The first run makes the settings file whose first six sections are reused below.
            Assert.True(RunProgram("/exit"));
            object[] sections = new object[6];
            using (FileStream fs = new FileStream(SettingsFile, FileMode.Open))
            {
                for (int i = 0; i < 6; i++)
                {
                    sections[i] = new BinaryFormatter().Deserialize(fs);
                }
            }
            // The pack section written twice: the window's section reads as the pack's.
            using (FileStream fs = new FileStream(SettingsFile, FileMode.Create))
            {
                foreach (object section in sections.Concat(new[] { sections[5] }))
                {
                    new BinaryFormatter().Serialize(fs, section);
                }
            }
            // The next start keeps the first run's settings and runs on to its exit.
            Assert.True(RunProgram("/exit"));
        }

        [Fact]
        public void RecentFilesKeepTheNewestFirstWithoutRepeatsOrMissingFiles()
        {
            Form1 form = Start();
            string a = Stl("a.stl", 1, 1, 1), b = Stl("b.stl", 1, 1, 1), c = Stl("c.stl", 1, 1, 1);
            // Adding a, b, c and then a again moves a to the front without repeating it, giving a,
            // c, b.
            foreach (string f in new[] { a, b, c, a })
            {
                Call(form, "Update_MRU", f);
            }
            File.Delete(b);
            // An empty name adds no file; after this call, b is no longer shown because its file
            // is gone.
            Call(form, "Update_MRU", "");
            // Only visible items count, so the unused third entry is left out, and each text
            // starts with an "&n " accelerator.
            string[] menu = new[] { "menuMRU1", "menuMRU2", "menuMRU3" }.Select(m => Get<MenuItem>(form, m)).Where(m => m.Visible).Select(m => m.Text).ToArray();
            // The menu keeps Windows separators.
            Assert.Equal(new[] { "&1 " + a.Replace('/', '\\'), "&2 " + c.Replace('/', '\\') }, menu);
        }

        // ---- the command line ----

        [Fact]
        public void CommandLineIsParsedWithQuotedNamesAndDefaultsForUnknownWords()
        {
            // The list sits in a folder whose name has a space, so the quoted /cmblist value has
            // to keep that name whole.
            string list = Path.Combine(Directory.CreateDirectory(Path.Combine(_dir, "my lists")).FullName, "list.txt");
            File.WriteAllText(list, "gear.cmb\n");
            Form1 form = new Form1(new string[0]);
            _form = form;
            // ParseCommandLine takes the whole line as one string and stores each value as text in
            // a field of the window.
            Call(form, "ParseCommandLine", "/stlunits feet /stlscale 2.5 /rotatex 90 /copies 3 /modeler \"Lab Printer 2\" /print foo /partinterior bogus /supportstyle sparse /cmbtowerheight full /cmbname out/job /minimize \"my part.stl\" /cmblist \"" + list + "\"");
            // Values the parser doesn't know fall back to defaults: "feet" gives "inches", "foo"
            // gives "pack" and "bogus" gives "solid".
            Assert.Equal("inches", Get<string>(form, "_stlunits"));
            Assert.Equal("2.5", Get<string>(form, "_stlscale"));
            Assert.Equal("90", Get<string>(form, "_rotatex"));
            Assert.Equal("3", Get<string>(form, "_copies"));
            Assert.Equal("Lab Printer 2", Get<string>(form, "_modeler"));
            Assert.Equal("pack", Get<string>(form, "_print"));
            Assert.Equal("solid", Get<string>(form, "_partinterior"));
            Assert.Equal("sparse", Get<string>(form, "_supportstyle"));
            Assert.Equal("full", Get<string>(form, "_cl_TowerHeight"));
            // The name gets ".cmb.gz" added and keeps its folder part, with this system's
            // separators.
            Assert.EndsWith(Path.Combine("out", "job.cmb.gz"), Get<string>(form, "_cmbname"));
            Assert.Equal("true", Get<string>(form, "_minimizeWindow"));
            Assert.Equal("my part.stl", Get<StringBuilder>(form, "_stl").ToString());
            Assert.Equal(new[] { "gear.cmb" }, Get<ArrayList>(form, "_cmbList").ToArray());
        }

        [Fact]
        public void CommandsOutOfRangeAreRefusedWithTheirMessage()
        {
            // ProcessCommand returns the refusal message, or an empty string when the command is
            // taken.
            Start(Stl("cube.stl", 2, 2, 2));
            Assert.Equal("true", Insight("set stlIsOpen"));
            Assert.Equal(Form1.rmStr.GetString("Form1.InvalidScaleFactor"), Call(_form, "ProcessCommand", CommandOpcode.SCALE, "0"));
            // A scale of 0 and a turn of 360 degrees are out of range, while the -90 below is
            // taken.
            Assert.Equal(Form1.rmStr.GetString("Form1.InvalidRotationAngle"), Call(_form, "ProcessCommand", CommandOpcode.ROTATE_X, "360"));
            // A word where a number belongs is refused the same way.
            Assert.Equal(Form1.rmStr.GetString("Form1.InvalidScaleFactor"), Call(_form, "ProcessCommand", CommandOpcode.SCALE, "double"));
            Assert.Equal(Form1.rmStr.GetString("Form1.InvalidRotationAngle"), Call(_form, "ProcessCommand", CommandOpcode.ROTATE_Z, "ninety"));
            Assert.Equal("", Call(_form, "ProcessCommand", CommandOpcode.ROTATE_X, "-90"));
            Call(_form, "ProcessCommand", CommandOpcode.COPIES, "4");
            // A copy count that isn't a number gives no message and leaves the count at the 4 set
            // just before.
            Assert.Equal("", Call(_form, "ProcessCommand", CommandOpcode.COPIES, "many"));
            Assert.Equal(4, Get<PrinterOptions.PrinterOptionsControl>(_form, "printerOptionsControl1").Copies);
        }

        [Fact]
        public void CommandLineOpensTheStlScalesItAndSetsItsUnits()
        {
            string part = Stl("cube.stl", 20, 20, 20);
            // The options come as separate arguments here, and the window title takes the part's
            // name without its extension.
            Start("/stlunits", "mm", "/stlscale", "2", part);
            Assert.Equal("true", Insight("set stlIsOpen"));
            Assert.Equal("mm", Insight("set stlUnits"));
            Assert.Equal("2", Insight("set stlScale"));
            Assert.Equal("openGLWindow - cube", _form.Text);
        }

        [Fact]
        public void CommandLineProcessesTheStlIntoTheCmbFolderPrintsOnTheNamedPrinterAndExits()
        {
            string outDir = Directory.CreateDirectory(Path.Combine(_dir, "out")).FullName;
            // A value starting with "/" would read as an option: the folder is given Windows-style.
            Assert.True(RunProgram(string.Format("/modeler P2 /stlscale 2 /cmbpath \"{0}\" /print download \"{1}\" /exit", outDir.Replace('/', '\\'), Stl("gear.stl", 1, 1, 1))));
            // Exactly one output file for the part must appear in the folder given with /cmbpath.
            string cmb = Assert.Single(Directory.GetFiles(outDir, "gear*.cmb*"));
            Assert.Matches(@"boundingBox \{[^}]* 2\.000000\}", File.ReadAllText(cmb));   // the 1 inch cube, scaled twice
            // Printing with download on P2 adds the job to P2's queue file and leaves P1's queue,
            // if there is one, without it.
            Assert.Contains("gear", File.ReadAllText(Path.Combine(_dir, "printers", "P2", "queue")));
            Assert.False(File.Exists(Path.Combine(_dir, "printers", "P1", "queue")) && File.ReadAllText(Path.Combine(_dir, "printers", "P1", "queue")).Contains("gear"));
        }

        [Fact]
        public void CommandLineSendsAPackOfCmbsListedInAFile()
        {
            StringBuilder list = new StringBuilder();
            foreach (string name in new[] { "gear", "bracket" })
            {
                string cmb = Path.Combine(_dir, name + ".cmb");
                // Each .cmb is a minimal toolpath file written as text, and the list holds one
                // full path per line.
                File.WriteAllText(cmb, "majorVersion 9\nminorVersion 2\nmachineType {hana}\npartMaterial {ABSplus}\nsupportMaterial {SR30}\n" +
                    "sliceHeight 0.01\nnumLayers 100\nboundingBox {3 2 0 4 3 1}\ncontour {3 2 4 2 4 3 3 3}\n");
                list.AppendLine(cmb);
            }
            File.WriteAllText(Path.Combine(_dir, "list.txt"), list.ToString());
            // The list is given Windows-style, as the other paths of the command line.
            Assert.True(RunProgram(string.Format("/cmblist \"{0}\" /modeler P2 /print download /exit", Path.Combine(_dir, "list.txt").Replace('/', '\\'))));
            // The queue shows the pack under a name starting "Pack_gear", gear being the first
            // file in the list.
            Assert.Contains("Pack_gear", File.ReadAllText(Path.Combine(_dir, "printers", "P2", "queue")));
        }

        [Fact]
        public void ScheduleTabLoadsTheSystemViewWhenStatusStartsAndItStaysBehindTheGanttLicence()
        {
            // RaldezaUtil caches the application id in two static fields. Setting both makes the
            // program act as OBDAVIA without reading the id again, and the finally block restores
            // them so later tests see the real id.
            FieldInfo id = typeof(RaldezaUtil).GetField("_appId", BindingFlags.NonPublic | BindingFlags.Static);
            FieldInfo read = typeof(RaldezaUtil).GetField("_appIdRead", BindingFlags.NonPublic | BindingFlags.Static);
            object oldId = id.GetValue(null), oldRead = read.GetValue(null);
            id.SetValue(null, ApplicationID.OBDAVIA);
            read.SetValue(null, true);
            // The refusal is only logged.
            StringWriter log = new StringWriter();
            System.Diagnostics.TextWriterTraceListener listener = new System.Diagnostics.TextWriterTraceListener(log);
            // Debug output is copied into log so the logged licence refusal can be matched.
            System.Diagnostics.Debug.Listeners.Add(listener);
            try
            {
                // Showing the window starts status (printers are listed), which starts the view.
                Form1 form = Start();
                Assert.Matches("StartOBDAVIAStatus: \\[[^\\]]*LicenseException", log.ToString());
                // With the licence refused, no view is made and the schedule tab holds no user
                // control.
                Assert.Null(Get<UserControl>(form, "obdaviaView"));
                Assert.Empty(Get<TabbedDocument>(form, "scheduleTab").Controls.OfType<UserControl>());
            }
            finally
            {
                System.Diagnostics.Debug.Listeners.Remove(listener);
                id.SetValue(null, oldId);
                read.SetValue(null, oldRead);
            }
        }

        // ---- File, View, Tools, Help ----

        [Fact]
        public void FileOpenFromRecentFilesAndCloseFollowTheEngine()
        {
            Form1 form = Start();
            string part = Stl("bracket.stl", 2, 1, 1);
            Call(form, "Update_MRU", part);
            // Clicking the first recent file opens it in the engine, titles the window with the
            // part's name and enables Close.
            Call(form, "menuMRU_Click", Get<MenuItem>(form, "menuMRU1"), EventArgs.Empty);
            Assert.Equal("true", Insight("set stlIsOpen"));
            Assert.Equal("openGLWindow - bracket", form.Text);
            Assert.True(Get<MenuItem>(form, "menuClose").Enabled);
            // Process saves it under its own name, beside it.
            Assert.Equal("bracket.cmb.gz", Path.GetFileName(global::ButtonPanel.ButtonPanelControl._buttons.CmbPath.ToString().Replace('\\', '/')));

            // Close empties the engine, gives the window its bare title and disables Close again.
            Call(form, "menuClose_Click", null, EventArgs.Empty);
            Assert.Equal("false", Insight("set stlIsOpen"));
            Assert.Equal("openGLWindow", form.Text);
            Assert.False(Get<MenuItem>(form, "menuClose").Enabled);
        }

        [Fact]
        public void DroppedStlIsOpenedAndOtherFilesAreNotAccepted()
        {
            Form1 form = Start();
            DataObject other = new DataObject(DataFormats.FileDrop, new[] { Path.Combine(_dir, "notes.txt") });
            // The effect starts as None, so the assertion shows that DragEnter did not accept a
            // file that isn't an STL.
            DragEventArgs enter = new DragEventArgs(other, 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
            Call(form, "Form1_DragEnter", form, enter);
            Assert.Equal(DragDropEffects.None, enter.Effect);

            DataObject stl = new DataObject(DataFormats.FileDrop, new[] { Stl("dropped.stl", 1, 1, 1) });
            // A dropped STL is opened as it would be from the menu, which the title shows.
            Call(form, "Form1_DragDrop", form, new DragEventArgs(stl, 0, 0, 0, DragDropEffects.All, DragDropEffects.All));
            Assert.Equal("openGLWindow - dropped", form.Text);
        }

        [Fact]
        public void ViewMenuSwitchesTheEnginesDisplay()
        {
            Form1 form = Start(Stl("cube.stl", 2, 2, 2));
            MenuItem shade = Get<MenuItem>(form, "menuShadeToolpathDisplay");
            bool before = shade.Checked;
            // The menu handler flips the engine's shadeToolpath setting, which reads back as
            // lower-case "true" or "false".
            Call(form, "menuDisplayChange_Click", shade, EventArgs.Empty);
            Assert.Equal((!before).ToString().ToLower(), Insight("set shadeToolpath"));

            Call(form, "menuDisplayChange_Click", Get<MenuItem>(form, "menuStlDisplay"), EventArgs.Empty);
            // The popup handler sets the check marks from the engine, so afterwards the STL item's
            // check must match viewSTL.
            Call(form, "menuPreviewDisplay_Popup", null, EventArgs.Empty);
            Assert.Equal(Insight("set viewSTL") == "true", Get<MenuItem>(form, "menuStlDisplay").Checked);
        }

        [Fact]
        public void ProcessingHistoryOpensTheFullWindowAndClosingBringsTheTabsBack()
        {
            Form1 form = Start();
            // With no history file yet, the menu puts a message on the status bar.
            Call(form, "menuProcessingHistory_Click", null, EventArgs.Empty);
            Assert.Equal(Form1.rmStr.GetString("Form1.ProcessingHistoryEmpty"), StatusText());

            // (its constructor reads the entry assembly, which a test host hasn't)
            PartSummaryInfo psi = (PartSummaryInfo)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(PartSummaryInfo));
            psi.StlPath = "x.stl";
            psi.StlSize = new float[3];
            // One serialized entry in the window's history file is enough for the menu to open the
            // history.
            using (FileStream fs = new FileStream(Get<string>(form, "_stlHistoryFileName"), FileMode.Create))
            {
                new BinaryFormatter().Serialize(fs, psi);
            }
            Call(form, "menuProcessingHistory_Click", null, EventArgs.Empty);
            // The history takes the left dock window, and Open is disabled while it shows.
            DockableWindow left = Get<DockableWindow>(form, "dctLeftDockWindow");
            Assert.True(left.IsOpen);
            Assert.Same(Get<ProcessHistoryControl>(form, "processHistoryControl"), left.Controls[0]);
            Assert.False(Get<MenuItem>(form, "menuOpen").Enabled);

            // After Close, the dock window is shut, Open is enabled again and the tabs' container
            // is visible.
            form.Close();
            Assert.False(left.IsOpen);
            Assert.True(Get<MenuItem>(form, "menuOpen").Enabled);
            Assert.True(Get<DocumentContainer>(form, "doc").Visible);
        }

        [Fact]
        public void PrintSlicesThePartAgainAfterItIsTurnedOrScaled()
        {
            // /cmboverwrite lets each print write over box.cmb.gz, so every print below reads a
            // fresh file.
            Form1 form = Start("/cmboverwrite", Stl("box.stl", 1, 2, 3));
            global::ButtonPanel.ButtonPanelControl buttons = global::ButtonPanel.ButtonPanelControl._buttons;
            // (the window's handler of a saved toolpath records the part with the entry assembly's
            // version, which a test host hasn't)
            buttons.STLProcessCompleteEvent = (s, e) => { };
            string cmb = Path.Combine(_dir, "box.cmb.gz");
            // Each print clicks the button panel's Print button and returns the numLayers value of
            // the written toolpath.
            Func<string> print = () =>
            {
                Get<Button>(buttons, "bcPrint").PerformClick();
                return System.Text.RegularExpressions.Regex.Match(File.ReadAllText(cmb), @"numLayers (\d+)").Groups[1].Value;
            };
            // The 1 x 2 x 3 box stands 3 tall, giving 300 layers, 100 for each unit of height.
            Assert.Equal("300", print());

            Get<TabbedDocument>(form, "preferencesTab").Activate();
            OrientPanel.OrientPanelControl orient = Get<OrientPanel.OrientPanelControl>(form, "orientPanelControl1");
            Get<ComboBox>(orient, "cbAngle").Text = "90";
            Get<Button>(orient, "bcRotateX").PerformClick();
            // Turning 90 degrees about X stands the box on its 2-long side, so the height becomes
            // 2 and the print gives 200 layers.
            Assert.Equal("200", print());

            Get<TabbedDocument>(form, "generalTab").Activate();
            PrinterOptions.PrinterOptionsControl options = Get<PrinterOptions.PrinterOptionsControl>(form, "printerOptionsControl1");
            Get<TextBox>(options, "tbScale").Text = "2";
            Get<Button>(options, "bcScale").PerformClick();
            // Scaling by 2 after the turn doubles the height to 4, giving 400 layers.
            Assert.Equal("400", print());
        }

        [Fact]
        public void PrintScreenCapturesTheWindowWithItsControls()
        {
            Form1 form = Start(Stl("cube.stl", 2, 2, 2));
            // on the screen whole: each window a run makes opens lower right of the one before
            form.Location = Point.Empty;
            Pump();
            using (Bitmap image = (Bitmap)Call(form, "CaptureScreen"))
            {
                System.Collections.Generic.HashSet<int> colours = new System.Collections.Generic.HashSet<int>();
                // Every fourth pixel in each direction is sampled; more than three distinct
                // colours shows the capture holds the drawn controls and is not a blank area.
                for (int x = 0; x < image.Width; x += 4)
                {
                    for (int y = 0; y < image.Height; y += 4)
                    {
                        colours.Add(image.GetPixel(x, y).ToArgb());
                    }
                }
                Assert.True(colours.Count > 3, colours.Count + " colours");
            }
        }

        [Fact]
        public void StlReportListsTheOpenPartAndItsMesh()
        {
            string stl = Stl("cube.stl", 2, 1, 3);
            Start(stl);
            // The display units are set to inches so the size row shows the box in the units it
            // was written in.
            Get<DisplayUnits>(_form, "_displayUnits").SetUnits(this, "inches");
            ListView.ListViewItemCollection rows = null;
            // Dialogs.Answer runs the menu handler and handles the modal report with the callback,
            // which copies the report's rows and closes it so the handler returns.
            Tests.commonnet.Dialogs.Answer(() => Call(_form, "menuStlReport_Click", null, EventArgs.Empty),
                Tests.commonnet.Dialogs.On<StlReportForm>(report =>
                {
                    rows = report.Items;
                    report.Close();
                }));

            // value finds the first row whose text starts with the given name and returns its
            // second column.
            Func<string, string> value = item => rows.Cast<ListViewItem>().First(i => i.Text.StartsWith(item)).SubItems[1].Text;
            Assert.StartsWith(string.Format("{0:F3} x {1:F3} x {2:F3}", 2.0, 1.0, 3.0), value("Size"));
            Assert.Equal(stl, value("File"));
            // A box mesh has 12 triangles, 8 corners and 18 edges (the box's 12 edges plus one
            // diagonal per face), and it is closed, so it has no free or bad facets.
            Assert.Equal(new[] { "12", "8", "18", "0", "0" },
                new[] { "Facets", "Unique vertices", "Unique edges", "Free edges", "Bad facets" }.Select(value));
        }

        [Fact]
        public void SaveStlAsWritesThePartToTheChosenFile()
        {
            Start(Stl("part.stl", 1, 1, 1));
            string saved = Path.Combine(_dir, "saved.stl");
            // Dialogs.File answers the save dialog with the chosen path.
            Tests.commonnet.Dialogs.Answer(() => Call(_form, "menuSaveAs_Click", null, EventArgs.Empty),
                Tests.commonnet.Dialogs.File(name => saved));

            // a binary STL of the box's twelve facets
            Assert.Equal(84 + 50 * 12, new FileInfo(saved).Length);
        }

        [Fact]
        public void DynamicHelpClosesAndOpensAndFollowsTheTab()
        {
            Form1 form = Start();
            DockableWindow help = Get<DockableWindow>(form, "dctDynamicHelp");
            // Dynamic help is open after the start, so the first click closes it and the second
            // opens it again.
            Call(form, "menuHelpDynamic_Click", null, EventArgs.Empty);
            Assert.False(help.IsOpen);
            Call(form, "menuHelpDynamic_Click", null, EventArgs.Empty);
            Assert.True(help.IsOpen);

            // Activating the pack tab sets the help context to the getting-started topic and the
            // pack topic.
            Get<TabbedDocument>(form, "packTab").Activate();
            Assert.Equal(new[] { "GettingStarted", "Pack" }, Get<DynHelpControl.DynHelp>(form, "dynHelp1").Context);
        }

        // ---- the tabs ----

        [Fact]
        public void EachTabTakesTheButtonPanelAndSetsTheCommandContext()
        {
            Form1 form = Start();
            // Each tab is paired with the command context that the button panel should get when
            // the tab is activated.
            var tabs = new[] { Tuple.Create("preferencesTab", global::ButtonPanel.CommandContext.ORIENT), Tuple.Create("packTab", global::ButtonPanel.CommandContext.PACKING),
                               Tuple.Create("statusTab", global::ButtonPanel.CommandContext.STATUS), Tuple.Create("scheduleTab", global::ButtonPanel.CommandContext.SCHEDULE),
                               Tuple.Create("servicesTab", global::ButtonPanel.CommandContext.SERVICES), Tuple.Create("generalTab", global::ButtonPanel.CommandContext.GENERAL) };
            foreach (var t in tabs)
            {
                TabbedDocument tab = Get<TabbedDocument>(form, t.Item1);
                tab.Activate();
                // The button panel is one static control that moves into whichever tab is active
                // and takes that tab's context.
                Assert.Equal(t.Item2, global::ButtonPanel.ButtonPanelControl._buttons.Context);
                Assert.Same(tab, global::ButtonPanel.ButtonPanelControl._buttons.Parent);
            }
            // After all the moves, the preview control is still in its anchor panel on the window.
            Assert.Same(Get<Panel>(form, "pnlPreviewAnchor"), Get<Control>(form, "gbcPreview").Parent);
        }
    }
}
