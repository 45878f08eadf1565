#region Using directives

using System;
using ModelServerTypes;
using System.Collections.Generic;
using Csla;
using commonnet;
using OBDAVIA.Utilities;
using OBDAVIA.Utilities.Logging;
using OBDAVIA.Library.Data;
using OBDAVIA.Library.License;
using System.Threading;

#endregion

namespace OBDAVIA.Library
{
	#region Event Arguments

	public class ModelerNameEventArgs : EventArgs
	{
		private string modelerName;

		public ModelerNameEventArgs(string modelerName)
		{
			this.modelerName = modelerName;
		}

		public string ModelerName
		{
			get { return this.modelerName; }
		}
	}

	public class ModelerEventArgs : EventArgs
	{
		private Modeler modeler;

		public ModelerEventArgs(Modeler modeler)
		{
			this.modeler = modeler;
		}

		public Modeler Modeler
		{
			get { return this.modeler; }
		}
	}
	#endregion

	/// <summary>
	/// Central access point for OBDAVIA modeler related features.
	/// </summary>
	public class ModelerMgr
	{
		public static readonly ModelerMgr Instance = new ModelerMgr();

		private ModelerList modelers;
		private Thread statusThread;
		private bool exitStatusThread;
		private bool watchModelerSetup;

		public event ModelerEventHandeler ModelerStatusUpdatedEvent;
		public event EventHandler ModelerListUpdatedEvent;

		private ModelerMgr()
		{
			// private so singleton casn't be new'ed
		}

		/// <summary>
		/// Sets process-wide state: the database flag and the status source used by every later
		/// status fetch.
		/// </summary>
		public void UseExistingModelStatus(ModelServerTypes.IStatus modelServerStatus, bool useDB)
		{
			Database.UseDB = useDB;
			ModelServerMgr.Instance.IStatus = modelServerStatus;
		}

		// initialize the status thread EXE only
		public void StartModelerStatusUpdate()
		{
			// With a local data portal, status is pushed by the collector's events. Otherwise a
			// single background thread polls, and a second call does not start another.
			if (ApplicationContext.DataPortalProxy == "Local")
			{
				// get the status from the Model Server status collector.
				// this callback fires for each modeler status as it's collected.
				StatusCollector.Instance.ModelerStatusCollectedEvent += new ModelerStatusEventHandeler(OnModelerStatusCollectedEvent);
				// start the model server's status collector.
				ModelServerMgr.Instance.StartStatusCollection();
			}
			else
			{
				if (this.statusThread == null)
				{
					// start a thread polling status, but only do it if there is not another thread polling start up
					this.statusThread = new Thread(new ThreadStart(ModelerStatusUpdater));
					this.statusThread.IsBackground = true;
					this.statusThread.Start();
				}
			}
		}

		public void StopModelerStatusUpdate()
		{
			if (ApplicationContext.DataPortalProxy == "Local")
			{
				ModelServerMgr.Instance.StopStatusCollection();
			}
			else
			{
				if (this.statusThread != null)
				{
					exitStatusThread = true;
					// Gives the poller 1.5 s to notice exitStatusThread before aborting it.
					if (this.statusThread.Join(1500) == false)
						this.statusThread.Abort();
				}
			}
		}

		#region Modeler List stuff

		/// <summary>
		/// Lazily loads the default setup file on first access and hands its time stamp to
		/// ModelServerMgr for later change checks.
		/// </summary>
		public ModelerList Modelers
		{
			get
			{
				if (modelers == null)
				{
					modelers = ModelerList.GetModelerList(ModelServerMgr.ModelerSetupFiles.modelerSetupDefault);
					ModelServerMgr.Instance.ModelerSetupLastModified = modelers.ModelerSetupLastModified;
					if (this.watchModelerSetup)
						ModelServerMgr.Instance.WatchModelerSetup();
				}
				return modelers;
			}
			private set
			{
				// Clearing an already empty list does nothing. Any other set fires
				// ModelerListUpdatedEvent, and the next read reloads the list.
				if (value == null && modelers == null)
				{
					// don't fire refresh event
					return;
				}
				modelers = value;
				this.RefreshModelers();
			}
		}


		public void ResetModelerList()
		{
			this.Modelers = null;
		}


		public void RefreshModelers()
		{
			if (this.ModelerListUpdatedEvent != null)
				this.ModelerListUpdatedEvent(this, EventArgs.Empty);
		}

		/// <summary>
		/// All outputs are false when the list was never loaded. allBuilding is true only if every
		/// modeler is building and at least one is, so a list with no building modeler reports
		/// false.
		/// </summary>
		public void CheckStatuses(out bool errors, out bool warnings, out bool allBuilding)
		{
			errors = warnings = allBuilding = false;
			if (this.modelers == null)
				return;

			bool nonNullStatus = false;
			allBuilding = true;
			foreach (Modeler modeler in this.modelers)
			{
				if (!modeler.Status.Contains("Building"))
				{
					allBuilding = false;
				}
				else
				{
					nonNullStatus = true;
				}

				if (modeler.NeedsAttention)
					errors = true;
				if (modeler.HasWarnings)
					warnings = true;
			}

			// if all the modelers' status is null, then allBuilding has to be reset to false as the condition (allBuilding = true) is incorrect.
			if (nonNullStatus == false)
			{
				allBuilding = false;
			}
		}

		/// <summary>
		/// Reading Modelers here can trigger a load of the setup file. The first name match wins.
		/// </summary>
		public Modeler GetModeler(string modelerName)
		{
			foreach (Modeler modeler in this.Modelers)
			{
				if (modeler.Name == modelerName)
					return modeler;
			}
			return null;
		}

		public bool GetLatestModelerStatus(Modeler modeler, bool updateEvent)
		{
			bool success = ModelerUtils.GetModelerStatus(ModelServerMgr.Instance.IStatus, modeler);

			if (success && updateEvent && this.ModelerStatusUpdatedEvent != null)
				this.ModelerStatusUpdatedEvent(this, new ModelerEventArgs(modeler));

			return success;
		}

		public bool ModelerExists(Modeler modeler, out bool nameExists, out bool ipExists)
		{
			nameExists = ipExists = false;

			ModelerExistsCommand command = DataPortal.Execute<ModelerExistsCommand>(new ModelerExistsCommand(modeler));
			nameExists = command.NameExists;
			ipExists = command.IPExists;

			// True if either the name or the IP address is already in the setup file.
			if (!(nameExists || ipExists))
				return false; // does not exisit

			return true;
		}

		public bool EditModeler(Modeler oldModeler, Modeler newModeler, out bool duplicateName, out bool duplicateIP)
		{
			duplicateName = duplicateIP = false;

			EditModelerCommand command = DataPortal.Execute<EditModelerCommand>(new EditModelerCommand(oldModeler, newModeler));

			if (command.DuplicateModelerExists)
			{
				duplicateName = command.DuplicateNameExists;
				duplicateIP = command.DuplicateIPExists;
				return false;
			}
			else
			{
				// if all goes well load the new modeler list
				this.ResetModelerList();
				return true;
			}
		}

		public void AddModeler(Modeler modeler)
		{
			DataPortal.Execute<AddModelersCommand>(new AddModelersCommand(new List<Modeler> { modeler }));

			ResetModelerList();
		}

		public void DeleteModeler(Modeler modeler)
		{
			DataPortal.Execute<DeleteModelerCommand>(new DeleteModelerCommand(modeler));

			ResetModelerList();
		}

		/// <summary>
		/// immediately fetch a modeler status.  Used when shutting down the plugins in the user interface.
		/// </summary>
		/// <param Name="modelerName">modeler to get current status on</param>
		public void UpdateModelerNow(string modelerName)
		{
			DataPortal.Execute<ModelerUpdateCommand>(new ModelerUpdateCommand(modelerName));
		}

		/// <summary>
		/// this method should only work for FDM Team Server
		/// </summary>
		/// <param Name="sErrorMsg">error message if it cannot add more modelers</param>
		public bool ImportLocalModelerSetup(out string sErrorMsg)
		{
			// get the list of modelers from the StatusMonitor
			string modelerSetup = ModelServerMgr.Instance.StrataDataDir + "\\modelers\\modeler.setup";
			if (!System.IO.File.Exists(modelerSetup))
				throw new Exception("No modeler.setup found.");
			sErrorMsg = "";
			bool bSuccess;
			ModelersByName localModelers = new ModelerSetupCollection(modelerSetup).ModelerList;

			// get the number of allowed modelers from the License manager
			ServerLicense license = ServerLicense.FetchServerLicense();
			// The whole import is refused if the licensed count plus every local modeler would
			// exceed the maximum. Modelers already present still count toward that sum.
			if (license.NumSystems + localModelers.Count > license.MaxNumSystems)
			{
				sErrorMsg = string.Format("You can't add all of the modelers in your local modeler list.  Your FDM Team Server license allows a maximum of {0} modelers", license.MaxNumSystems);
				bSuccess = false;
			}
			else
			{
				bSuccess = true;
				List<Modeler> newModelers = new List<Modeler>(); // create a list of modelers for update

				for (int i = 0; i < localModelers.Count; i++)
				{
					ModelServerTypes.Modeler localModeler = localModelers.GetByIndex(i);
					Modeler modeler = new Modeler(localModeler.Name, localModeler.InternalModel, localModeler.IPAddress, localModeler.Location, localModeler.UDN);
					bool nameExists, ipExists;
					// Modelers whose name or IP already exists are skipped rather than treated as
					// errors.
					if (!ModelerExists(modeler, out nameExists, out ipExists))
					{
						newModelers.Add(modeler);
					}
				}

				// update modelers
				if (newModelers.Count > 0)
				{
					DataPortal.Execute<AddModelersCommand>(new AddModelersCommand(newModelers));
					this.ResetModelerList();
				}
			}

			return bSuccess;
		}

		public ModelerSetupCollection GetModelerNames()
		{
			return DataPortal.Execute<GetModelerSetupCommand>(new GetModelerSetupCommand()).ModelerSetup;
		}

		#endregion

		#region notification stuff

		public void UpdateNotifySettings(NotifySettings msNotifySettings)
		{
			DataPortal.Execute<UpdateNotifySettingsCommand>(new UpdateNotifySettingsCommand(msNotifySettings));
		}

		#endregion

		public void DeleteQueuedJob(Modeler modeler, Job job)
		{
			// The status is refreshed first so the queue job id and ModCount match what is on the
			// modeler now.
			this.GetLatestModelerStatus(modeler, /* updateEvent */ false);

			// get the 'real' job id.  When jobs are submitted to the queue they are appended [#]
			string queueJobName = modeler.GetQueueJobID(job);

			if (string.IsNullOrEmpty(queueJobName))
			{
				throw new Exception("DeleteQueuedJob failed. Job not found in queue.");
			}

			// ModCount goes with the delete request, and modAdjust is read but not passed on.
			int queueCount = modeler.ModCount;
			int modAdjust = modeler.QueuIndexAdjust;

			DataPortal.Execute<DeleteQueueItemCommand>(new DeleteQueueItemCommand(modeler.IPAddress, job.OwnerName, queueJobName, queueCount));

			this.GetLatestModelerStatus(modeler, /* updateEvent */ true);
		}

		public void GetUpdatedModelerStatus(Modeler modeler)
		{
			GetModelerStatusCommand updateModelerCommand = DataPortal.Execute<GetModelerStatusCommand>(new GetModelerStatusCommand(modeler));

			// make sure the modeler setup file hasn't been modified since last time we opened it
			if (ModelServerMgr.Instance.ModelerSetupModified(updateModelerCommand.ModelerSetupLastModified))
			{
				this.ResetModelerList();
				return;
			}

			if (updateModelerCommand.StatusUpdated)
			{
				// Disconnected is set before ModelerStatus on purpose. Setting it to true clears
				// the status, and the line after then puts the fetched one back.
				modeler.StatusLastModified = updateModelerCommand.Modeler.StatusLastModified;
				modeler.Disconnected = updateModelerCommand.Modeler.Disconnected;
				modeler.ModelerStatus = updateModelerCommand.Modeler.ModelerStatus;
				modeler.ModelerHistory = updateModelerCommand.Modeler.ModelerHistory;

				if (this.ModelerStatusUpdatedEvent != null)
					this.ModelerStatusUpdatedEvent(this, new ModelerEventArgs(modeler));
			}
		}

		private void OnModelerStatusCollectedEvent(object sender, ModelerStatusEventArgs e)
		{
			// modeler status collcetors collect modeler status regardless of database usage. 
			// If there is database usage then status is available in database else reside in ModelService memory. 
			Modeler modeler = this.GetModeler(e.ModelerName);
			if (modeler == null)
				return;

			// Update Status only if there is not database usage. 
			// If there is database (.i.e. FDM Team Server exists) then server update the ModelerStatus in database, refer ModelerUpdateCommand.
			// The remote Modeler GetModelerStatusCommand.Perform method will read it from database.
			if (Database.UseDB)
			{
				GetUpdatedModelerStatus(modeler);
			}
			else
			{
				// A null status from the collector means the modeler is unreachable, and the last
				// status is cleared.
				if (e.ModelerStatus == null)
				{
					modeler.Disconnected = true;
				}
				else
				{
					modeler.Disconnected = false;
					modeler.ModelerStatus = e.ModelerStatus;
				}
				modeler.ModelerHistory = e.ModelerHistory;

				if (this.ModelerStatusUpdatedEvent != null)
					this.ModelerStatusUpdatedEvent(this, new ModelerEventArgs(modeler));
			}
		}

		public void UpdateAllSchedules()
		{
			// in typical mode ONLY this computer can send schedule updates to the modelers.  This prevents one client user
			// from wiping out another's updates
			if (!AdminCache.AdminSettings.AutoShiftSchedule)
				return;

			DataPortal.Execute<UpdateAllSchedulesCommand>(new UpdateAllSchedulesCommand());
		}

		/// <summary>
		/// Polls one modeler every 500 ms and pauses 1 s after each full pass. Exceptions are
		/// published and the loop goes on, so only exitStatusThread or Abort ends it.
		/// </summary>
		private void ModelerStatusUpdater()
		{
			while (true)
			{
				try
				{
					// The exit flag is checked before each modeler, so a stop request waits at
					// most one fetch plus a sleep.
					foreach (Modeler modeler in this.Modelers)
					{
						// Don't immediately start update
						if (exitStatusThread)
							return;

						GetUpdatedModelerStatus(modeler);

						System.Threading.Thread.Sleep(500);
					}

					// before starting over see if the thread has been killed
					if (exitStatusThread)
						break;

					System.Threading.Thread.Sleep(1000);
				}
				catch (Exception e)
				{
					OBDAVIA.Utilities.ErrorHandling.ExceptionManager.Publish(e);
				}
			}
		}

		public void TestNotify(string sSubject, string sMessage, StatusNotifySettings settings, ref string ErrorString)
		{
			ErrorString = DataPortal.Execute<TestNotifyCommand>(new TestNotifyCommand(sSubject, sMessage, settings, ref ErrorString)).ErrorString;
		}
	}
}
