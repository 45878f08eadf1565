using System;
using OBDAVIA.Utilities.ErrorHandling;
using OBDAVIA.Library.License;

namespace OBDAVIA.Library
{
    /// <summary>
    /// The System Controller class is responsible for controlling the startup/shutdown activities
    /// on the OBDAVIA system.
    /// </summary>
    public class SystemController 
    {
        /// <summary>
        /// Single instance reference holder for SystemController.
        /// </summary>
        public static readonly SystemController Instance = new SystemController();

        /// <summary>
        /// Event notification that SystemController initialization is complete
        /// </summary>
        public event EventHandler SystemInitializedEvent;

        /// <summary>
        /// Required private constructor to prevent use of new
        /// </summary>
        private SystemController()
        { }


        /// <summary>
        /// Main system initialization - refreshes modelers and starts the status, job and download updates
        /// </summary>
        public void InitSystem()
        {
            // An exception stops the remaining steps, so SystemInitializedEvent is not raised. It
            // is published rather than rethrown, so callers are not told that startup stopped.
            try
            {
                ModelerMgr.Instance.RefreshModelers();
                ModelerMgr.Instance.StartModelerStatusUpdate();
                // do not start job refresh until after modeler refresh is finished
                // this is due to the fact that the modelers must be in the ModelerMgr to init
                JobMgr.Instance.StartJobRefresh();
                JobDownloadMgr.Instance.StartAutoDownloads();   // start download for this OBDAVIA instance

                if (SystemInitializedEvent != null)
                    SystemInitializedEvent(this, EventArgs.Empty);
            }
            catch (Exception e)
            {
                ExceptionManager.Publish(e);
            }
        }

        /// <summary>
        /// Close up shop - stops the job refresh and modeler status update
        /// </summary>
        public void ShutdownSystem()
        {
            try
            {
                // Shutdown stops job refresh before modeler status updates, the reverse of the
                // start order.
                JobMgr.Instance.StopJobRefresh();
                ModelerMgr.Instance.StopModelerStatusUpdate();
            }
            catch (Exception e)
            {
                ExceptionManager.Publish(e);
            }
        }

        public void InitSystemService()
        {
            try
            {
                // The database is initialised before anything else. A failure here is published,
                // and no service is started.
                OBDAVIA.Library.Data.AdminDB.InitDB();

                // setup to provide number of modeler info
                ServerLicense.GetNumModelers += new ServerLicense.NumModelersDelegate(GetNumModelersHandler);
                
                // check for valid license
                ServerLicense lic = ServerLicense.FetchServerLicense();
                // With an invalid license only the database init and the handler registration take
                // effect; no collection, download or socket service is started.
                if (lic.IsLicValid)
                {
                    Utilities.Logging.Log.Write(Utilities.Logging.LogLevel.ERROR, "Valid OBDAVIAService license found:\n" + lic.ToString("  "));

                    ModelServerMgr.Instance.StartStatusCollection();

                    JobDownloadMgr.Instance.StartAutoDownloads();   // start download for this OBDAVIA instance

                    CommServer.SocketServer.Instance.StartServer();

                    if (SystemInitializedEvent != null)
                        SystemInitializedEvent(this, EventArgs.Empty);

                    // Job master refresh starts only after the SystemInitializedEvent subscribers
                    // have returned.
                    JobMgr.Instance.StartJobMasterRefresh();
                }
                else
                {
                    Utilities.Logging.Log.Write(Utilities.Logging.LogLevel.ERROR, "Invalid OBDAVIAService license:\n" + lic.ToString("  "));
                }
            }
            catch (Exception e)
            {
                ExceptionManager.Publish(e);
            }
        }

        /// <summary>
        /// Returns 0 when the default modeler list cannot be fetched.
        /// </summary>
        public uint GetNumModelersHandler()
        {
            uint numModelers = 0;
            ModelerList modelerList = ModelerList.GetModelerList(ModelServerMgr.ModelerSetupFiles.modelerSetupDefault);
            if (modelerList != null)
                numModelers = Convert.ToUInt32(modelerList.Count);
            
            return numModelers;
        }

        public void ShutdownSystemService()
        {
            try
            {
                JobDownloadMgr.Instance.StopAutoDownloads();
                ModelServerMgr.Instance.StopStatusCollection();
                OBDAVIA.Library.CommServer.SocketServer.Instance.StopServer();
            }
            catch (Exception e)
            {
                ExceptionManager.Publish(e);
            }
        }
    }
}
