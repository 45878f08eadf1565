using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace raldeza
{
    /// <summary>
    /// The program's start: the error hooks, the splash, the three engines, then the main window
    /// with the command line.
    /// </summary>
    public static class Program
    {
        [DllImport("insight.dll", EntryPoint = "insightMain", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern Int32 insightMain(Int32 argc, string[] argv);

        // spdq takes its arguments as narrow strings.
        [DllImport("spdqdll.dll", EntryPoint = "spdqMain", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern Int32 spdqMain(Int32 argc, string[] argv);

        [DllImport("admindll.dll", EntryPoint = "adminMain", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern Int32 adminMain(Int32 argc, string[] argv);

        [STAThread]
        public static void Main(string[] args)
        {
            Application.ThreadException += new ThreadExceptionEventHandler(Form1.OnGuiUnhandledException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(Form1.OnUnhandledException);
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // One copy of the program at a time.
            Form1.ManageRaldezaProcess();
            if (Form1._raldezaRunning)
            {
                return;
            }

            Form1._splash = new RaldezaSplash();
            Form1._splash.Show();
            Form1._splash.Update();

            StartEngines();

            Application.Run(new Form1(args));
        }

        /// <summary>
        /// Starts insight, then spdq, then admin, before any command is sent to them.
        /// </summary>
        public static void StartEngines()
        {
            string[] insightArgs = new string[] { "insight", "-interop" };
            insightMain(insightArgs.Length, insightArgs);

            string[] spdqArgs = new string[] { "spdq", "-nographics", "-interop" };
            spdqMain(spdqArgs.Length, spdqArgs);

            string[] adminArgs = new string[] { "admin", "-nographics", "-interop" };
            adminMain(adminArgs.Length, adminArgs);
        }

        /// <summary>
        /// The arguments as one command line, each one holding a space put back in quotes, the
        /// form Form1's parser reads.
        /// </summary>
        public static string CommandLine(string[] args)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string arg in args)
            {
                if (sb.Length > 0)
                {
                    sb.Append(' ');
                }
                sb.Append(arg.Contains(" ") ? String.Format("\"{0}\"", arg) : arg);
            }
            return sb.ToString();
        }
    }
}
