/*
 * Carries out general application services. The constructor initializes PrinterInfo with the
 * product and version. The unit lists pair localized resource labels with unit systems or length
 * scale factors. The UI culture is passed on to JobProcessor. CheckForUpdates gives the showDialog
 * flag to a BackgroundWorker, whose handler builds the updater path under common application data
 * and starts that process. Exceptions in both the caller and the worker are written to Trace and
 * never rethrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using GartaDex;
using Telnedex.Jobs;
using Telnedex.Printers;
using Telnedex.ServiceTypes.General;
using Telnedex.Units;


namespace Telnedex.ServiceLayer.General
{
    /// <summary>
    /// A collection of miscellaneous services used throughout the application.
    /// </summary>
    public class GeneralService : IGeneralService
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public GeneralService(string product, string version)
        {
            // This runs in the constructor, before any service member can be called.
            PrinterInfo.Initialize(product, version);
        }


        #region IGeneralService members

        public void CheckForUpdates(bool showDialog)
        {
            try
            {
                // Start the update in the background with its own thread.
                var bw = new BackgroundWorker();
                // Exceptions thrown inside DoWork are caught in that handler, so the catch below
                // covers only creating and starting the worker.
                bw.DoWork += bwCheckForUpdates_DoWork;
                // The flag travels as the worker argument and is unboxed in the handler.
                bw.RunWorkerAsync(showDialog);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("*** Exception in GeneralService.CheckForUpdates(). {0}", ex.ToString()));
            }
        }

        public IEnumerable<UnitSystemInfo> GetDefaultUnitSystemList()
        {
            return new List<UnitSystemInfo>()
                        {
                            new UnitSystemInfo(GlobalResources.Resources.Gen_EnglishUnits, UnitSystems.English),
                            new UnitSystemInfo(GlobalResources.Resources.Gen_MetricUnits, UnitSystems.SI)
                        };
        }

        public IEnumerable<STLUnitInfo> GetSTLUnitList()
        {
            return new List<STLUnitInfo>()
                        {
                            new STLUnitInfo(GlobalResources.Resources.Gen_Inches, DisplayUnits.ScaleToInternal(DisplayUnitTypes.Length, UnitSystems.English)),
                            new STLUnitInfo(GlobalResources.Resources.Gen_Millimeters, DisplayUnits.ScaleToInternal(DisplayUnitTypes.Length, UnitSystems.SI))
                        };
        }

        public void SetUICulture(CultureInfo uiCulture)
        {
            // Only the job processor's culture is set; the calling thread's culture is left
            // unchanged.
            JobProcessor.UICulture = uiCulture;
        }

        #endregion IGeneralService members


        private void bwCheckForUpdates_DoWork(object sender, DoWorkEventArgs e)
        {
            TelnedexApplication app = null;
            string parms = "";

            try
            {
                // PW is assumed for this method.
                app = TelnedexApplication.FromProduct(TelnedexProducts.PrintStudio);

                // The argument is always the bool passed to RunWorkerAsync, so the cast does not
                // fail.
                bool showDialog = (bool)e.Argument;
                // For example, with brand B this resolves to CommonApplicationData\B\Check For
                // Updates\PWupdater.exe.
                string filename = Path.Combine(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), app.Brand), "Check For Updates"), "PWupdater.exe");

                // Prepare the parameters.
                if (showDialog)
                    parms = "/app /NOFOCUS";
                else
                    parms = "/silent /NOFOCUS";

                // Start the process.
                Process.Start(filename, parms);
            }
            catch (Exception ex)
            {
                // A missing updater executable or a failed launch ends up here. It is only traced,
                // and the user is not notified.
                Trace.WriteLine(string.Format("*** Exception in GeneralService.bwCheckForUpdates_DoWork(). {0}", ex.ToString()));
            }
        }
    }
}
