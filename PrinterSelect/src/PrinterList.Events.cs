/*
 * Part of the PrinterList control. It raises events so the host can confirm or react to modeler
 * changes, and it fills the list view with one row per modeler read from the setup file at
 * m_ModelerSetupPath. Status updates then fill each row's empty columns, matching rows by modeler
 * name and moving to the control's thread when needed. The class keeps the current modeler name, a
 * busy flag and a flag for whether column settings were restored. ChangeCursor and
 * AddNetworkEnabled both set the enabled state of the auto-add button, so the last call decides
 * it.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ModelServerTypes;
using SaveListView;
using commonnet;
namespace PrinterSelect
{
    public partial class PrinterList : UserControl
    {
        //Event declaration
        public event PrinterListChangedHandler OnPrinterListChanged;
        /// <summary>
        /// MarshalAs U1 makes the bool a single byte when the delegate is marshaled to unmanaged
        /// code.
        /// </summary>
        public delegate void PrinterListChangedHandler(string sOldModelerName, string sNewModelerName, string sCurrentModelerName, [MarshalAs(UnmanagedType.U1)] bool bCurrNeedsRefresh);
        protected void raise_OnPrinterListChanged(string sOldModelerName, string sNewModelerName, string sCurrentModelerName, bool bCurrNeedsRefresh)
        {
            // The event is copied to a local first, so a handler removed between the null check
            // and the call cannot cause a null reference.
            PrinterListChangedHandler handler = OnPrinterListChanged;
            if (handler != null)
            {
                handler(sOldModelerName, sNewModelerName, sCurrentModelerName, bCurrNeedsRefresh);
            }
        }
        public event ModalDialogHandler ModalDialogUp;
        /// <summary>
        /// ModalDialogUp and ModalDialogDown share this parameterless delegate type.
        /// </summary>
        public delegate void ModalDialogHandler();
        protected void raise_ModalDialogUp()
        {
            ModalDialogHandler handler = ModalDialogUp;
            if (handler != null)
            {
                handler();
            }
        }
        public event ModalDialogHandler ModalDialogDown;
        protected void raise_ModalDialogDown()
        {
            ModalDialogHandler handler = ModalDialogDown;
            if (handler != null)
            {
                handler();
            }
        }
        public event ConfirmUPnPModelerInfoHandler ConfirmUPnPModelerInfo;
        public delegate string ConfirmUPnPModelerInfoHandler(string sUDN, ref string sIPAddress, ref string sInternalType);
        protected string raise_ConfirmUPnPModelerInfo(string sUDN, ref string sIPAddress, ref string sInternalType)
        {
            ConfirmUPnPModelerInfoHandler handler = ConfirmUPnPModelerInfo;
            if (handler != null)
            {
                // With several subscribers, each one receives the ref values left by the one
                // before it, and only the last subscriber's return value is returned.
                return handler(sUDN, ref sIPAddress, ref sInternalType);
            }
            // With no subscriber, the result is null and sIPAddress and sInternalType come back
            // unchanged.
            return null;
        }
        public event ConfirmOldModelerInfoHandler ConfirmOldModelerInfo;
        public delegate string ConfirmOldModelerInfoHandler(string sIPAddress, ref string sInternalType);
        protected string raise_ConfirmOldModelerInfo(string sIPAddress, ref string sInternalType)
        {
            ConfirmOldModelerInfoHandler handler = ConfirmOldModelerInfo;
            if (handler != null)
            {
                return handler(sIPAddress, ref sInternalType);
            }
            return null;
        }
        public event ConfirmCurrentModelerChangeHandler ConfirmCurrentModelerChange;
        [return: MarshalAs(UnmanagedType.U1)]
        public delegate bool ConfirmCurrentModelerChangeHandler(string sOldType, string sNewType, string sMsgPrefix);
        protected bool raise_ConfirmCurrentModelerChange(string sOldType, string sNewType, string sMsgPrefix)
        {
            ConfirmCurrentModelerChangeHandler handler = ConfirmCurrentModelerChange;
            if (handler != null)
            {
                return handler(sOldType, sNewType, sMsgPrefix);
            }
            // With no subscriber, the change counts as not confirmed.
            return false;
        }
        public event CurrentModelerChangedHandler CurrentModelerChanged;
        public delegate void CurrentModelerChangedHandler(string sModelerName);
        protected void raise_CurrentModelerChanged(string sModelerName)
        {
            CurrentModelerChangedHandler handler = CurrentModelerChanged;
            if (handler != null)
            {
                handler(sModelerName);
            }
        }
        public event QueryTypeChangeCausesClearHandler QueryTypeChangeCausesClear;
        [return: MarshalAs(UnmanagedType.U1)]
        public delegate bool QueryTypeChangeCausesClearHandler();
        protected bool raise_QueryTypeChangeCausesClear()
        {
            QueryTypeChangeCausesClearHandler handler = QueryTypeChangeCausesClear;
            if (handler != null)
            {
                return handler();
            }
            // With no subscriber, a type change is taken not to cause a clear.
            return false;
        }
        public void LoadModelerSetup(string sDefaultEntry)
        {
            // The name is stored before the reload, and the row is selected only afterwards,
            // because the rows are rebuilt during the reload.
            _sCurrentModelerName = sDefaultEntry;
            LoadModelerSetup();
            pvtListViewSelectByName(sDefaultEntry);
        }
        public void LoadModelerSetup()
        {
            // When no setup path is set, the method does nothing and the existing rows stay as
            // they are.
            if (m_ModelerSetupPath != null)
            {
                // The rows are cleared before reading, so if the load throws partway, only the
                // rows added before the exception remain.
                lvPrinterList.Items.Clear();
                try
                {
                    ModelerSetupCollection mdlSetup = new ModelerSetupCollection(m_ModelerSetupPath);
                    ModelersByName mdls = mdlSetup.ModelerList;
                    for (int n = 0; n < mdls.Count; n++)
                    {
                        Modeler mod = mdls.GetByIndex(n);
                        // There are twelve columns: 0 name, 1 display type, 2 to 8 left blank for
                        // SendStatusToPrinterList (status, elapsed, remaining, tip, material name,
                        // model volume, support volume), 9 location, 10 IP address, 11 UDN.
                        string[] sItems = { mod.Name, mod.DisplayType, "", "", "", "", "", "", "", mod.Location, mod.IPAddress, mod.UDN };
                        ListViewItem lvi = new ListViewItem(sItems);
                        lvi.ImageIndex = pvtImageIndexFromInternalName(mod.InternalModel, mod.Name);
                        lvPrinterList.Items.Add(lvi);
                    }
                    //
                    // default-select the first modeler
                    if ((lvPrinterList.Items.Count > 0) && (lvPrinterList.SelectedItems.Count == 0))
                    {
                        // After the clear, the new rows start unselected, so whenever any modelers
                        // exist the first row is selected.
                        lvPrinterList.Items[0].Selected = true;
                    }
                    pvtSetEditDeleteSensitivity();
                }
                catch (Exception ex)
                {
                    // Failures are only written to debug output, and the caller is not told.
                    System.Diagnostics.Debug.WriteLine(string.Format("CATEX: ** Excep in PrinterList.LoadModelerSetup, [{0}]", ex.ToString()));
                }
            }
        }
        public void SendStatusToPrinterList(string sModelerName,
                                             string sStatus,
                                             string sModelTip,
                                             string sModelMaterialName,
                                             string sModelMaterialVolume,
                                            string sSupportMaterialVolume,
                                              string sElapsedTime,
                                              string sTimeRemaining)
        {
            // A call from another thread is passed to the control's thread through
            // _sendStatusDelegate with the same eight arguments, and Invoke waits until that call
            // finishes.
            if (this.InvokeRequired)
            {
                object[] paralist = { sModelerName, sStatus, sModelTip, sModelMaterialName, sModelMaterialVolume, sSupportMaterialVolume, sElapsedTime, sTimeRemaining };
                this.Invoke(_sendStatusDelegate, paralist);

            }
            else
            {
                // Rows are matched by exact, case-sensitive comparison of the first column. Only
                // the first match is updated, and an unknown name changes nothing.
                foreach (ListViewItem lvi in lvPrinterList.Items)
                {
                    if (string.Equals(lvi.Text, sModelerName))
                    {
                        // Status and times are localized, while the tip, the material name and
                        // both volumes are shown as passed in.
                        lvi.SubItems[2].Text = commonnet.ModelerStateUtil.LocalizeStatusString(sStatus);
                        lvi.SubItems[3].Text = RaldezaUtil.LocalizeElapsedTime(sElapsedTime);
                        lvi.SubItems[4].Text = RaldezaUtil.LocalizeTimeRemaining(sTimeRemaining);
                        lvi.SubItems[7].Text = sModelMaterialVolume;
                        lvi.SubItems[8].Text = sSupportMaterialVolume;
                        lvi.SubItems[5].Text = sModelTip;
                        lvi.SubItems[6].Text = sModelMaterialName;
                        break;
                    }
                }
            }
        }
        public void SetCurrentModeler(string sModelerName)
        {
            _sCurrentModelerName = sModelerName;
            // This only refreshes the row images. It does not change the selection or raise
            // CurrentModelerChanged.
            pvtRefreshLVImageIndex();
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool AutoAddInitialUPnPModeler()
        {
            int i;
            Modelers mdlsToAdd, mdlsUPnP;
            bool bAdded = false;

            ModelerSetupCollection mdlSetUp = new ModelerSetupCollection(this.ModelerSetupPath);

            // A modeler is added automatically only when the setup has no modelers yet.
            if (mdlSetUp.ModelerList.Count < 1)
            {
                // The dialog is created only so its AllUdnModelers list can be read, and it is not
                // shown here.
                AddPrinterAutoDialog dlg = new AddPrinterAutoDialog();
                mdlsUPnP = dlg.AllUdnModelers;
                if (mdlsUPnP.Count > 0)
                {
                    mdlsToAdd = new Modelers();
                    // Only the first discovered modeler is added, so the loop runs once. For
                    // example, with three modelers found, only index 0 is added and the method
                    // returns true.
                    mdlsToAdd.Add(mdlsUPnP.GetByIndex(0));
                    for (i = 0; i < mdlsToAdd.Count; i += 1)
                    {
                        bAdded = true;
                        Modeler mod = mdlsToAdd.GetByIndex(i);
                        pvtAddToModelerSetup(mod);
                    }
                }
            }
            // The result is false when the setup already had modelers or when none were
            // discovered.
            return bAdded;
        }
        public void ChangeCursor(Cursor cursor, [MarshalAs(UnmanagedType.U1)] bool busy)
        {
            this.Cursor = cursor;
            // While busy, all five action buttons are disabled, so AddNetworkEnabled reads false
            // until a call with busy set to false.
            _busyProcessing = busy;
            btnEdit.Enabled = !busy;
            btnDelete.Enabled = !busy;
            btnSetCurrent.Enabled = !busy;
            btnAddAuto.Enabled = !busy;
            btnAddManual.Enabled = !busy;
        }
        public void ExtractColumnData(ListViewSettings lvSettings)
        {
            lvSettings.SaveFormat(lvPrinterList);
        }
        public void ApplyColumnData(ListViewSettings lvSettings)
        {
            // The flag is reset first, so a restore that throws leaves it false.
            _settingsRestored = false;
            try
            {
                _settingsRestored = lvSettings.RestoreFormat(lvPrinterList);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(string.Format("CATEX: ** Excep in PrinterList.ApplyColumnData, [{0}]", ex.ToString()));
            }
        }
        public Size MinimumControlSize
        {
            get
            {
                //
                // we have to form our own opinion of these dimensions
                int btnsWidth = btnAddManual.Width + btnAddAuto.Width;
                btnsWidth += btnSetCurrent.Width + btnDelete.Width;
                btnsWidth += btnEdit.Width;
                //
                // add some border fudge
                System.Drawing.Point ptAdd = btnEdit.Location;
                System.Drawing.Point ptSetCurrent = btnSetCurrent.Location;
                System.Drawing.Point ptEdit = btnEdit.Location;
                // Worked example: btnEdit is 75 wide at X 400 and btnSetCurrent is at X 300. The
                // overlap is 4 - 75 - 400 = -471, the next value is (300 - 471) * 2 = -342, and
                // (400 - 342) * 2 = 116 is added to the summed button widths.
                int nEffectiveOverlap = 4 - btnEdit.Width - ptEdit.X;
                int nDistanceBetweenBtnEditAndAddForEffectiveClip = (ptSetCurrent.X + nEffectiveOverlap) * 2;
                btnsWidth += (ptAdd.X + nDistanceBetweenBtnEditAndAddForEffectiveClip) * 2;
                // The height is the group box height minus the list view height, which is the
                // frame around the list, plus room for eight rows of text. For example, 200 - 150
                // + 13 * 8 = 154.
                int heightDelta = -lvPrinterList.Height;
                int heightBase = gbcPrinterList.Height + heightDelta;
                heightBase += lvPrinterList.Font.Height * 8;
                //
                // send it back
                return new System.Drawing.Size(btnsWidth, heightBase);
            }
        }
        /// <summary>
        /// This property reads and writes btnAddAuto.Enabled directly, which ChangeCursor also
        /// sets.
        /// </summary>
        public bool AddNetworkEnabled
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return btnAddAuto.Enabled;
            }

            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                btnAddAuto.Enabled = value;
            }
        }
    }
}
