using System;
using System.Diagnostics;
using System.IO;

namespace ModelServer
{
    public partial class ModelServerWinService
    {
        /// <summary>
        /// Starts the status server for the application appName: its temp files go under
        /// &lt;common application data&gt;\appName\ModelServer, where the folders left by stopped
        /// processes are removed first. Printers on the network are found by the status engine
        /// and read through ModelerList; no discovery thread of its own runs here, so OnStop has
        /// none to end.
        /// </summary>
        protected void OnStart(string appName)
        {
            System.Diagnostics.Debug.WriteLine(string.Format("MS: * ModelServer starting service for [{0}]", appName));
            Status._serverSubpath = Path.Combine(appName, "ModelServer");
            msio = new ModelServerIO();
            _bUpnpEnabled = false;
            try
            {
                Status.CleanUpOldTempFiles(Status.CleanupType.StoppedProcesses);
            }
            catch (Exception ex)
            {
                Debug.WriteLine(String.Format("MS: *** Error in ModelServerWinService OnStart cleanup: [{0}]", ex.Message));
            }
        }
    }
}
