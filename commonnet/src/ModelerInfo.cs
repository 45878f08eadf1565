/*
 * Holds one modeler's identity, status, materials, controller versions, status-notification
 * settings and variable-width flags, and tells subscribers when a value changes. Each Set method
 * compares the new value with the stored one and raises that value's change event only when they
 * differ. The event passes this object and the caller's owner, so listeners can tell who made the
 * change. CopyModelerInfo merges a whole snapshot from another instance: it copies every changed
 * group first and raises the matching events afterwards. The status-notification setters raise
 * nothing themselves, so StatusNotifyChangeComplete must be called after a batch of them to notify
 * listeners once.
 */
using System;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.Resources;
using System.Diagnostics;

namespace commonnet
{
    /*
	 * Represents the current modeler info. This is static 
	 * state that is set by the application and retrieved
	 * by the GUI to update information.
	 */
    public class ModelerInfo
    {
        /// <summary>
        /// Strings start empty rather than null, so the getters return an empty string until a
        /// setter or CopyModelerInfo stores a value. The state starts as Disconnected, which makes
        /// ControllerCMBVersion return an empty string at first.
        /// </summary>
        public ModelerInfo()
        {
            _SupportsLockedCMB = false;

            _SupportsVariableWidth = false;
            _CtrlrVariableWidthOverride = false;

            string sUnknown = "";
            _modelerType = sUnknown;
            _modelerName = sUnknown;
            _modelerIP = sUnknown;
            _serialNum = sUnknown;
            _materials = sUnknown;
            _modelerStatus = sUnknown;
            _modelerStatusLocalized = sUnknown;
            _modelerState = commonnet.ModelerState.Disconnected;

            _modelMaterialName = sUnknown;
            _supportMaterialName = sUnknown;
            _modelMaterialVolume = 0;
            _supportMaterialVolume = 0;

            _statusNotifySettings = new StatusNotifySettings();

            // The CMB version starts as 8.5 and keeps that value until SetControllerCMBVersion
            // parses a reported version or CopyModelerInfo brings one across.
            _cmbMajorVersion = 8;
            _cmbMinorVersion = 5;

            _ctrlrSWVersion = "";

            _SupportsLockedCMB = false;
        }

		/// <summary>
		/// Merges source into this object and passes owner to every event it raises. Each flag
		/// records whether its group differed. Events are raised only after all fields have been
		/// copied, so a handler that reads another property sees the complete new snapshot rather
		/// than a half-updated one.
		/// </summary>
		public void CopyModelerInfo(ModelerInfo source, object owner)
		{
			bool raiseModelerTypeChangeEvent = false;
			bool raiseModelerNameChangeEvent = false;
			bool raiseModelerIPChangeEvent = false;
			bool raiseModelerSerialNumberChangeEvent = false;
			bool raiseModelerMaterialsChangeEvent = false;
			bool raiseModelerStatusChangeEvent = false;
			bool raiseMaterialChangeChangeEvent = false;
			bool raiseCtrlrSWVersionChangeEvent = false;

			// The static string.Equals accepts null on either side, so a null in source counts as
			// a value. Copying null over an empty string raises the event, while two nulls compare
			// equal and raise nothing.
			if (!string.Equals(_modelerType, source._modelerType))
			{
				_modelerType = source._modelerType;
				raiseModelerTypeChangeEvent = true;
			}
			if (!string.Equals(_modelerName, source._modelerName))
			{
				_modelerName = source._modelerName;
				raiseModelerNameChangeEvent = true;
			}
			if (!string.Equals(_modelerIP, source._modelerIP))
			{
				_modelerIP = source._modelerIP;
				raiseModelerIPChangeEvent = true;
			}
			if (!string.Equals(_serialNum, source._serialNum))
			{
				_serialNum = source._serialNum;
				raiseModelerSerialNumberChangeEvent = true;
			}
			if (!string.Equals(_materials, source._materials))
			{
				_materials = source._materials;
				raiseModelerMaterialsChangeEvent = true;
			}
			// The status text, its localized form and the state move as one group and share one
			// event: a difference in any of the three copies all three. Unlike SetModelerStatus,
			// this path takes the localized text and state from source as they are instead of
			// deriving them again from the status string.
			if (
					!(string.Equals(_modelerStatus, source._modelerStatus)) ||
					!(string.Equals(_modelerStatusLocalized, source._modelerStatusLocalized)) ||
					!(_modelerState == source._modelerState)
				)
			{
				_modelerStatus = source._modelerStatus;
				_modelerStatusLocalized = source._modelerStatusLocalized;
				_modelerState = source._modelerState;
				raiseModelerStatusChangeEvent = true;
			}
            // The four material values also form one group behind MaterialChangeChangeEvent.
            // Volumes are compared exactly as floats, so any difference, however small, copies the
            // group and raises the event.
            if (
                    !(string.Equals(_modelMaterialName, source._modelMaterialName)) ||
                    !(string.Equals(_supportMaterialName, source._supportMaterialName)) ||
                    !(_modelMaterialVolume == source._modelMaterialVolume) ||
                    !(_supportMaterialVolume == source._supportMaterialVolume)
                )
            {
                _modelMaterialName = source._modelMaterialName;
                _supportMaterialName = source._supportMaterialName;
                _modelMaterialVolume = source._modelMaterialVolume;
                _supportMaterialVolume = source._supportMaterialVolume;
                raiseMaterialChangeChangeEvent = true;
            }
			if (!string.Equals(_ctrlrSWVersion, source._ctrlrSWVersion))
			{
				_ctrlrSWVersion = source._ctrlrSWVersion;
				raiseCtrlrSWVersionChangeEvent = true;
			}

            // These are never raised as notifications in case something is listening
            // for it. Their values are not interesting for them.
            //
            _cmbMajorVersion = source._cmbMajorVersion;
            _cmbMinorVersion = source._cmbMinorVersion;
            // Status-notification settings and both variable-width flags are not touched here, so
            // they keep this object's own values after a merge.
            _SupportsLockedCMB = source._SupportsLockedCMB;

            // Now for each value that changed, send notification
			//
			if (raiseModelerTypeChangeEvent)
			{
				// The event field is read into a local first, so the null check and the call use
				// the same delegate even if a handler is removed in between.
				ModelerTypeEventHandler tmpModelerTypeChangeEvent = ModelerTypeChangeEvent;
				if (tmpModelerTypeChangeEvent != null)
				{
					tmpModelerTypeChangeEvent(this, owner);
				}
			}
			// Events go out in a fixed order: type, name, IP, serial number, materials, status,
			// material info, then controller software version. Handlers that depend on one another
			// see them in that order.
			if (raiseModelerNameChangeEvent)
			{
				ModelerNameEventHandler tmpModelerNameChangeEvent = ModelerNameChangeEvent;
				if (tmpModelerNameChangeEvent != null)
				{
					tmpModelerNameChangeEvent(this, owner);
				}
			}
			if (raiseModelerIPChangeEvent)
			{
				ModelerIPEventHandler tmpModelerIPChangeEvent = ModelerIPChangeEvent;
				if (tmpModelerIPChangeEvent != null)
				{
					tmpModelerIPChangeEvent(this, owner);
				}
			}
			if (raiseModelerSerialNumberChangeEvent)
			{
				ModelerSerialNumberEventHandler tmpModelerSerialNumberChangeEvent = ModelerSerialNumberChangeEvent;
				if (tmpModelerSerialNumberChangeEvent != null)
				{
					tmpModelerSerialNumberChangeEvent(this, owner);
				}
			}
			if (raiseModelerMaterialsChangeEvent)
			{
				ModelerMaterialsEventHandler tmpModelerMaterialsChangeEvent = ModelerMaterialsChangeEvent;
				if (tmpModelerMaterialsChangeEvent != null)
				{
					tmpModelerMaterialsChangeEvent(this, owner);
				}
			}
			if (raiseModelerStatusChangeEvent)
			{
				ModelerStatusEventHandler tmpModelerStatusChangeEvent = ModelerStatusChangeEvent;
				if (tmpModelerStatusChangeEvent != null)
				{
					tmpModelerStatusChangeEvent(this, owner);
				}
			}
			if (raiseMaterialChangeChangeEvent)
			{
				MaterialChangeEventHandler tmpMaterialChangeChangeEvent = MaterialChangeChangeEvent;
				if (tmpMaterialChangeChangeEvent != null)
				{
					tmpMaterialChangeChangeEvent(this, owner);
				}
			}
			if (raiseCtrlrSWVersionChangeEvent)
			{
				CtrlrSWVersionEventHandler tmpCtrlrSWVersionChangeEvent = CtrlrSWVersionChangeEvent;
				if (tmpCtrlrSWVersionChangeEvent != null)
				{
					tmpCtrlrSWVersionChangeEvent(this, owner);
				}
			}
		}
        // Get/Set for each variable
        //

        public delegate void ModelerTypeEventHandler(object subj, object owner);

        public event ModelerTypeEventHandler ModelerTypeChangeEvent;

        public string ModelerType
        {
            get
            {
                return _modelerType;
            }
        }

        /// <summary>
        /// Raises ModelerTypeChangeEvent only when the value differs. A null stored value always
        /// counts as changed, and a null newval differs from any non-null stored string. Setting
        /// null therefore raises the event, and setting null again raises it again, because the
        /// stored value is then null. The setters for name, IP, serial number, materials, status
        /// and controller software version use the same check.
        /// </summary>
        public void SetModelerType(object owner, string newval)
        {
            if ((_modelerType == null) || !_modelerType.Equals(newval))
            {
                _modelerType = newval;

                if (ModelerTypeChangeEvent != null)
                {
                    ModelerTypeChangeEvent(this, owner);
                }
            }
        }

        public delegate void ModelerNameEventHandler(object subj, object owner);

        public event ModelerNameEventHandler ModelerNameChangeEvent;

        public string ModelerName
        {
            get
            {
                return _modelerName;
            }
        }

        public void SetModelerName(object owner, string newval)
        {
            if ((_modelerName == null) || !_modelerName.Equals(newval))
            {
                _modelerName = newval;

                if (ModelerNameChangeEvent != null)
                {
                    ModelerNameChangeEvent(this, owner);
                }
            }
        }

        public delegate void ModelerIPEventHandler(object subj, object owner);

        public event ModelerIPEventHandler ModelerIPChangeEvent;

        public string ModelerIP
        {
            get
            {
                return _modelerIP;
            }
        }

        public void SetModelerIP(object owner, string newval)
        {
            if ((_modelerIP == null) || !_modelerIP.Equals(newval))
            {
                _modelerIP = newval;

                if (ModelerIPChangeEvent != null)
                {
                    ModelerIPChangeEvent(this, owner);
                }
            }
        }

        public delegate void ModelerSerialNumberEventHandler(object subj, object owner);

        public event ModelerSerialNumberEventHandler ModelerSerialNumberChangeEvent;

        public string ModelerSerialNumber
        {
            get
            {
                return _serialNum;
            }
        }

        public void SetModelerSerialNumber(object owner, string newval)
        {
            if ((_serialNum == null) || !_serialNum.Equals(newval))
            {
                _serialNum = newval;

                if (ModelerSerialNumberChangeEvent != null)
                {
                    ModelerSerialNumberChangeEvent(this, owner);
                }
            }
        }

        public delegate void ModelerMaterialsEventHandler(object subj, object owner);

        public event ModelerMaterialsEventHandler ModelerMaterialsChangeEvent;

        public string Materials
        {
            get
            {
                return _materials;
            }
        }

        public void SetModelerMaterials(object owner, string newval)
        {
            if ((_materials == null) || !_materials.Equals(newval))
            {
                _materials = newval;

                if (ModelerMaterialsChangeEvent != null)
                {
                    ModelerMaterialsChangeEvent(this, owner);
                }
            }
        }

        public delegate void ModelerStatusEventHandler(object subj, object owner);

        public event ModelerStatusEventHandler ModelerStatusChangeEvent;

        public string ModelerStatus
        {
            get
            {
                return _modelerStatus;
            }
        }

        public string ModelerStatusLocalized
        {
            get
            {
                return _modelerStatusLocalized;
            }
        }

        public ModelerState ModelerState
        {
            get
            {
                return _modelerState;
            }
        }

        /// <summary>
        /// Change detection looks only at the raw status string. The localized text and
        /// ModelerState are derived from that string through ModelerStateUtil each time it changes,
        /// so the three stay in step. The debug line is written on every call, including repeats
        /// that change nothing.
        /// </summary>
        public void SetModelerStatus(object owner, string newval)
        {
            Debug.WriteLine(String.Format("CATEX: ModelerInfo::SetModelerStatus - {0}", newval));
            if ((_modelerStatus == null) || !_modelerStatus.Equals(newval))
            {
                _modelerStatus = newval;
                _modelerStatusLocalized = ModelerStateUtil.LocalizeStatusString(newval);
                _modelerState = ModelerStateUtil.StatusStringToModelerState(newval);


                if (ModelerStatusChangeEvent != null)
                {
                    ModelerStatusChangeEvent(this, owner);
                }
            }
        }

        /// <summary>
        /// Accepts a version made of exactly two dot-separated integers. For example, "9.1" stores
        /// major 9 and minor 1. "9", "9.1.2" and "9.x" leave both parts as they were: a piece count
        /// other than two, or a failed parse of either piece, skips the update entirely. ver must
        /// not be null, because Split is called on it directly.
        /// </summary>
        public void SetControllerCMBVersion(string ver)
        {
            string[] pieces;
            char[] delim = new char[1] {'.'};

            pieces = ver.Split(delim);
            if (pieces.Length == 2)
            {
                int myMajor = 8;
                int myMinor = 5;
                bool success1, success2;

                success1 = int.TryParse(pieces[0], out myMajor);
                success2 = int.TryParse(pieces[1], out myMinor);

                // Both parts are stored together or not at all, so a half-parsed version never
                // mixes with the previous one.
                if (success1 && success2)
                {
                    _cmbMajorVersion = myMajor;
                    _cmbMinorVersion = myMinor;
                }
            }
        }

        public int CMBMajorVersion
        {
            get
            {
                return _cmbMajorVersion;
            }
        }

        public int CMBMinorVersion
        {
            get
            {
                return _cmbMinorVersion;
            }
        }

        /// <summary>
        /// Reports the stored CMB version as "major.minor" only when the state is outside the
        /// listed ones; for those states it returns an empty string. With the default values and a
        /// state outside the list, the result is "8.5".
        /// </summary>
        public string ControllerCMBVersion
        {
            get
            {
                ModelerState mystate;

                mystate = _modelerState;
                switch (mystate)
                {
                    case ModelerState.Disconnected:
                    case ModelerState.Connecting:
                    case ModelerState.Rebooting:
                    case ModelerState.InvalidModeler:
                    case ModelerState.RecheckingModelerType:
                    case ModelerState.ModelerNeedsSetup:
                    case ModelerState.Error:
                    case ModelerState.UNKNOWN:
                        return string.Empty;
                }

                int vMinor = _cmbMinorVersion;
                int vMajor = _cmbMajorVersion;
                return string.Format("{0}.{1}", vMajor.ToString(), vMinor.ToString());
            }
        }

        public StatusNotifySettings StatusNotifySettings
        {
            get
            {
                return _statusNotifySettings;
            }
        }

        /// <summary>
        /// Each status-notification setter changes one setting and raises no event. After a batch
        /// of them, StatusNotifyChangeComplete raises StatusNotifySettingsChangeEvent once.
        /// </summary>
        public void SetStatusNotifySMTPServer(object owner, string newval)
        {
            if (
                    (_statusNotifySettings.SMTPServer == null) ||
                    !_statusNotifySettings.SMTPServer.Equals(newval)
                )
            {
                _statusNotifySettings.SMTPServer = newval;
            }
        }

        /// <summary>
        /// The recipients are assigned without any comparison, so every call stores newval, even
        /// when it is the same collection.
        /// </summary>
        public void SetStatusNotifyEMailRecipients(object owner, NameValueCollection newval)
        {
                _statusNotifySettings.EMailRecipients = newval;
        }

        /// <summary>
        /// MarshalAs U1 passes the flag as a single byte to native callers. The same attribute
        /// appears on the other bool members.
        /// </summary>
        public void SetStatusNotifyEnabled(object owner,
            [MarshalAs(UnmanagedType.U1)] bool newval)
        {
            if (_statusNotifySettings.Enabled != newval)
            {
                _statusNotifySettings.Enabled = newval;
            }
        }

        public void SetStatusNotifyFromEmail(object owner, string newval)
        {
            if (
                    (_statusNotifySettings.FromEmail == null) ||
                    !_statusNotifySettings.FromEmail.Equals(newval)
                )
            {
                _statusNotifySettings.FromEmail = newval;
            }
        }

        public void SetStatusNotifyModelers(object owner, StringCollection newval)
        {
                _statusNotifySettings.Modelers = newval;
        }

        /// <summary>
        /// Call this after the status-notification setters to tell listeners the batch is done. It
        /// raises the event whether or not anything changed.
        /// </summary>
        public void StatusNotifyChangeComplete(object owner)
        {
            if (StatusNotifySettingsChangeEvent != null)
            {
                StatusNotifySettingsChangeEvent(this, owner);
            }
        }

        public delegate void StatusNotifySettingsEventHandler(object subj, object owner);

        public event StatusNotifySettingsEventHandler StatusNotifySettingsChangeEvent;

        // MATERIAL CHANGE EVENT ---------------
        //
        public delegate void MaterialChangeEventHandler(object subj, object owner);

        public event MaterialChangeEventHandler MaterialChangeChangeEvent;

        public string ModelMaterialName
        {
            get { return _modelMaterialName; }
        }

        public string SupportMaterialName
        {
            get { return _supportMaterialName; }
        }

        public float ModelMaterialVolume
        {
            get { return _modelMaterialVolume; }
        }

        public float SupportMaterialVolume
        {
            get { return _supportMaterialVolume; }
        }

        /// <summary>
        /// A difference in any one of the four values stores all four and raises
        /// MaterialChangeChangeEvent. A stored volume of zero also counts as changed. With
        /// _modelMaterialVolume at 0, its starting value, calling again with the same names and a
        /// volume of 0 still stores the values and raises the event.
        /// </summary>
        public void SetMaterialInfo(object owner, string sModelMaterialName, string sSupportMaterialName,
                                        float fModelMaterialVolume, float fSupportMaterialVolume)
        {
            if (
                    (_modelMaterialName == null) || !_modelMaterialName.Equals(sModelMaterialName) ||
                    (_supportMaterialName == null) || !_supportMaterialName.Equals(sSupportMaterialName) ||
                    (_modelMaterialVolume == 0) || (_modelMaterialVolume != fModelMaterialVolume) ||
                    (_supportMaterialVolume == 0) || (_supportMaterialVolume != fSupportMaterialVolume)
                )
            {
                _modelMaterialName = sModelMaterialName;
                _supportMaterialName = sSupportMaterialName;
                _modelMaterialVolume = fModelMaterialVolume;
                _supportMaterialVolume = fSupportMaterialVolume;

                if (MaterialChangeChangeEvent != null)
                {
                    MaterialChangeChangeEvent(this, owner);
                }
            }
        }

        // CTRLR_SW_VERSION_VALUE
        //
        public delegate void CtrlrSWVersionEventHandler(object subj, object owner);

        public event CtrlrSWVersionEventHandler CtrlrSWVersionChangeEvent;

        public string CtrlrSWVersion
        {
            get
            {
                return _ctrlrSWVersion;
            }
        }

        public void SetCtrlrSWVersion(object owner, string newval)
        {
            if ((_ctrlrSWVersion == null) || !_ctrlrSWVersion.Equals(newval))
            {
                _ctrlrSWVersion = newval;

                if (CtrlrSWVersionChangeEvent != null)
                {
                    CtrlrSWVersionChangeEvent(this, owner);
                }
            }
        }

        /// <summary>
        /// The locked-CMB flag raises no change event: SetSupportsLockedCMB only stores it, and
        /// CopyModelerInfo copies it without notification.
        /// </summary>
        public bool SupportsLockedCMB
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return _SupportsLockedCMB;
            }
        }

        public void SetSupportsLockedCMB([MarshalAs(UnmanagedType.U1)] bool newval)
        {
            if (_SupportsLockedCMB != newval)
            {
                _SupportsLockedCMB = newval;
            }
        }

        public bool CtrlrSupportsVarWidth
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return _SupportsVariableWidth;
            }
        }

        /// <summary>
        /// Stores the value on every call, with no comparison and no event. SupportsVariableWidth
        /// combines this flag with the user override.
        /// </summary>
        public void SetCtrlrSupportsVarWidth([MarshalAs(UnmanagedType.U1)] bool newval)
        {
            _SupportsVariableWidth = newval;
        }

        public bool CtrlrVarWidthOverride
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return _CtrlrVariableWidthOverride;
            }
        }

        /// <summary>
        /// Like SetCtrlrSupportsVarWidth, this stores the value on every call and raises no event.
        /// </summary>
        public void SetCtrlrVarWidthOverride([MarshalAs(UnmanagedType.U1)] bool newval)
        {
            _CtrlrVariableWidthOverride = newval;
        }

        /// <summary>
        /// Variable-width trays can be sent when the controller supports them or the user has
        /// turned them on for this controller.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SupportsVariableWidth()
        {
            return _SupportsVariableWidth || _CtrlrVariableWidthOverride;
        }

        // Hold current string values for speed
        //
        private string _modelerType;
        private string _modelerName;
        private string _modelerIP;
        private string _serialNum;
        private string _materials;
        private string _modelerStatus;
        private string _modelerStatusLocalized;
        /// <summary>
        /// SetModelerStatus keeps this field in step with _modelerStatus, and its value decides
        /// whether ControllerCMBVersion reports a version or an empty string.
        /// </summary>
        private ModelerState _modelerState;

        // This is the value we are talking to on the modeler
        // NOT the modelers own version!
        //
        private int _cmbMajorVersion;
        private int _cmbMinorVersion;

        // Info relative to the materials installed in the modeler
        //
        private string _modelMaterialName;
        private string _supportMaterialName;
        /// <summary>
        /// Volumes are floats compared exactly in the change checks. Zero is the starting value,
        /// and SetMaterialInfo always treats a stored zero as changed.
        /// </summary>
        private float _modelMaterialVolume;
        private float _supportMaterialVolume;

        // Status Notification Information
        //
        private StatusNotifySettings _statusNotifySettings;

        // Controller SW Version
        //
        private string _ctrlrSWVersion;

        // If the modeler supports locked CMB
        //
        private bool _SupportsLockedCMB;

        // If the controller supports VarWidth trays
        //
        private bool _SupportsVariableWidth;

        // If the user has not set ANY special value for var width
        //
        private bool _CtrlrVariableWidthOverride;
    }
}
