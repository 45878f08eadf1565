/*
 * Loads the modelers named in a modeler setup file through the Csla DataPortal. GetModelerList
 * wraps the chosen setup file kind in a Criteria, and DataPortal_Fetch turns it into a path under
 * the model server's data directory, records the file's last write time and adds one Modeler per
 * setup entry. During the fetch the list is writable and list change events are off. TestExecute
 * stands apart from the fetch: it spins a counting loop for about 30 seconds and traces the count.
 */
using System;
using System.Diagnostics;
using System.IO;
using Csla;
using ModelServerTypes;
using OBDAVIA.Utilities.Logging;

namespace OBDAVIA.Library
{
	/// <summary>
	/// Read only list of the modelers found in a modeler setup file.
	/// </summary>
	[Serializable()]
	public class ModelerList : ReadOnlyListBase<ModelerList, Modeler>
	{
		private DateTime modelerSetupLastModified;

		/// <summary>
		/// ModelerMgr copies this into ModelServerMgr so later status fetches can tell whether the
		/// setup file changed.
		/// </summary>
		public DateTime ModelerSetupLastModified
		{
			get { return modelerSetupLastModified; }
		}

		public static ModelerList GetModelerList(ModelServerMgr.ModelerSetupFiles modelerSetupFile)
		{
			return DataPortal.Fetch<ModelerList>(new Criteria(modelerSetupFile));
		}

		private ModelerList()
		{
		}

		private void DataPortal_Fetch(Criteria criteria)
		{
			this.RaiseListChangedEvents = false;

			ModelServerMgr.ModelerSetupFiles setupFile = criteria.ModelerSetupFile;
			// Only the automation choice switches to automationModeler.setup; any other enum value
			// falls back to modeler.setup.
			string modelerSetupFileName = ModelServerMgr.Instance.StrataDataDir + "\\modelers\\modeler.setup";
			if (setupFile == ModelServerMgr.ModelerSetupFiles.modelerSetupAutomation)
				modelerSetupFileName = ModelServerMgr.Instance.StrataDataDir + "\\modelers\\automationModeler.setup";

			Log.Write(LogLevel.Verbose, "ModelerList DataPortal_Fetch modelerSetupFileName: " + modelerSetupFileName);

			FileInfo fileInfo = new FileInfo(modelerSetupFileName);
			// A missing or zero-length file throws before the timestamp is set or any modeler is
			// added.
			if (!fileInfo.Exists || fileInfo.Length == 0)
				throw new Exception(string.Format("Modeler.setup empty or not found. [{0}]", modelerSetupFileName));

			modelerSetupLastModified = fileInfo.LastWriteTime;

			// The list is read-only outside this block, so Add works only while IsReadOnly is
			// false here.
			this.IsReadOnly = false;
			try
			{
				ModelersByName setupModelers = new ModelerSetupCollection(modelerSetupFileName).ModelerList;
				for (int i = 0; i < setupModelers.Count; i++)
				{
					ModelServerTypes.Modeler setupModeler = setupModelers.GetByIndex(i);
					// InternalModel becomes the Modeler's encoded type; Modeler.Type turns it into
					// a display name.
					Modeler modeler = new Modeler(setupModeler.Name, setupModeler.InternalModel, setupModeler.IPAddress, setupModeler.Location, setupModeler.UDN);
					this.Add(modeler);
				}
			}
			finally
			{
				// Runs even if parsing throws, so the list is never left writable.
				this.IsReadOnly = true;
			}

			Log.Write(LogLevel.Verbose, "ModelerList DataPortal_Fetch number of modelers: " + this.Count);

			this.RaiseListChangedEvents = true;
		}

		public void TestExecute()
		{
			long startTicks = DateTime.Now.Ticks;
			long iterations = 0;
			bool done = false;
			Trace.WriteLine("WasteTime Class: Execute Called");
			while (!done)
			{
				iterations++;
				// The clock is read only once every 100,000,000 iterations.
				if (iterations % 100000000 == 0)
					done = TimeSpan.FromTicks(DateTime.Now.Ticks - startTicks).Seconds >= 30;
			}
			Trace.WriteLine("Iterations: " + iterations.ToString());
		}

		/// <summary>
		/// Serializable so the DataPortal can pass it to wherever DataPortal_Fetch runs.
		/// </summary>
		[Serializable()]
		private class Criteria
		{
			public ModelServerMgr.ModelerSetupFiles ModelerSetupFile { get; set; }

			public Criteria(ModelServerMgr.ModelerSetupFiles modelerSetupFile)
			{
				Log.Write(LogLevel.Verbose, "ModelerList Criteria constructor  modelerSetupFile: " + modelerSetupFile);
				ModelerSetupFile = modelerSetupFile;
			}
		}
	}
}
