using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using Telnedex.Insight;
using Telnedex.Insight.Interop;

namespace Telnedex.Insight
{
    /// <summary>
    /// This class is a singleton that provides access to the Insight namespace software, which is 
    /// implemented in the insight.dll unmanaged DLL.  In addition, it implicitly manages the copy
    /// of admin.dll loaded into the same process, through the AdminInvoker class.
    /// </summary>
    public sealed class InsightAPI : IInsightAPI
    {
        private const String ProductEnvVar = "STRATAPROD";
        private const String VersionEnvVar = "STRATAVER";

        private static volatile InsightAPI instance;
        private static object syncRoot = new Object();

        private InsightVars vars;
        private InsightSTL stl;
        private InsightCMB cmb;
        private InsightJob job;
        private InsightPrinter printer;

        private InsightAPI()
        {
            // Set before the native libraries start, so they can read the values during startup.
            Environment.SetEnvironmentVariable(ProductEnvVar, APIStaticVars.Product,
                EnvironmentVariableTarget.Process);
            Environment.SetEnvironmentVariable(VersionEnvVar, APIStaticVars.Version,
                EnvironmentVariableTarget.Process);

            // Need to accommodate non-interactive (no graphics) mode for API but need
            // to also set an application name to accomodate restoring license lookup
            // tables in the original ProductInformation.txt file
            String[] args = new String[] { "insight", "-nographics", "-nogl", "-interop",
                "-applicationName", APIStaticVars.Product };
            // Order matters: Insight, then Spdq, then Admin are started before any variable is set
            // or progress is registered.
            InsightInvoker.Instance.Invoke (new APIDelegates.MainDelegate(InsightInterop.insightMain),
                args.Length, args);

            String[] Spdqargs = new String[] { "spdq", "-nographics", "-interop" };
            SpdqInvoker.Instance.Invoke (new APIDelegates.MainDelegate(SpdqInterop.spdqMain),
                Spdqargs.Length, Spdqargs);

            String[] AdminArgs = new String[] { "admin", "-nographics", "-interop" };
            AdminInvoker.Instance.Invoke (new APIDelegates.MainDelegate(AdminInterop.adminMain),
                AdminArgs.Length, AdminArgs);

            // Forces the progress callback to be registered before any command can report
            // progress.
            InsightProgress.ForceInit();

            this.vars = new InsightVars();
            this.stl = new InsightSTL();
            this.cmb = new InsightCMB();
            this.job = new InsightJob();
            this.printer = new InsightPrinter();

            // Runs last, because it sends commands to the already started Insight library.
            SetDefaultVariableValues();
        }

        public static IInsightAPI API
        {
            get
            {
                // Double-checked locking; the volatile field keeps other threads from seeing a
                // partly built instance.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new InsightAPI();
                    }
                }

                return instance;
            }
        }

        public IInsightVars Vars
        {
            get { return this.vars; }
        }

        public IInsightSTL STL
        {
            get { return this.stl; }
        }

        public IInsightCMB CMB
        {
            get { return this.cmb; }
        }

        public IInsightJob Job
        {
            get { return this.job; }
        }

        public IInsightPrinter Printer
        {
            get { return this.printer; }
        }

        public CultureInfo UICulture
        {
            get
            {
                return InsightProgress.UICulture;
            }
            set
            {
                InsightProgress.UICulture = value;
            }
        }

        // CR 7820 - Set a bunch of API-specific variable defaults that differ from the UI
        private void SetDefaultVariableValues()
        {
            InteropHelper.PutInsightString ("calledByLauncher", "true");
            InteropHelper.PutInsightStringGlobal ("checkStlSize", "true");
            InteropHelper.PutInsightStringGlobal ("autoSilentStlUnits", "true");
        }

        /// <summary>
        /// Runs on the finalizer thread. Each library is cleaned up only if its invoker has not
        /// recorded a fatal error.
        /// </summary>
        ~InsightAPI()
        {
            // Use static interop handles to perform Insight and Spdq "cleanup" before shutting 
            // down DLL usage to ensure no REST playback or an error during this cleanup will interfere
            // with the cleanup.  
            if (!InsightInvoker.Instance.FatalError) 
            {
                InteropHelper.InsightShutdown();
                InsightInterop.insightExit ();
            }

            if (!SpdqInvoker.Instance.FatalError)
            {
                InteropHelper.SpdqShutdown ();
                SpdqInterop.spdqExit ();
            }
        }
    }
}
