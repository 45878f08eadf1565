/*
 * Keeps one shared connection to a model-server status source and passes modeler status results on
 * to StatusCollector.Instance. StartStatusCollection works in one of two modes. If a Status object
 * was handed in through IStatus, it only attaches its event handler. Otherwise it starts its own
 * service and Status, subscribes with an interval worked out from config and the modeler count,
 * and, when a database is in use, starts a one-shot timer that polls the modelers a stored
 * procedure lists. The fields modelStatus, modelWinService and existingStatus record which mode is
 * active. StopStatusCollection reads them to undo that mode, and a watcher on modeler.setup resets
 * the subscription whenever that file is written.
 */
using System;

using System.Configuration;
using System.Data;
using System.Data.SqlClient;


using System.IO;
using System.Reflection;
using System.Timers;

using System.Windows.Forms;

using ModelServerTypes;
using ModelServer;

using OBDAVIA.Utilities;
using OBDAVIA.Utilities.Logging;

using OBDAVIA.Utilities.ErrorHandling;

using OBDAVIA.Library;
using OBDAVIA.Library.Data;
using NotifySettings = OBDAVIA.Library.Notification.NotifySettings;
using commonnet;
using StatusNotifyGUI;

namespace OBDAVIA.Library
{
	public class ModelServerMgr
	{
		// Singleton - private constructor
		private ModelServerMgr()
		{
			// Failures here are published rather than thrown, so Instance is still created; the
			// directory fields may then stay null.
			try
			{
				string brisaviaProduct = Environment.GetEnvironmentVariable("STRATAPROD");
				string brisaviaVersion = Environment.GetEnvironmentVariable("STRATAVER");
				string CommonApplicationData = Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
				
				
				Version versionCheck = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

				// Builds the data directory from two environment variables; for example, with
				// values P and V this gives CommonApplicationData\Brisavia\P\V.
				stratadatadir = Path.Combine(CommonApplicationData, String.Format("Brisavia\\{0}\\{1}", brisaviaProduct, brisaviaVersion));
				// The DirectoryInfo wraps the assembly file path, so Parent is the folder holding
				// the assembly and Parent.Parent is the folder above it; for example,
				// C:\App\bin\lib.dll gives C:\App.
				DirectoryInfo appDir = new System.IO.DirectoryInfo(Assembly.GetExecutingAssembly().Location);
				stratadir = appDir.Parent.Parent.FullName;
				stratadir = Utils.TranslatePathWithSubst(stratadir);
				
				modelerUpdateTimer.Interval = 3000; //3 seconds
				// With AutoReset false the timer fires once per Start; the Elapsed handler
				// restarts it in its finally block, so polls never overlap and each 3-second gap
				// counts from the end of the previous run.
				modelerUpdateTimer.AutoReset = false;
				modelerUpdateTimer.Elapsed += new ElapsedEventHandler(modelerUpdateTimer_Elapsed);
			}
			catch (Exception e)
			{
				ExceptionManager.Publish(e);
			}
		}

		// Singleton - Static Method - access method
		public static readonly ModelServerMgr Instance = new ModelServerMgr();

		public enum ModelerSetupFiles
		{
			modelerSetupDefault,
			modelerSetupAutomation
		};

		public string StrataDir
		{
			get { return stratadir; }
		}

		public string StrataDataDir
		{
			get { return stratadatadir; }
		}


		public IStatus IStatus
		{
			get { return modelStatus; }
			// The value is cast to Status, so an IStatus of any other type throws here. Setting a
			// non-null value before StartStatusCollection makes it attach to that object instead
			// of connecting.
			set { modelStatus = (Status)value; }
		}

		public DateTime ModelerSetupLastModified
		{
			get { return modelerSetupTimestamp; }
			set { modelerSetupTimestamp = value; }
		}

		
		/// <summary>
		/// Returns true only when the passed time differs from the stored one, and then stores it.
		/// MinValue is ignored without updating. For example, stored MinValue, then T1 gives true;
		/// T1 again gives false.
		/// </summary>
		public bool ModelerSetupModified(DateTime modelerSetupLastModified)
		{
			if (modelerSetupLastModified == DateTime.MinValue)
				return false;

			bool modified = (modelerSetupTimestamp != modelerSetupLastModified);
			modelerSetupTimestamp = modelerSetupLastModified;
			return modified;
		}
		
		/// <summary>
		/// With an existing status object from elsewhere only the event handler is attached; with no
		/// status object a new connection is made. The cached-status request then runs in all cases.
		/// </summary>
		public void StartStatusCollection()
		{
			try 
			{
                // Runs on every start, before either the attach or the connect path.
                ModelerDB.ClearModelerStatus();
				if (modelStatus != null && modelWinService == null)
				{
					AttachToModelServer();
				}
				else if (modelStatus == null)
				{
					InitModelServer();
				}
				// When a connection already exists, neither branch above runs and only this
				// request is repeated. If InitModelServer failed before a Status was created, this
				// call throws and the catch below publishes it.
				modelStatus.GetCachedStatusAsynchAll();
			}
			catch (Exception e)
			{
                ExceptionManager.Publish(e);
			}
		}

		private void AttachToModelServer()
		{
			// Setting existingStatus makes OnModelerStatus fetch the cached XML itself rather than
			// use the file name from the event.
			modelStatus.ModelerStatusEvent += new ModelerStatusHandler(OnModelerStatus);
			existingStatus = true;
		}

		private void InitModelServer()
		{
			try
			{
				ConnectToModelServer();
			}
			catch (Exception e)
			{
				ExceptionManager.Publish(e);
				// The failure is logged and swallowed, so modelStatus may be set while Subscribe
				// never ran.
				Log.Write(LogLevel.ERROR,"Could not connect to Model Server. Retrying...");
			}
			
		}

		private void ConnectToModelServer()
		{
			DirectoryInfo modelerDir = new DirectoryInfo(Assembly.GetExecutingAssembly().Location);
			modelWinService = new ModelServerWinService();
			modelWinService.StartStatusDLL("Team");

			modelStatus = new Status(stratadatadir);
			modelStatus.ModelerStatusEvent += new ModelerStatusHandler(OnModelerStatus);
			
			// With no modelers this throws after the Status exists and its handler is attached,
			// but before Subscribe, so the interval is never worked out from a zero count.
			if (ModelerMgr.Instance.Modelers.Count == 0)
			{
				throw new Exception("No modelers found");
			}
            double interval = GetIntervalForModelServer();
            // Both the slow and the fast interval get the same value.
            modelStatus.SlowInterval = TimeSpan.FromSeconds(interval);
            modelStatus.FastInterval = TimeSpan.FromSeconds(interval);
            modelStatus.Subscribe();

			// The timer poll reads a stored procedure, so it only starts when a database is in
			// use.
			if(Database.UseDB)
			{
				modelerUpdateTimer.Start();
			}
            GetCurrentNotifySettings();
        }

        public void GetCurrentNotifySettings()
        {
            NotifySettings notifySettings = NotifySettings.GetNotifySettings();
            // Settings are pushed only when status notification is present and enabled; otherwise
            // the Status keeps what it had.
            if (notifySettings.StatusNotifySettings != null && notifySettings.StatusNotifySettings.Enabled)
            {
                ModelServerTypes.NotifySettings settings = new ModelServerTypes.NotifySettings("RemoteNotifyFDMCC", false, false, null);
                StatusNotifyOptions.CopyNotifySettings(notifySettings.StatusNotifySettings, settings);
                settings.ConfigFile = commonnet.RaldezaUtil.TranslatePathWithSubst(settings.ConfigFile);
                modelStatus.SetNotifySettings(settings);
            }
        }

        private double GetIntervalForModelServer()
        {
            // Default of 2 seconds per modeler; for example, 5 modelers give 10. It stays in
            // effect when a config value is missing, unparsable or out of range.
            double interval = 2 * ModelerMgr.Instance.Modelers.Count;
            try
            {
                // Per-system mode multiplies MSIntervalSecondsPerSystem, kept within 2..300, by
                // the modeler count; for example, 20 × 5 = 100. The other mode uses
                // MSIntervalSeconds, kept within 30..600, as is. A missing key makes int.Parse
                // throw, and the catch below keeps the default.
                if (ConfigurationManager.AppSettings["MSCalculateIntervalPerSystem"] == "on")
                {
                    int intervalPerSystem = int.Parse(ConfigurationManager.AppSettings["MSIntervalSecondsPerSystem"]);
                    // Diagnostic traces go out at ERROR level whenever DebugMS is "on".
                    if (ConfigurationManager.AppSettings["DebugMS"] == "on") Log.Write(LogLevel.ERROR, string.Format("* GetIntervalForModelServer, intervalPerSystem: {0}", intervalPerSystem.ToString()));
                    if (intervalPerSystem >= MIN_INTERVAL_SEC_PER_SYSTEM && intervalPerSystem <= MAX_INTERVAL_SEC_PER_SYSTEM)
                    {
                        interval = intervalPerSystem * ModelerMgr.Instance.Modelers.Count;
                    }
                    else
                    {
                        Log.Write(LogLevel.ERROR, string.Format("* GetIntervalForModelServer - intervalPerSystem: {0} is out of range ({1}, {2})", intervalPerSystem.ToString(), MIN_INTERVAL_SEC_PER_SYSTEM.ToString(), MAX_INTERVAL_SEC_PER_SYSTEM.ToString()));
                    }
                }
                else
                {
                    int intervalForMS = int.Parse(ConfigurationManager.AppSettings["MSIntervalSeconds"]);
                    if (ConfigurationManager.AppSettings["DebugMS"] == "on") Log.Write(LogLevel.ERROR, string.Format("* GetIntervalForModelServer, intervalForMS: {0}", intervalForMS.ToString()));
                    if (intervalForMS >= MIN_INTERVAL_SEC_FOR_MODELSERVER && intervalForMS <= MAX_INTERVAL_SEC_FOR_MODELSERVER)
                    {
                        interval = intervalForMS;
                    }
                    else
                    {
                        Log.Write(LogLevel.ERROR, string.Format("* GetIntervalForModelServer - intervalPForMS: {0} is out of range({1}, {2})", intervalForMS.ToString(), MIN_INTERVAL_SEC_FOR_MODELSERVER.ToString(), MAX_INTERVAL_SEC_FOR_MODELSERVER.ToString()));
                    }
                }
                if (ConfigurationManager.AppSettings["DebugMS"] == "on") Log.Write(LogLevel.ERROR, string.Format("* GetIntervalForModelServer, final intervalForModelServer: {0}", interval.ToString()));
            }
            catch (Exception)
            {
                Log.Write(LogLevel.ERROR, string.Format("* Exception in GetIntervalForModelServer, likely missing value from config; final intervalForModelServer: {0}", interval.ToString()));
            }
            return interval;
        }

        public void UpdateNotifySettings(ModelServerTypes.NotifySettings settings)
        {
            // Needs an active connection; with modelStatus null this throws.
            modelStatus.SetNotifySettings(settings);
        }

        public void TestNotify(string sSubject, string sMessage, commonnet.StatusNotifySettings settings, ref string ErrorString)
        {
            ModelServerTypes.NotifySettings s = new ModelServerTypes.NotifySettings("RemoteNotifyFDMCC", false, false, null);
            StatusNotifyOptions.CopyNotifySettings(settings, s);
            // ErrorString is passed through by reference, so the caller gets whatever message the
            // Status writes.
            modelStatus.TestNotify(sSubject, sMessage, s, ref ErrorString);
        }
		
		public void StopStatusCollection()
		{
			// Stopping the timer first ends database polling before the Status is torn down.
			modelerUpdateTimer.Stop();
			// modelWinService is set only by ConnectToModelServer, so it is null for a status
			// object handed in through IStatus. Its owner stops and disposes that one; only this
			// manager's handler comes off, and the next start attaches it again.
			if (modelStatus != null && modelWinService == null)
			{
				modelStatus.ModelerStatusEvent -= new ModelerStatusHandler(OnModelerStatus);
				existingStatus = false;
			}
            else if (modelStatus != null)
			{
				// Unsubscribes, stops the service, then disposes. Clearing both fields makes the
				// next StartStatusCollection take the InitModelServer path.
				modelStatus.UnsubscribeSynch();
				modelWinService.StopStatusDLL();
				
				modelStatus.Dispose();
				modelStatus = null;
				modelWinService = null;
            }
		}

		/// <summary>
		/// The watcher is created once, so later calls do nothing. It reports only last-write
		/// changes to modeler.setup under the data directory's modelers folder, and its constructor
		/// throws if that folder is missing.
		/// </summary>
		public void WatchModelerSetup()
		{
			if(modelerSetupWatcher == null)
			{
				string setupPath = System.IO.Path.Combine(stratadatadir, "modelers");
				modelerSetupWatcher = new FileSystemWatcher(setupPath);
				modelerSetupWatcher.Filter = "modeler.setup";
				modelerSetupWatcher.NotifyFilter = NotifyFilters.LastWrite;
				modelerSetupWatcher.Changed += new FileSystemEventHandler(ModelerSetupWatcher_Changed);
				modelerSetupWatcher.EnableRaisingEvents = true;
			}
		}

		public void ResetModelServer()
		{
			if (modelStatus != null)
			{
			    // Runs on the watcher's thread when called from ModelerSetupWatcher_Changed.
			    modelStatus.SubscriptionReset(string.Empty);
			}
			ModelerMgr.Instance.ResetModelerList();
		}

		public void ImmediateModelerStatusRequest(string modelerName)
		{
			if (modelStatus == null) return;

			// An empty name is ignored; a null name throws.
			if (modelerName.Length > 0)
				modelStatus.GetXmlStatusAsynch(modelerName);
		}

		#region Member Variables

		string stratadir;
		string stratadatadir;

		/// <summary>
		/// True only while attached to a Status supplied from outside.
		/// </summary>
		bool existingStatus;
		Status modelStatus;
		/// <summary>
		/// Set on every status event to the local time it arrived.
		/// </summary>
		DateTime lastStatusTime;
		ModelServerWinService modelWinService = null;
		System.Timers.Timer modelerUpdateTimer = new System.Timers.Timer();

		
		FileSystemWatcher modelerSetupWatcher;
		DateTime modelerSetupTimestamp = DateTime.MinValue;

		#endregion

		/// <summary>
		/// A single save can raise more than one Changed event, and each one runs a full reset.
		/// </summary>
		private void ModelerSetupWatcher_Changed(object sender, FileSystemEventArgs e)
		{
			ResetModelServer();
		}

		private void OnModelerStatus(string modelerName, string fileName, 
            string cmdResult, int cmdResultLength, bool dataCached, string source)
		{
			lastStatusTime = DateTime.Now;		    
			if (ConfigurationManager.AppSettings["DebugMS"] == "on") Log.Write(LogLevel.ERROR,
				string.Format("ModelerStatus received for [{0}]. CmdResult={1}, CmdResultLength={2}", 
				modelerName, cmdResult, cmdResultLength));

			// In attached mode the event's file name is replaced: the cached XML is written to a
			// new temp file, whose path goes to the collector.
			if (existingStatus)
			{
				string CmdResult = "";
				int CmdResultLength = 0;
				string tempFile;
				
				tempFile = System.IO.Path.GetTempFileName();
				modelStatus.GetCachedXmlStatusSynch(ModelerUtils.ToShortPathName(tempFile),
					modelerName, ref CmdResult, ref CmdResultLength);
				fileName = tempFile;
			}

			StatusCollector.Instance.CollectModelerStatus(modelerName, fileName, "OnModelerStatus");
		}

		private void modelerUpdateTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			try
			{
				// Each row's ModelerName is polled one at a time. A DBNull name fails the cast,
				// which ends the loop, and the error is published.
				using (SqlConnection connection = new SqlConnection(Database.ConnectionString))
				{
					SqlCommand command = new SqlCommand("ModelersToUpdate", connection);
					command.CommandType = CommandType.StoredProcedure;

					SqlDataAdapter da = new SqlDataAdapter(command);
					DataTable modelerTable = new DataTable();
					// Fill opens and closes the connection itself.
					da.Fill(modelerTable);

					foreach (DataRow modelerRow in modelerTable.Rows)
					{
						string modelerName = (string)modelerRow["ModelerName"];
						GetModelerStatus(modelerName);
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionManager.Publish(ex);
			}
			finally
			{
				// Restarting in finally keeps polling alive after any failure.
				modelerUpdateTimer.Start();
			}
		}

		private void GetModelerStatus(string modelerName)
		{
			if (modelStatus == null) return;

			string CmdResult = "";
			int CmdResultLength = 0;
			// GetTempFileName creates an empty file, which is deleted in finally.
			// CollectModelerStatus must therefore finish reading it before it returns.
			string tempFile = System.IO.Path.GetTempFileName();
			try
			{
				modelStatus.GetXmlStatusSynch(ModelerUtils.ToShortPathName(tempFile),
					modelerName, ref CmdResult, ref CmdResultLength);
				StatusCollector.Instance.CollectModelerStatus(modelerName, tempFile, "GetXmlStatusSynch");

            }
            catch (Exception e)
			{
				ExceptionManager.Publish(e);
			}
			finally
			{
				if (File.Exists(tempFile)) File.Delete(tempFile);
			}
		}
		#region Private Constants
		/// <summary>
		/// Limits on the configured interval: 2..300 seconds per modeler, or 30..600 seconds in
		/// total.
		/// </summary>
		private const int MIN_INTERVAL_SEC_PER_SYSTEM = 2;
        private const int MIN_INTERVAL_SEC_FOR_MODELSERVER = 30;
        private const int MAX_INTERVAL_SEC_PER_SYSTEM = 300;
        private const int MAX_INTERVAL_SEC_FOR_MODELSERVER = 600;
        #endregion
    }
}
