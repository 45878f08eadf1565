using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Windows.Forms;
using commonnet;
using ModelServer;
using ModelServerTypes;
using SaveListView;
using StatusNotifyGUI;

namespace PrinterSelect
{
	/// <summary>
	/// The printer selector of the main window: the list of printers of modeler.setup (PrinterList)
	/// with their live status, and the status server (ModelServer Status) that polls them. It
	/// owns the current printer: the ModelerInfo and ModelerStatusData subjects it exports are
	/// kept up to date with the current printer's settings and status, and the engines are told
	/// when the current printer changes. A change of printer type clears the pack, after asking,
	/// through the static pack events the packing control answers.
	/// </summary>
	public class PrinterSelectControl : System.Windows.Forms.UserControl
	{
		#region pack events (answered by the packing control)

		public delegate void ClearPackEventHandler();
		public static event ClearPackEventHandler ClearPackEvent;

		public delegate int PartsInPackEventHandler();
		public static event PartsInPackEventHandler PartsInPackEvent;

		public delegate bool PackCompatibleEventHandler();
		public static event PackCompatibleEventHandler PackCompatibleEvent;

		protected static void raise_ClearPackEvent()
		{
			ClearPackEventHandler handler = ClearPackEvent;
			if (handler != null)
			{
				handler();
			}
		}

		protected static int raise_PartsInPackEvent()
		{
			PartsInPackEventHandler handler = PartsInPackEvent;
			return (handler != null) ? handler() : 0;
		}

		protected static bool raise_PackCompatibleEvent()
		{
			PackCompatibleEventHandler handler = PackCompatibleEvent;
			return (handler != null) ? handler() : true;
		}

		#endregion

		#region events (answered by the main window)

		/// <summary>The status server started: the main window starts the fleet's system view.</summary>
		public delegate void StatusStartedEventHandler(object sender);
		public event StatusStartedEventHandler StatusStartedEvent;

		/// <summary>The printer list was edited and saved.</summary>
		public delegate void PrinterListChangedEventHandler(object sender);
		public event PrinterListChangedEventHandler PrinterListChangedEvent;

		/// <summary>What SaveSettings writes changed (current printer, notification settings).</summary>
		public delegate void SettingsChangedEventHandler(object sender);
		public event SettingsChangedEventHandler SettingsChangedEvent;

		protected void raise_StatusStartedEvent()
		{
			StatusStartedEventHandler handler = StatusStartedEvent;
			if (handler != null)
			{
				handler(this);
			}
		}

		protected void raise_PrinterListChangedEvent()
		{
			PrinterListChangedEventHandler handler = PrinterListChangedEvent;
			if (handler != null)
			{
				handler(this);
			}
		}

		protected void raise_SettingsChangedEvent()
		{
			SettingsChangedEventHandler handler = SettingsChangedEvent;
			if (handler != null)
			{
				handler(this);
			}
		}

		#endregion

		/// <summary>
		/// The settings section this control writes into the main window's settings stream.
		/// </summary>
		[Serializable]
		private class PrinterSelectSettings
		{
			public string CurrentModeler;
			public ListViewSettings Columns;
			public StatusNotifySettings Notify;
		}

		private delegate void StatusUpdateDelegate(string modelerName, byte[] xml);

		public PrinterSelectControl()
		{
			InitializeComponent();

			_rmApp = RaldezaUtil.GetApplicationResources();
			_rmStr = RaldezaUtil.GetStringResources();

			_modelerInfo = new ModelerInfo();
			_modelerStatusData = new ModelerStatusData();
			_currentModelerName = "";

			// The printer list lives in <data folder>/modelers/modeler.setup, where the status
			// server also reads it; an empty one is made on first use.
			string dir = Path.Combine(RaldezaUtil.StrataDatadir, "modelers");
			if (!Directory.Exists(dir))
			{
				Directory.CreateDirectory(dir);
			}
			_modelerSetupPath = Path.Combine(dir, "modeler.setup");
			if (!File.Exists(_modelerSetupPath))
			{
				new ModelerSetupCollection(_modelerSetupPath).SaveModelerList(_modelerSetupPath);
			}
			this.printerList1.ModelerSetupPath = _modelerSetupPath;

			this.printerList1.CurrentModelerChanged += new PrinterList.CurrentModelerChangedHandler(this.printerList1_CurrentModelerChanged);
			this.printerList1.OnPrinterListChanged += new PrinterList.PrinterListChangedHandler(this.printerList1_OnPrinterListChanged);
			this.printerList1.ConfirmCurrentModelerChange += new PrinterList.ConfirmCurrentModelerChangeHandler(this.printerList1_ConfirmCurrentModelerChange);
			this.printerList1.QueryTypeChangeCausesClear += new PrinterList.QueryTypeChangeCausesClearHandler(this.printerList1_QueryTypeChangeCausesClear);
			this.printerList1.ConfirmOldModelerInfo += new PrinterList.ConfirmOldModelerInfoHandler(this.printerList1_ConfirmOldModelerInfo);
			this.printerList1.ConfirmUPnPModelerInfo += new PrinterList.ConfirmUPnPModelerInfoHandler(this.printerList1_ConfirmUPnPModelerInfo);

			pvtLoadList();
		}

		#region subjects

		/// <summary>
		/// The current printer (ModelerInfo) and its last status (ModelerStatusData) are owned
		/// here and shared with the other controls.
		/// </summary>
		public void ExportSubjects(ArrayList subjects)
		{
			subjects.Add(_modelerInfo);
			subjects.Add(_modelerStatusData);
		}

		/// <summary>
		/// Takes the display units, which the status server uses for the values it formats.
		/// </summary>
		public void ImportSubjects(ArrayList subjects)
		{
			foreach (object subject in subjects)
			{
				if (subject.GetType().ToString().Equals("commonnet.DisplayUnits"))
				{
					_displayUnits = (DisplayUnits)subject;
					_displayUnits.UnitChangeEvent += new DisplayUnits.DisplayUnitEventHandler(this.DisplayUnitChangeHandler);
				}
			}
		}

		#endregion

		#region public interface

		/// <summary>
		/// The modeler.setup file listing the printers.
		/// </summary>
		public string ModelerSetupPath
		{
			get { return _modelerSetupPath; }
		}

		/// <summary>
		/// The status server, once StartStatus has run; null before.
		/// </summary>
		public IStatus ModelServerStatus
		{
			get { return _status; }
		}

		/// <summary>
		/// The current printer's name.
		/// </summary>
		public string selectedName()
		{
			return _currentModelerName;
		}

		/// <summary>
		/// With an empty printer list, adds the first printer found on the network and makes it
		/// the current one. True when one was added.
		/// </summary>
		public bool AutoAddInitialUPnPModeler()
		{
			bool added = this.printerList1.AutoAddInitialUPnPModeler();
			if (added)
			{
				pvtLoadList();
			}
			return added;
		}

		/// <summary>
		/// Starts the status server (once) and subscribes to the status of the listed printers,
		/// the current one polled fast.
		/// </summary>
		public void StartStatus()
		{
			if (_status != null)
			{
				return;
			}
			try
			{
				_service = new ModelServerWinService();
				_service.StartStatusDLL(RaldezaUtil.GetApplicationID().ToString());

				_status = new Status(RaldezaUtil.StrataDatadir);
				_status.ModelerStatusEvent += new ModelerStatusHandler(this.OnModelerStatus);
				if (_displayUnits != null && _displayUnits.Units.Length > 0)
				{
					_status.SetDisplayUnits(_displayUnits.Units);
				}
				pvtApplyNotifySettings();
				_status.Subscribe(_currentModelerName);
				// The timers poll from now on; every listed printer is asked once at once so the
				// list shows its status without waiting for the slow timer.
				ModelersByName mdls = new ModelerSetupCollection(_modelerSetupPath).ModelerList;
				for (int i = 0; i < mdls.Count; i++)
				{
					_status.GetXmlStatusAsynch(mdls.GetByIndex(i).Name, mdls.GetByIndex(i).IPAddress);
				}
				raise_StatusStartedEvent();
			}
			catch (Exception ex)
			{
				Debug.WriteLine(string.Format("CATEX: ** Excep in PrinterSelectControl.StartStatus, [{0}]", ex.ToString()));
				RaldezaStatusBar.SetStatusText(_rmApp.GetString("PrinterSelect.PrinterStatusError"), StatusMsgType.Error);
			}
		}

		/// <summary>
		/// Stops polling and shuts the status server down.
		/// </summary>
		public void StopStatus()
		{
			if (_status == null)
			{
				return;
			}
			try
			{
				_status.ModelerStatusEvent -= new ModelerStatusHandler(this.OnModelerStatus);
				_status.UnsubscribeSynch();
				_service.StopStatusDLL();
				_status.Dispose();
			}
			catch (Exception ex)
			{
				Debug.WriteLine(string.Format("CATEX: ** Excep in PrinterSelectControl.StopStatus, [{0}]", ex.ToString()));
			}
			finally
			{
				_status = null;
				_service = null;
			}
		}

		/// <summary>
		/// Opens the e-mail notification options; on OK the settings are kept with the current
		/// printer's settings and handed to the status server.
		/// </summary>
		public void ShowStatusNotifyForm()
		{
			StatusNotifyOptions dlg = new StatusNotifyOptions(_modelerInfo.StatusNotifySettings, _modelerSetupPath);
			if (_status != null)
			{
				dlg.TestNotify = new StatusNotifyOptions.TestNotifyDelegate(this.pvtTestNotify);
			}
			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				StatusNotifySettings settings = new StatusNotifySettings();
				dlg.SaveSettings(settings);
				pvtSetNotifySettings(settings);
				pvtApplyNotifySettings();
				raise_SettingsChangedEvent();
			}
		}

		/// <summary>
		/// Makes the named printer the current one (command line); an unknown name is ignored.
		/// </summary>
		public void set3DPrinterName(string name)
		{
			if (pvtFindModeler(name) != null)
			{
				pvtSetCurrentModeler(name);
			}
		}

		/// <summary>
		/// Writes this control's section of the settings stream: the current printer, the list
		/// layout and the notification settings.
		/// </summary>
		public void SaveSettings(BinaryFormatter bf, FileStream fs)
		{
			PrinterSelectSettings settings = new PrinterSelectSettings();
			settings.CurrentModeler = _currentModelerName;
			settings.Columns = new ListViewSettings();
			this.printerList1.ExtractColumnData(settings.Columns);
			settings.Notify = _modelerInfo.StatusNotifySettings;
			bf.Serialize(fs, settings);
		}

		/// <summary>
		/// Reads back the section SaveSettings wrote.
		/// </summary>
		public void RestoreSettings(BinaryFormatter bf, FileStream fs)
		{
			PrinterSelectSettings settings = (PrinterSelectSettings)bf.Deserialize(fs);
			if (settings.Columns != null)
			{
				this.printerList1.ApplyColumnData(settings.Columns);
			}
			if (settings.Notify != null)
			{
				pvtSetNotifySettings(settings.Notify);
			}
			if (settings.CurrentModeler != null && pvtFindModeler(settings.CurrentModeler) != null)
			{
				pvtSetCurrentModeler(settings.CurrentModeler);
			}
		}

		/// <summary>
		/// Expanded, the selector fills its container; collapsed it keeps to the height the
		/// list needs for a few rows, at the top.
		/// </summary>
		public void Expand(bool expand)
		{
			if (expand)
			{
				this.Dock = DockStyle.Fill;
			}
			else
			{
				this.Dock = DockStyle.Top;
				this.Height = this.printerList1.MinimumControlSize.Height;
			}
		}

		/// <summary>
		/// Moves the selector onto another tab (it is one instance shared by the tabs).
		/// </summary>
		public void MoveToNewContainer(Control.ControlCollection controls)
		{
			controls.Add(this);
		}

		public void SetDefaultFocus()
		{
			this.printerList1.Focus();
		}

		#endregion

		#region current printer

		private Modeler pvtFindModeler(string name)
		{
			if (name == null)
			{
				return null;
			}
			ModelersByName mdls = new ModelerSetupCollection(_modelerSetupPath).ModelerList;
			int index = mdls.IndexOfName(name);
			return (index >= 0) ? mdls.GetByIndex(index) : null;
		}

		/// <summary>
		/// Reloads the list; the current printer stays if still listed, else the first becomes it.
		/// </summary>
		private void pvtLoadList()
		{
			ModelersByName mdls = new ModelerSetupCollection(_modelerSetupPath).ModelerList;
			string current = _currentModelerName;
			if (mdls.IndexOfName(current) < 0)
			{
				current = (mdls.Count > 0) ? mdls.GetByIndex(0).Name : "";
			}
			this.printerList1.LoadModelerSetup(current);
			if (!current.Equals(_currentModelerName))
			{
				pvtSetCurrentModeler(current);
			}
		}

		/// <summary>
		/// Makes a printer the current one: the list marks it, ModelerInfo takes its settings, the
		/// engines are told, and the status server polls it fast and is asked for it at once.
		/// </summary>
		private void pvtSetCurrentModeler(string name)
		{
			_currentModelerName = name;
			this.printerList1.SetCurrentModeler(name);

			Modeler mod = pvtFindModeler(name);
			if (mod == null)
			{
				return;
			}
			_modelerInfo.SetModelerName(this, mod.Name);
			_modelerInfo.SetModelerType(this, mod.InternalModel);
			_modelerInfo.SetModelerIP(this, mod.IPAddress);
			_modelerInfo.SetModelerSerialNumber(this, mod.SerialNumber);
			_modelerInfo.SetModelerMaterials(this, mod.Materials);
			_modelerStatusData.ClearDataSet(this);

			// Brace-quoted, as the engines' scripts read names with spaces.
			string cmd = string.Format("setVar currentModeler {{{0}}}", mod.Name);
			Module1.doSpdqCmd(cmd, null, 0);
			Module1.doAdminCmd(cmd, null, 0);
			Module1.doSpdqCmd("currentModelerChanged currentModeler value", null, 0);
			Module1.doAdminCmd("adminModelerChanged currentModeler value", null, 0);
			Module1.doInsightCmd(string.Format("setVar modelerType {0}", mod.InternalModel), null, 0);

			if (_status != null)
			{
				_status.SubscriptionChangeCurrentModeler(mod.Name);
				_status.GetXmlStatusAsynch(mod.Name, mod.IPAddress);
			}
		}

		private void printerList1_CurrentModelerChanged(string sModelerName)
		{
			pvtSetCurrentModeler(sModelerName);
			raise_SettingsChangedEvent();
		}

		/// <summary>
		/// The list was edited (and saved): the status server rereads it.
		/// </summary>
		private void printerList1_OnPrinterListChanged(string sOldModelerName, string sNewModelerName, string sCurrentModelerName, bool bCurrNeedsRefresh)
		{
			if (_status != null)
			{
				_status.SubscriptionReset(sCurrentModelerName);
			}
			if (bCurrNeedsRefresh || !string.Equals(sCurrentModelerName, _currentModelerName))
			{
				pvtSetCurrentModeler(sCurrentModelerName);
				raise_SettingsChangedEvent();
			}
			raise_PrinterListChangedEvent();
		}

		/// <summary>
		/// True when a change of printer type would clear the pack: the pack holds parts.
		/// </summary>
		private bool printerList1_QueryTypeChangeCausesClear()
		{
			return raise_PartsInPackEvent() > 0;
		}

		/// <summary>
		/// A change between printers of the same type, or with an empty pack, goes ahead. Else the
		/// user is asked (after the caller's message prefix) and, on Yes, the pack is cleared.
		/// </summary>
		private bool printerList1_ConfirmCurrentModelerChange(string sOldType, string sNewType, string sMsgPrefix)
		{
			if (string.Equals(sOldType, sNewType) || raise_PartsInPackEvent() == 0)
			{
				return true;
			}
			StringBuilder msg = new StringBuilder();
			if (!string.IsNullOrEmpty(sMsgPrefix))
			{
				msg.Append(sMsgPrefix);
				msg.Append(" ");
			}
			msg.AppendFormat("Changing from a {0} to a {1} printer clears the pack. Continue?",
				Modeler.DisplayTypeFromInternalMType(sOldType), Modeler.DisplayTypeFromInternalMType(sNewType));
			if (MessageBox.Show(this, msg.ToString(), _rmApp.GetString("ProductLineFullPlural"),
					MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
			{
				raise_ClearPackEvent();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Asks the printer at the address for its status and reports its type. The reply is an
		/// error text, empty on success.
		/// </summary>
		private string printerList1_ConfirmOldModelerInfo(string sIPAddress, ref string sInternalType)
		{
			string tempFile = Path.GetTempFileName();
			try
			{
				DataSet ds = pvtGetStatus(sIPAddress, sIPAddress, tempFile);
				if (ds == null || !ds.Tables.Contains("General") || ds.Tables["General"].Rows.Count == 0)
				{
					return _rmApp.GetString("PrinterList.PrinterVerificationDisconnected");
				}
				DataRow general = ds.Tables["General"].Rows[0];
				sInternalType = general.Table.Columns.Contains("modelerType") ? general["modelerType"].ToString() : "";
				return "";
			}
			finally
			{
				File.Delete(tempFile);
			}
		}

		/// <summary>
		/// Asks the network list for the printer's present address and type.
		/// </summary>
		private string printerList1_ConfirmUPnPModelerInfo(string sUDN, ref string sIPAddress, ref string sInternalType)
		{
			string serial = "";
			string model = "";
			string ip = "";
			ModelerList list = new ModelerList();
			try
			{
				list.GetDeviceInfo(sUDN, ref ip, ref model, ref serial);
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
			finally
			{
				list.Dispose();
			}
			if (ip.Length == 0)
			{
				return _rmApp.GetString("PrinterList.PrinterVerificationDisconnected");
			}
			sIPAddress = ip;
			sInternalType = Modeler.InternalTypeFromDisplayMType(model);
			return "";
		}

		#endregion

		#region status

		/// <summary>
		/// One status request, answered synchronously: the status XML read into a DataSet, or
		/// null when the printer did not answer. Needs the status server.
		/// </summary>
		private DataSet pvtGetStatus(string name, string ip, string file)
		{
			if (_status == null)
			{
				StartStatus();
			}
			if (_status == null)
			{
				return null;
			}
			string result = "";
			int resultLength = 0;
			_status.GetXmlStatusSynch(file, name, ip, ref result, ref resultLength);
			FileInfo fi = new FileInfo(file);
			if (!fi.Exists || fi.Length == 0)
			{
				return null;
			}
			ModelerStatusData data = new ModelerStatusData();
			using (FileStream fs = File.OpenRead(file))
			{
				if (!data.SetDataSetFromXMLStream(this, fs))
				{
					return null;
				}
			}
			return data.DataSet;
		}

		/// <summary>
		/// A printer's status arrived (on a server thread): the file is read and released here,
		/// and the screen is updated on the UI thread.
		/// </summary>
		private void OnModelerStatus(string ModelerName, string FileName, string CmdResult, int CmdResultLength, bool DataCached, string Source)
		{
			byte[] xml = null;
			try
			{
				if (!string.IsNullOrEmpty(FileName) && File.Exists(FileName))
				{
					xml = File.ReadAllBytes(FileName);
					File.Delete(FileName);
				}
			}
			catch (Exception ex)
			{
				Debug.WriteLine(string.Format("CATEX: ** Excep in PrinterSelectControl.OnModelerStatus, [{0}]", ex.ToString()));
			}

			if (this.IsHandleCreated && this.InvokeRequired)
			{
				this.BeginInvoke(new StatusUpdateDelegate(this.UpdateStatus), new object[] { ModelerName, xml });
			}
			else
			{
				UpdateStatus(ModelerName, xml);
			}
		}

		/// <summary>
		/// Shows a printer's status in its row; for the current printer, also updates ModelerInfo
		/// and ModelerStatusData. No XML (the printer did not answer) shows it disconnected.
		/// </summary>
		private void UpdateStatus(string modelerName, byte[] xml)
		{
			ModelerStatusData data = new ModelerStatusData();
			bool ok = (xml != null) && (xml.Length > 0) && data.SetDataSetFromXMLStream(this, new MemoryStream(xml));
			DataSet ds = data.DataSet;
			if (!ok || !ds.Tables.Contains("ExtractedStatus") || ds.Tables["ExtractedStatus"].Rows.Count == 0)
			{
				this.printerList1.SendStatusToPrinterList(modelerName, "Disconnected", "", "", "", "", "", "");
				if (string.Equals(modelerName, _currentModelerName))
				{
					_modelerInfo.SetModelerStatus(this, "Disconnected");
					_modelerStatusData.ClearDataSet(this);
				}
				return;
			}

			DataRow extracted = ds.Tables["ExtractedStatus"].Rows[0];
			DataRow general = (ds.Tables.Contains("General") && ds.Tables["General"].Rows.Count > 0) ? ds.Tables["General"].Rows[0] : null;
			string state = pvtValue(extracted, "modelerState");
			string modelTip = pvtValue(general, "partTip");
			string modelMaterial = pvtValue(extracted, "modelMaterialName");
			string supportMaterial = pvtValue(extracted, "supportMaterialName");
			double modelVol = pvtNumber(pvtValue(extracted, "modelMatlRemainingSpool"));
			double supportVol = pvtNumber(pvtValue(extracted, "supportMatlRemainingSpool"));

			this.printerList1.SendStatusToPrinterList(modelerName, state, modelTip, modelMaterial,
				pvtVolumeText(modelVol), pvtVolumeText(supportVol),
				pvtValue(extracted, "jobElapsedTime"), pvtValue(extracted, "timeRemaining"));

			if (string.Equals(modelerName, _currentModelerName))
			{
				_modelerInfo.SetModelerStatus(this, state);
				_modelerInfo.SetMaterialInfo(this, modelMaterial, supportMaterial, (float)modelVol, (float)supportVol);
				string version = pvtValue(extracted, "controllerVersion");
				if (version.Length > 0)
				{
					_modelerInfo.SetCtrlrSWVersion(this, version);
				}
				string cmbVersion = pvtValue(extracted, "controllerCMBVersion");
				if (cmbVersion.Length > 0)
				{
					_modelerInfo.SetControllerCMBVersion(cmbVersion);
				}
				_modelerStatusData.SetDataSetFromXMLStream(this, new MemoryStream(xml));
			}
		}

		private static string pvtValue(DataRow row, string column)
		{
			if (row == null || !row.Table.Columns.Contains(column) || row[column] == DBNull.Value)
			{
				return "";
			}
			return row[column].ToString();
		}

		private static double pvtNumber(string s)
		{
			double d;
			return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0.0;
		}

		private string pvtVolumeText(double cubicInches)
		{
			if (_displayUnits == null || _displayUnits.Units.Length == 0)
			{
				return string.Format(CultureInfo.CurrentCulture, "{0:F2} in\u00b3", cubicInches);
			}
			return string.Format(CultureInfo.CurrentCulture, "{0:F2} {1}", _displayUnits.VolumeToDisplayUnits(cubicInches), _displayUnits.CubicVolumeUnits);
		}

		private void DisplayUnitChangeHandler(object subj, object owner)
		{
			if (_status != null)
			{
				_status.SetDisplayUnits(_displayUnits.Units);
				_status.GetCachedStatusAsynchAll();
			}
		}

		#endregion

		#region notification

		private void pvtSetNotifySettings(StatusNotifySettings settings)
		{
			_modelerInfo.SetStatusNotifySMTPServer(this, settings.SMTPServer);
			_modelerInfo.SetStatusNotifyFromEmail(this, settings.FromEmail);
			_modelerInfo.SetStatusNotifyEMailRecipients(this, settings.EMailRecipients);
			_modelerInfo.SetStatusNotifyModelers(this, settings.Modelers);
			_modelerInfo.SetStatusNotifyEnabled(this, settings.Enabled);
			_modelerInfo.StatusNotifyChangeComplete(this);
		}

		private NotifySettings pvtNotifySettings(StatusNotifySettings from)
		{
			NotifySettings settings = new NotifySettings(NotifyConfigName, true, false, new Translator(ModelerStateUtil.LocalizeStatusString));
			StatusNotifyOptions.CopyNotifySettings(from, settings);
			return settings;
		}

		/// <summary>
		/// Hands the current notification settings to the status server.
		/// </summary>
		private void pvtApplyNotifySettings()
		{
			if (_status != null)
			{
				_status.SetNotifySettings(pvtNotifySettings(_modelerInfo.StatusNotifySettings));
			}
		}

		private void pvtTestNotify(string sSubject, string sMessage, StatusNotifySettings settings, ref string sErrorString)
		{
			_status.TestNotify(sSubject, sMessage, pvtNotifySettings(settings), ref sErrorString);
		}

		#endregion

		private void PrinterSelectControl_Load(object sender, EventArgs e)
		{
			// With printers listed, status starts with the window; a first run starts it once a
			// printer has been added (AutoAddInitialUPnPModeler).
			if (!this.DesignMode && new ModelerSetupCollection(_modelerSetupPath).ModelerList.Count > 0)
			{
				StartStatus();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				StopStatus();
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.printerList1 = new PrinterSelect.PrinterList();
			this.SuspendLayout();
			//
			// printerList1
			//
			this.printerList1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.printerList1.Name = "printerList1";
			this.printerList1.TabIndex = 0;
			//
			// PrinterSelectControl
			//
			this.Controls.Add(this.printerList1);
			this.Name = "PrinterSelectControl";
			this.Size = new System.Drawing.Size(700, 260);
			this.Load += new System.EventHandler(this.PrinterSelectControl_Load);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Base name of the notification rules file (shipped beside ModelServerTypes).
		/// </summary>
		private const string NotifyConfigName = "RemoteNotifyFDMCC";

		private System.ComponentModel.IContainer components = null;
		private PrinterList printerList1;
		private ResourceManager _rmApp;
		private ResourceManager _rmStr;
		private ModelerInfo _modelerInfo;
		private ModelerStatusData _modelerStatusData;
		private DisplayUnits _displayUnits;
		private string _modelerSetupPath;
		private string _currentModelerName;
		private ModelServerWinService _service;
		private Status _status;
	}
}
