using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using commonnet;
using raldeza;
using Xunit;

namespace Tests.openGLWindow
{
    /// <summary>
    /// The open STL as the main window reports it (Tools > STL Report) and saves it (File > Save
    /// STL As), over the engine stand-in, with private settings and data folders. Run under
    /// xvfb-run.
    /// </summary>
    public class StlReportTests : IDisposable
    {
        private static readonly string[] _env = { "XDG_CONFIG_HOME", "XDG_DATA_HOME", "ENGINE_PRINTERS" };
        private readonly string[] _oldEnv = _env.Select(Environment.GetEnvironmentVariable).ToArray();
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "stlrep-" + Guid.NewGuid().ToString("N"));
        private Form1 _form;

        public StlReportTests()
        {
            for (int i = 0; i < _env.Length; i++)
            {
                Environment.SetEnvironmentVariable(_env[i], Path.Combine(_dir, _env[i]));
            }
            Directory.CreateDirectory(Path.Combine(_dir, "ENGINE_PRINTERS", "P1"));
            File.WriteAllText(Path.Combine(_dir, "ENGINE_PRINTERS", "P1", "printer"), "type hana\nip 127.0.0.1\n");
            Directory.CreateDirectory(Path.Combine(RaldezaUtil.StrataDatadir, "modelers"));
            File.WriteAllText(Path.Combine(RaldezaUtil.StrataDatadir, "modelers", "modeler.setup"), "P1\thana\t127.0.0.1\tlab\t\n");
            Program.StartEngines();
            Module1.doInsightCmd("fileCloseJob false", null, 0);
            Module1.doInsightCmd("set stlUnits inches", null, 0);
            Module1.doInsightCmd("set stlScale 1", null, 0);
            Form1._exitingAppl = false;
        }

        public void Dispose()
        {
            if (_form != null && !_form.IsDisposed)
            {
                Form1._exitingAppl = true;
                _form.Dispose();
            }
            Form1._exitingAppl = false;
            StatusWorker.mutStatus = new Mutex();   // see Form1Tests.Dispose
            Module1.doInsightCmd("fileCloseJob false", null, 0);
            for (int i = 0; i < _env.Length; i++)
            {
                Environment.SetEnvironmentVariable(_env[i], _oldEnv[i]);
            }
        }

        private void Start(string stl)
        {
            _form = new Form1(new[] { stl });
            _form.Show();
            for (int i = 0; i < 20; i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        private void Click(string handler)
        {
            typeof(Form1).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(_form, new object[] { null, EventArgs.Empty });
        }

        /// <summary>Answers the next modal form the window opens (a file dialog too).</summary>
        private static void Answer(Func<Form, bool> act)
        {
            EventHandler idle = null;
            idle = (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(x => x.Visible && x.Modal).ToArray())
                {
                    if (act(f))
                    {
                        Application.Idle -= idle;
                        return;
                    }
                }
            };
            Application.Idle += idle;
        }

        /// <summary>Writes an ASCII STL of the facets, three vertices (x y z) each.</summary>
        private string Stl(string name, params double[][] facets)
        {
            StringBuilder sb = new StringBuilder("solid t\n");
            foreach (double[] f in facets)
            {
                sb.Append(" facet normal 0 0 0\n  outer loop\n");
                for (int k = 0; k < 9; k += 3)
                {
                    sb.AppendFormat(CultureInfo.InvariantCulture, "   vertex {0} {1} {2}\n", f[k], f[k + 1], f[k + 2]);
                }
                sb.Append("  endloop\n endfacet\n");
            }
            sb.Append("endsolid t\n");
            string path = Path.Combine(_dir, name);
            File.WriteAllText(path, sb.ToString());
            return path;
        }

        [Fact]
        public void StlReportCountsTheMeshOfTheOpenPart()
        {
            // Three sides of a tetrahedron (A B C D), a facet with A twice and one of A B E in a line.
            double[] a = { 0, 0, 0 }, b = { 1, 0, 0 }, c = { 0, 1, 0 }, d = { 0, 0, 1 }, e = { 2, 0, 0 };
            Func<double[], double[], double[], double[]> facet = (p, q, r) => p.Concat(q).Concat(r).ToArray();
            string stl = Stl("open.stl", facet(a, c, b), facet(a, b, d), facet(b, c, d), facet(a, a, b), facet(a, b, e));
            Start(stl);
            ListView.ListViewItemCollection rows = null;
            Answer(f =>
            {
                StlReportForm report = f as StlReportForm;
                if (report == null) return false;
                rows = report.Items;
                report.Close();
                return true;
            });

            Click("menuStlReport_Click");

            Func<string, string> value = item => rows.Cast<ListViewItem>().First(i => i.Text == item).SubItems[1].Text;
            Assert.Equal(stl, value("File"));
            Assert.Equal(new[] { "5", "5", "8", "5", "1", "1", "0", "180" },
                new[] { "Facets", "Unique vertices", "Unique edges", "Free edges", "Bad facets", "Very bad facets", "Self intersections", "Memory" }.Select(value));
        }

        [Fact]
        public void SaveStlAsWritesThePartToTheChosenFile()
        {
            double[] a = { 0, 0, 0 }, b = { 1, 0, 0 }, c = { 0, 1, 0 }, d = { 0, 0, 1 };
            Start(Stl("part.stl", a.Concat(c).Concat(b).ToArray(), a.Concat(b).Concat(d).ToArray()));
            string saved = Path.Combine(_dir, "saved.stl");
            Answer(f =>
            {
                // the file dialog's name box (its type list is a drop-down list)
                ComboBox name = f.Controls.OfType<ComboBox>().FirstOrDefault(x => x.DropDownStyle == ComboBoxStyle.DropDown);
                if (name == null || f.AcceptButton == null) return false;
                name.Text = saved;
                ((Button)f.AcceptButton).PerformClick();
                return true;
            });

            Click("menuSaveAs_Click");

            // a binary STL of the two facets
            Assert.Equal(84 + 50 * 2, new FileInfo(saved).Length);
        }
    }
}
