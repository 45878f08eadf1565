/*
 * Carries modeler-related requests through the CSLA data portal as four command objects, so the
 * work runs wherever the portal executes. Two commands read the modeler.setup file under
 * ModelServerMgr.Instance.StrataDataDir and throw when it is missing. The others forward a value
 * to the ModelServerMgr singleton. Results travel back in fields of the command object that
 * DataPortal.Execute returns, so callers read them from that returned instance.
 */
using System;
using Csla;
using Csla.Core;
using Csla.Data;
using OBDAVIA.Library.Data;
using OBDAVIA.Utilities.ErrorHandling;
using System.IO;
using OBDAVIA.Library.License;
using ModelServerTypes;

namespace OBDAVIA.Library
{
	[Serializable()]
	class GetModelerSetupCommand : CommandBase<GetModelerSetupCommand>
	{
		private ModelerSetupCollection modelerSetup;

		public GetModelerSetupCommand()
		{
		}

		public ModelerSetupCollection ModelerSetup
		{
			get { return this.modelerSetup; }
		}


		/// <summary>
		/// Runs wherever the data portal executes, so the setup file is the one on that machine.
		/// </summary>
		protected override void DataPortal_Execute()
		{
			string sFilename = ModelServerMgr.Instance.StrataDataDir + "\\modelers\\modeler.setup";
			if (!System.IO.File.Exists(sFilename))
				throw new Exception("No modeler.setup found.");

			// The parsed file is kept in a field so it serializes back with the command and can be
			// read through ModelerSetup.
			modelerSetup = new ModelerSetupCollection(sFilename);
		}
	}



	[Serializable()]
	class UpdateNotifySettingsCommand : CommandBase<UpdateNotifySettingsCommand>
	{
		private NotifySettings notifySettings;

		public UpdateNotifySettingsCommand(NotifySettings notifySettings)
		{
			this.notifySettings = notifySettings;
		}

		protected override void DataPortal_Execute()
		{
			// The settings object is serialized with the command and applied on the portal side.
			ModelServerMgr.Instance.UpdateNotifySettings(notifySettings);
		}
	}

	[Serializable()]
	class ModelerUpdateCommand : CommandBase<ModelerUpdateCommand>
	{
		private string modelerName;

		public ModelerUpdateCommand(string modeler)
		{
			this.modelerName = modeler;
		}
		protected override void DataPortal_Execute()
		{
			// Only the name is sent, so it must match a name the model server knows.
			ModelServerMgr.Instance.ImmediateModelerStatusRequest(modelerName);
		}
	}

	[Serializable()]
	class ModelerExistsCommand : CommandBase<ModelerExistsCommand>
	{
		private Modeler modeler;

		/// <summary>
		/// Both flags start false and stay false for an empty file or when no entry matches.
		/// </summary>
		private bool nameExists;
		private bool ipExists;

		public ModelerExistsCommand(Modeler modeler)
		{
			this.modeler = modeler;
		}

		public bool NameExists
		{
			get { return this.nameExists; }
		}

		public bool IPExists
		{
			get { return this.ipExists; }
		}

		protected override void DataPortal_Execute()
		{
			string sFilename = ModelServerMgr.Instance.StrataDataDir + "\\modelers\\modeler.setup";
			if (!System.IO.File.Exists(sFilename))
				throw new Exception("No modeler.setup found.");
			ModelersByName modelers = new ModelerSetupCollection(sFilename).ModelerList;
			// Stops at the first modeler matching by name or IP. Both flags may not reflect the
			// full file when they are split across different entries.
			for (int i = 0; i < modelers.Count; i++)
			{
				ModelServerTypes.Modeler localModeler = modelers.GetByIndex(i);
				// String == is an ordinal, case-sensitive compare, so "M1" and "m1" do not match;
				// IPAddress is compared the same way.
				if (localModeler.Name == modeler.Name)
					this.nameExists = true;
				if (localModeler.IPAddress == modeler.IPAddress)
					this.ipExists = true;
				if (nameExists || ipExists)
					break;
			}
		}
	}
}
