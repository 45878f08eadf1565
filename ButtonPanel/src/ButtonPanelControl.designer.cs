namespace ButtonPanel
{
    using System;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Configuration;
    using System.Data;
    using System.Drawing;
    using System.IO;
    using System.Reflection;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;
    using commonnet;
    using ModelServerTypes;

    /// <summary>
    /// Summary description for ButtonPanelControl.
    /// </summary>
    public class ButtonPanelControl : UserControl
    {
        public ButtonPanelControl()
        {
            bool constructed = false;
            try
            {
                //
                // Required for Windows.Forms Class Composition Designer support
                //
                this.InitializeComponent();

                _obdavia = false;  // Add to Schedule and Catalyst Operations Manager are not included

                this._rmApp = RaldezaUtil.GetApplicationResources();
                this._rmStr = RaldezaUtil.GetStringResources();

                this.bcSchedule.Visible = false;

                if (RaldezaUtil.IsCatalystEX() == false &&
                    RaldezaUtil.IsDesignjet3D() == false)
                {
                    this.bcPrint.Text = this._rmApp.GetString("ButtonPanel.bcPrint.Text");

                    try
                    {
                        var CurrentAssembly = Assembly.GetEntryAssembly();
                        var controlsAssembly = Assembly.Load("OBDAVIAControls");
                        if (controlsAssembly != null)
                        {
                            ApplicationID appId = RaldezaUtil.GetApplicationID();
                            if (appId == ApplicationID.CataView)
                            {
                                this.bcSchedule.Visible = true;

                                this._obdavia = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Debug.WriteLine(string.Format("CATEX: ** Excep in ButtonPanelControl constructor, [{0}]", ex.ToString()));
                    }
                }
                else
                {
                    this.panel1.Controls.Remove(this.pictureBox1);  // hide the logo for Catalyst
                }

                _guiBlocked = false;

                _buttons = this;

                _printdest = PrintDestination.Modeler;
                _printsource = PrintSource.Cmb;
                _printsourcenum = 1;
                _context = CommandContext.General;
                _jobname = new StringBuilder();
                _cmbpath = new StringBuilder();
                _cmbdir = new StringBuilder();
                _bCmbOverwrite = false;
                _bCL_RetainTower = false;
                _cl_TowerHeight = new StringBuilder();
                _suppressPrintPackEnable = false;
                _lastPrintEnable = false;
                _lastPackEnable = false;
                _sectionQueryCallback = null;
                _sectionValidCallback = null;
                _jobLogThread = null;
                _zipCMB = true;
                constructed = true;
            }
            finally
            {
                if (constructed == false)
                {
                    base.Dispose(true);
                }
            }
        }

        #region events

        public event ChangeCursorEventHandler ChangeCursorEvent;

        public delegate void ChangeCursorEventHandler(object sender, Cursor curs, [MarshalAs(UnmanagedType.I1)] bool busy);

        protected void raise_ChangeCursorEvent(object sender, Cursor curs, [MarshalAs(UnmanagedType.I1)] bool busy)
        {
            // if any listeners have registered, notify them
            ChangeCursorEventHandler handler = this.ChangeCursorEvent;
            if (handler != null)
            {
                handler(sender, curs, busy);
            }
        }

        public event ActivatePackTabEventHandler ActivatePackTabEvent;

        public delegate void ActivatePackTabEventHandler(object sender, System.EventArgs e);

        protected void raise_ActivatePackTabEvent(object sender, System.EventArgs e)
        {
            // if any listeners have registered, notify them
            ActivatePackTabEventHandler handler = this.ActivatePackTabEvent;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        public event SlicesExistEventHandler SlicesExistEvent;

        public delegate void SlicesExistEventHandler(object sender, [MarshalAs(UnmanagedType.I1)] bool slicesExist);

        protected void raise_SlicesExistEvent(object sender, [MarshalAs(UnmanagedType.I1)] bool slicesExist)
        {
            // if any listeners have registered, notify them
            SlicesExistEventHandler handler = this.SlicesExistEvent;
            if (handler != null)
            {
                handler(sender, slicesExist);
            }
        }

        public static event SaveAndUpdatePackEventHandler SaveAndUpdatePackEvent;

        public delegate int SaveAndUpdatePackEventHandler(string packFile, string cmbComment, [MarshalAs(UnmanagedType.I1)] bool estimateOnly, [MarshalAs(UnmanagedType.I1)] bool excludeSacTower, string upperCmbVersion);

        protected static int raise_SaveAndUpdatePackEvent(string packFile, string cmbComment, [MarshalAs(UnmanagedType.I1)] bool estimateOnly, [MarshalAs(UnmanagedType.I1)] bool excludeSacTower, string upperCmbVersion)
        {
            // if any listeners have registered, notify them; return last listener's return value
            SaveAndUpdatePackEventHandler handler = ButtonPanelControl.SaveAndUpdatePackEvent;
            if (handler != null)
            {
                return handler(packFile, cmbComment, estimateOnly, excludeSacTower, upperCmbVersion);
            }
            else
            {
                return 0;
            }
        }

        public static event PrinterPackingEventHandler PrinterPackingEvent;

        [return: MarshalAs(UnmanagedType.I1)]
        public delegate bool PrinterPackingEventHandler(PackOperation operation);

        [return: MarshalAs(UnmanagedType.I1)]
        protected static bool raise_PrinterPackingEvent(PackOperation operation)
        {
            // if any listeners have registered, notify them; return last listener's return value
            PrinterPackingEventHandler handler = ButtonPanelControl.PrinterPackingEvent;
            if (handler != null)
            {
                return handler(operation);
            }
            else
            {
                return false;
            }
        }

        public static event AddToPackEventHandler AddToPackEvent;

        public delegate bool AddToPackEventHandler(string cmbPath, int copies, int partID);

        protected static bool raise_AddToPackEvent(string cmbPath, int copies, int partID)
        {
            // if any listeners have registered, notify them; return last listener's return value
            AddToPackEventHandler handler = ButtonPanelControl.AddToPackEvent;
            if (handler != null)
            {
                return handler(cmbPath, copies, partID);
            }
            else
            {
                return false;
            }
        }

        public static event PartsInPackEventHandler PartsInPackEvent;

        public delegate int PartsInPackEventHandler();

        protected static int raise_PartsInPackEvent()
        {
            // if any listeners have registered, notify them; return last listener's return value
            PartsInPackEventHandler handler = ButtonPanelControl.PartsInPackEvent;
            if (handler != null)
            {
                return handler();
            }
            else
            {
                return 0;
            }
        }

        public static event PackCompatibleEventHandler PackCompatibleEvent;

        public delegate bool PackCompatibleEventHandler();

        [return: MarshalAs(UnmanagedType.I1)]
        protected static bool raise_PackCompatibleEvent()
        {
            // if any listeners have registered, notify them; return last listener's return value
            PackCompatibleEventHandler handler = ButtonPanelControl.PackCompatibleEvent;
            if (handler != null)
            {
                return handler();
            }
            else
            {
                return false;
            }
        }

        public static event CmbInPackEventHandler CmbInPackEvent;

        public delegate bool CmbInPackEventHandler(string cmbPath);

        protected static bool raise_CmbInPackEvent(string cmbPath)
        {
            // if any listeners have registered, notify them; return last listener's return value
            CmbInPackEventHandler handler = ButtonPanelControl.CmbInPackEvent;
            if (handler != null)
            {
                return handler(cmbPath);
            }
            else
            {
                return false;
            }
        }

        public static event SendOptionsEventHandler SendOptionsEvent;

        public delegate void SendOptionsEventHandler();

        protected static void raise_SendOptionsEvent()
        {
            // if any listeners have registered, notify them
            SendOptionsEventHandler handler = ButtonPanelControl.SendOptionsEvent;
            if (handler != null)
            {
                handler();
            }
        }

        public event EventHandler AddToScheduleClickEvent;

        protected void raise_AddToScheduleClickEvent(object sender, EventArgs e)
        {
            // if any listeners have registered, notify them
            EventHandler handler = this.AddToScheduleClickEvent;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        #endregion

        public void GetJobLogThread(string modelerName, string modelerIP)
        {
            try
            {
                if (RaldezaUtil.IsDesignjet3D() == false)
                {
                    // Need to use an object to construct the thread with
                    ModelServerTypes.Modeler phModeler = new ModelServerTypes.Modeler();
                    phModeler.Name = modelerName;
                    phModeler.IPAddress = modelerIP;

                    if (_jobLogThread == null ||
                        (_jobLogThread != null && (_jobLogThread.IsAlive == false)))
                    {
                        if (_jobLogThread != null)
                        {
                            _jobLogThread = null;
                        }

                        Thread jobLogThread = new Thread(new ParameterizedThreadStart(GetJobLog));
                        _jobLogThread = jobLogThread;

                        jobLogThread.Priority = ThreadPriority.BelowNormal;
                        _jobLogThread.Start(phModeler);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(string.Format("** Exception in ButtonPanelControl::GetJogLogThread: {0}", ex.Message));
            }
        }

        public void GetJobLog(object objModeler)
        {
            StringBuilder jobLogFilename;
            const int timeout = 60000;  // ms = 60 seconds
            const int maxAttempts = 4;  // maximum attempts to get the file
            string modelerName;
            string modelerIP;
            int result;
            int attempt;
            int interval;

            try
            {
                if (RaldezaUtil.IsDesignjet3D() == false)
                {
                    ModelServerTypes.Modeler phModeler = (ModelServerTypes.Modeler)objModeler;
                    modelerName = phModeler.Name;
                    modelerIP = phModeler.IPAddress;

                    jobLogFilename = new StringBuilder();
                    jobLogFilename.AppendFormat("{0}\\{1}.joblog", RaldezaUtil.StrataDatadir, modelerName);

                    // Build a 1 minute delay into the thread - let the modeler
                    // build the joblog file before we start trying to get it.
                    Thread.Sleep(timeout);

                    interval = 6000;  // 6 seconds between attempts
                    result = -1;  // negative results mean try again
                    attempt = 0;

                    while ((result < 0)
                            && (attempt <= maxAttempts)
                            && (PHModelerFile.NeedJobLog(modelerName) == true)
                            && (MSTrace.CurrentlyParsingJobLog == false))
                    {
                        // check if we need the modeler time offset
                        // it won't be valid until we have exchanged:
                        // CC -> Connected (get time offset) -> OK
                        //                        OR
                        // CC -> Connect has timed out -> use CC time
                        if (PHModelerFile.NeedModelerTimeOffset(modelerName) == false)
                        {
                            result = Module1.ClientGetJobLogFile(modelerName, modelerIP, interval, jobLogFilename.ToString());
                        }
                        else
                        {
                            System.Diagnostics.Debug
                                .WriteLine(string.Format("CATEX - GetJobLog waiting; NeedModelerTimeOffset on [{0}], retries: [{1}]",
                                                         modelerName, attempt));
                        }

                        if ((result < 0) && (attempt < maxAttempts))
                        {
                            attempt = attempt + 1;
                            Thread.Sleep(timeout);
                        }
                        else
                        {
                            attempt = attempt + 1;
                        }
                    }

                    if (result == 0)
                    {
                        FileInfo jobLogFileInfo = null;
                        try
                        {
                            // Don't process zero length files - it basically means
                            // that the file wasn't found on the modeler and no exception was thrown
                            jobLogFileInfo = new FileInfo(jobLogFilename.ToString());
                            if (jobLogFileInfo.Exists && (jobLogFileInfo.Length > 0))
                            {
                                if (MSTrace.CurrentlyParsingJobLog == false)
                                {
                                    MSTrace.ParseJobLog(modelerName, RaldezaUtil.StrataDatadir, jobLogFilename.ToString());
                                }
                            }
                            else
                            {
                                System.Diagnostics.Debug.WriteLine(string.Format("CATEX: GetJobLog failed to get file: [{0}]", jobLogFilename.ToString()));
                            }
                        }
                        catch (Exception ex)
                        {
                            System.Diagnostics.Debug.WriteLine(string.Format("CATEX: ** Excep in ButtonPanelControl.GetJobLog: [{0}]", ex.ToString()));
                        }
                        finally
                        {
                            if (File.Exists(jobLogFilename.ToString()) == true)
                            {
                                File.Delete(jobLogFilename.ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(string.Format("CATEX: ** Excep in ButtonPanelControl.GetJobLog: [{0}]", ex.ToString()));
            }
        }

        public void TerminateJobLogThread()
        {
            try
            {
                if (RaldezaUtil.IsDesignjet3D() == false)
                {
                    if ((_jobLogThread != null) && (_jobLogThread.IsAlive == true))
                    {
                        _jobLogThread.Abort();
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(string.Format("** Exception in ButtonPanelControl::TerminateJogLogThread: {0}", ex.Message));
            }
        }

        public event STLProcessStartedEventHandler STLProcessStartedEvent;

        public delegate void STLProcessStartedEventHandler(PrintSource source, PrintDestination dest);

        protected void raise_STLProcessStartedEvent(PrintSource source, PrintDestination dest)
        {
            // if any listeners have registered, notify them
            STLProcessStartedEventHandler handler = this.STLProcessStartedEvent;
            if (handler != null)
            {
                handler(source, dest);
            }
        }

        // every listener is invoked once the toolpath file has been saved in 'Print'
        public STLProcessCompleteEventHandler STLProcessCompleteEvent;

        public delegate void STLProcessCompleteEventHandler(object sender, StlProcessCompleteEventArgs e);

        // a 'SectionQueryHandler' delegate tells 'Print' whether sectioning is enabled,
        // a 'SectionValidHandler' delegate tells it whether the section is valid

        [return: MarshalAs(UnmanagedType.I1)]
        public delegate bool SectionQueryHandler();

        public SectionQueryHandler SectionQueryCallback
        {
            set
            {
                _sectionQueryCallback = value;
            }
        }

        [return: MarshalAs(UnmanagedType.I1)]
        public delegate bool SectionValidHandler();
        public SectionValidHandler SectionValidCallback
        {
            set
            {
                _sectionValidCallback = value;
            }
        }

        /// <summary>
        /// Public interface to force a status request for the current modeler
        /// </summary>
        public void RequestStatusCurrentModeler()
        {
            raise_StatusRequestEvent();
        }

        public event StatusRequestEventHandler StatusRequestEvent;

        public delegate void StatusRequestEventHandler();

        protected void raise_StatusRequestEvent()
        {
            // if any listeners have registered, notify them
            StatusRequestEventHandler handler = this.StatusRequestEvent;
            if (handler != null)
            {
                handler();
            }
        }

        /// <summary>
        /// Takes the current source through slicing, supports and toolpath generation as needed,
        /// saves the toolpath file and hands it to the selected destination
        /// </summary>
        /// <param name="operation"></param>
        public void Print(PackOperation operation)
        {
            StringBuilder showResult = new StringBuilder(200);
            bool success;
            bool stop;
            DialogResult prompt;
            DialogResult printStopStatus = DialogResult.Yes;
            DialogResult promptDR2 = DialogResult.Yes;
            int i;
            StringBuilder msgBuilder;
            StringBuilder msgBuilder1;
            StringBuilder setCmd = new StringBuilder(200);
            string name;
            Delegate[] dels;
            StringBuilder cmd;
            string toolpathFile;
            StringBuilder sb;
            int result;
            StlProcessCompleteEventArgs args;
            NameValueCollection appSettings;
            string resultStr;
            string resultMessageBoxStr;
            PrintSource source;
            bool autoSectionEnabled;
            bool proceed = true;
            bool clearPackAfterSend = false;
            bool doingPack = false;

            stop = false;
            autoSectionEnabled = false;

            // Save the current print source
            source = _printsource;

            cancel_Enable(true);

            _suspendCancelDisable = true;

            // Clear the interrupt and error flags in case they were
            // set by a prior abort
            Module1.doSpdqCmd("resetInterrupt", null, 0);
            Module1.doAdminCmd("resetInterrupt", null, 0);
            Module1.doInsightCmd("set progressResult ok", null, 0);

            source = _printsource;
            if (source != PrintSource.Toolpath &&
                source != PrintSource.Cmb)
            {
                raise_SendOptionsEvent();
            }

            // Clear the status bar text
            RaldezaStatusBar.SetStatusText("", StatusMsgType.Normal);

            // check if some other process is already hogging the gui
            // just return if it is already running...
            if (guiBlocked() == false)
            {
                // signal that we're about to do something slow
                raise_STLProcessStartedEvent(_printsource, _printdest);

                //
                // STL is the printsource, it means the user has just pressed the Print/Pack button after opening a STL.
                //
                if (_printsource == PrintSource.Stl)
                {
                    sb = new StringBuilder(200);
                    resultStr = "";
                    resultMessageBoxStr = resultStr;

                    Module1.doInsightCmd("StlFitsInEnvelope", sb, sb.Capacity);
                    if (sb.ToString().Equals("STL too large in Y"))
                    {
                        resultStr = "STLtooBigInY";
                        resultMessageBoxStr = "STLtooBigMessageBoxCaption";
                    }
                    else if (sb.ToString().Equals("STL too large in Z"))
                    {
                        resultStr = "STLtooBigInZ";
                        resultMessageBoxStr = "STLtooBigMessageBoxCaption";
                    }
                    else if (isSectionEnabled() == false &&
                             sb.ToString().Equals("STL too large in X"))
                    {
                        resultStr = "STLtooBigInX";
                        resultMessageBoxStr = "STLtooBigMessageBoxCaption";
                    }
                    else if (isSectionEnabled() == true)
                    {
                        if (isSectionValid() == true)
                        {
                            autoSectionEnabled = true;
                        }
                        else
                        {
                            resultStr = "SectionPartInvalidLine";
                            resultMessageBoxStr = "SectionPartErrorCaption";
                        }
                    }

                    if (resultStr.Equals("") == false)
                    {
                        MessageBox.Show(this._rmStr.GetString(resultStr), this._rmStr.GetString(resultMessageBoxStr), MessageBoxButtons.OK, MessageBoxIcon.Hand);

                        _printCanceled = true;
                        printCanceled();
                        return;
                    }

                    // item #2 clean up of minwall... 03/14/2008
                    resultStr = "true";
                    try
                    {
                        appSettings = ConfigurationManager.AppSettings;
                        if ((appSettings.Get("AutoMinWall") != null) && (appSettings.Get("AutoMinWall").Equals("off")))
                        {
                            resultStr = "false";
                        }
                    }
                    catch (Exception)  // this is not a failable call..
                    {
                    }

                    setCmd.Remove(0, setCmd.Length);
                    setCmd.AppendFormat("setVar autoMinWall {0}", resultStr);
                    Module1.doInsightCmd(setCmd.ToString(), null, 0);

                    //set the global flag for doing setonslicing
                    if (autoSectionEnabled == true)
                    {
                        Module1.doInsightCmd("setVar doSectionAfterSlicing true", null, 0);
                    }
                    else
                    {
                        // clear the flag to doing setonslicing
                        Module1.doInsightCmd("setVar doSectionAfterSlicing false", null, 0);
                    }
                    // end minwall cleanup

                    showResult.Remove(0, showResult.Length);
                    blockingCommand(TclCommand.Destination.Insight, "showCmd DL", showResult);

                    // Slice the stl:
                    showResult.Remove(0, showResult.Length);
                    blockingCommand(TclCommand.Destination.Insight, "doSlice", showResult);

                    // S1339
                    if (printCanceled() == true)
                    {
                        return;
                    }

                    if (showResult.ToString() == "false")
                    {
                        RaldezaStatusBar.UpdateLastMessage("Done slicing, with problems");
                    }

                    // If the progress result was ok, we can go on
                    if (progressResultOK() == true && showResult.ToString() == "true")
                    {
                        _printsource = PrintSource.PartSlices;
                        raise_SlicesExistEvent(this, true);
                    }
                    else
                    {
                        // Don't spin the wheels, this slicing failed, so there's no point
                        // in going on. User will have to either abort or start over again
                        _printCanceled = true;
                        printCanceled();
                        return;
                    }
                }

                //
                // Performed when Pack/Print top level button is pressed AFTER the user has manually sliced STL (by pressing Slice button on tab).
                //
                if (_printsource == PrintSource.PartSlices)
                {
                    // Remove the old toolpath layers, then
                    // generate the support structures
                    Module1.doInsightCmd("view redraw suspend", null, 0);
                    Module1.doInsightCmd("deleteToolpath", null, 0);
                    Module1.doInsightCmd("removeSupports", null, 0);
                    Module1.doInsightCmd("view redraw resume", null, 0);

                    showResult.Remove(0, showResult.Length);
                    blockingCommand(TclCommand.Destination.Insight, "doSupports", showResult);

                    Module1.doInsightCmd("setGlobal viewTheseLayers all", null, 0);

                    if (printCanceled() == true)
                    {
                        return;
                    }

                    if (progressResultOK() == true)
                    {
                        _printsource = PrintSource.Slices;
                    }
                    else
                    {
                        _printCanceled = true;
                        printCanceled();
                        return;
                    }
                }

                //
                // Performed when Pack/Print top level button is pressed AFTER the user has manually Supported STL (by pressing Support button on tab).
                //
                if (_printsource == PrintSource.Slices)
                {
                    showResult.Remove(0, showResult.Length);
                    blockingCommand(TclCommand.Destination.Insight, "doToolpath", showResult);
                    Module1.doInsightCmd("setGlobal viewTheseLayers all", null, 0);

                    if (printCanceled() == true)
                    {
                        return;
                    }

                    if (progressResultOK() == true)
                    {
                        _printsource = PrintSource.Toolpath;
                    }
                    else
                    {
                        _printCanceled = true;
                        printCanceled();
                        return;
                    }
                }

                //
                // Performed when Pack/Print top level button is pressed AFTER the user has manually Built STL (by pressing Build button on tab).
                //
                if (_printsource == PrintSource.Toolpath)
                {
                    while (RaldezaUtil.HasWriteAccessToDirectory(_cmbdir.ToString()) == false)
                    {
                        RaldezaStatusBar.SetStatusText(this._rmStr.GetString("ButtonPanel.ReadOnlyDirStatus"), StatusMsgType.Warning);
                        if (MessageBox.Show(this, this._rmStr.GetString("ButtonPanel.ReadOnlyDirText"), this._rmStr.GetString("ButtonPanel.ReadOnlyDirTitle"), MessageBoxButtons.OKCancel, MessageBoxIcon.Error) != DialogResult.OK)
                        {
                            _printCanceled = true;
                            printCanceled();
                            return;
                        }

                        if (findCmbFileName(_cmbpath.ToString()) == false)
                        {
                            _printCanceled = true;
                            printCanceled();
                            return;
                        }

                        // S1561 - refresh current directory
                        FileInfo fileInfo2 = new FileInfo(_cmbpath.ToString());
                        _cmbdir = new StringBuilder(fileInfo2.DirectoryName);
                    }

                    success = File.Exists(_cmbpath.ToString());
                    if (success == true && _bCmbOverwrite == false)
                    {
                        while (raise_CmbInPackEvent(_cmbpath.ToString()) == true
                              || success == true)
                        {
                            msgBuilder = new StringBuilder();
                            if (success == true)
                            {
                                msgBuilder.AppendFormat(this._rmStr.GetString("ButtonPanel.OverwriteCMBText"), _cmbpath);
                                prompt = MessageBox.Show(this, msgBuilder.ToString(), this._rmStr.GetString("ButtonPanel.OverwriteCMBTitle"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                            }
                            else
                            {
                                msgBuilder.AppendFormat(this._rmStr.GetString("ButtonPanel.RenameCMBText"), _cmbpath.ToString());
                                prompt = MessageBox.Show(this, msgBuilder.ToString(), this._rmStr.GetString("ButtonPanel.RenameCMBTitle"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                            }

                            if (prompt == DialogResult.Cancel)  // the print was aborted
                            {
                                _printCanceled = true;
                                printCanceled();
                                return;
                            }
                            else
                            {
                                if (prompt == DialogResult.Yes)  // overwrite silently
                                {
                                    success = false;
                                }
                                else  // the operator wants to change it
                                {
                                    if (findCmbFileName(_cmbpath.ToString()) == false)
                                    {
                                        _printCanceled = true;
                                        printCanceled();
                                        return;
                                    }
                                    else
                                    {
                                        success = File.Exists(_cmbpath.ToString());
                                    }
                                }
                            }
                        }
                    }

                    if (_printsource != PrintSource.Cmb)
                    {
                        showResult.Remove(0, showResult.Length);
                        cmd = new StringBuilder();
                        toolpathFile = _cmbpath.ToString().Replace('\\', '/');
                        toolpathFile = toolpathFile.Replace("\"", "\\\"").Replace("$", "\\$").Replace("[", "\\[").Replace("]", "\\]");
                        cmd.AppendFormat("saveToolpathFile \"{0}\"", toolpathFile);

                        blockingCommand(TclCommand.Destination.Insight, cmd.ToString(), showResult);

                        // S1575
                        Module1.doInsightCmd("setGlobal viewTheseLayers all", null, 0);

                        if (printCanceled() == true)
                        {
                            return;
                        }

                        if (progressResultOK() == true)
                        {
                            _printsource = PrintSource.Cmb;

                            // broadcast to whoever is listening that we've got a CMB path
                            dels = STLProcessCompleteEvent.GetInvocationList();

                            for (i = 0; i < dels.Length; i++)
                            {
                                var Handler = (STLProcessCompleteEventHandler)dels[i];
                                args = new StlProcessCompleteEventArgs(_cmbpath.ToString());
                                Handler(this, args);
                                result = args.PartSummaryInfoID;
                                if (result > 0)  // cache it
                                {
                                    _partID = result;
                                }
                            }
                        }
                        else
                        {
                            _printCanceled = true;
                            printCanceled();
                            return;
                        }
                    }
                }

                // Before we try to do anything with the cmb, see what we have in Insight Core
                Module1.doInsightCmd("slicesExist", showResult, showResult.Capacity);
                if (showResult.ToString().Equals("true") == true)
                {
                    stop = true;
                }
                else
                {
                    stop = false;
                }

                if (_printsource == PrintSource.Cmb || _printsource == PrintSource.SavedToolpath)
                {
                    switch (_printdest)
                    {
                        case PrintDestination.Pack:
                            // S1837AD00137, S1667
                            // Verify that the existing pack will accept the desired CMB/PHM
                            if ((raise_PartsInPackEvent() != 0)
                                && (stop == true))
                            {
                                if (raise_PackCompatibleEvent() == false)
                                {
                                    DialogResult MFResult = MessageBox.Show(this,
                                            this._rmStr.GetString("ButtonPanel.ClearPackIncompatibleText"),
                                            this._rmStr.GetString("ButtonPanel.ClearPackTitle"),
                                            MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                                    if (MFResult == DialogResult.Yes)
                                    {
                                        ClearPackedModels();
                                    }
                                    else
                                    {
                                        proceed = false;
                                    }
                                }
                            }

                            if (proceed == true && _printdest == PrintDestination.Pack)
                            {
                                AddModelToPack(_cmbpath.ToString(), _printsourcenum, _partID);
                                _printsource = PrintSource.Cmb;
                            }
                            break;

                        case PrintDestination.Process:
                            _printsource = PrintSource.SavedToolpath;
                            break;

                        case PrintDestination.Modeler:
                            // S1126
                            if (raise_PartsInPackEvent() != 0
                                && stop == true)
                            {
                                // Interpret the source to determine what the document name is...
                                if (source != PrintSource.Cmb)
                                {
                                    name = Path.GetFileNameWithoutExtension(_cmbpath.ToString());
                                    name = Path.GetFileNameWithoutExtension(name);
                                    msgBuilder1 = new StringBuilder();
                                    msgBuilder1.AppendFormat(this._rmStr.GetString("ButtonPanel.ClearPackText"), name);
                                    // Anwser is Yes if the user is sure he wants to clear the pack first
                                    printStopStatus = MessageBox.Show(this, msgBuilder1.ToString(), this._rmStr.GetString("ButtonPanel.ClearPackTitle"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                                    if (printStopStatus == DialogResult.Yes)
                                    {
                                        _printsource = PrintSource.SavedToolpath;
                                        ClearPackedModels();
                                    }
                                    else
                                    {
                                        if (printStopStatus == DialogResult.Cancel)
                                        {
                                            _printsource = PrintSource.SavedToolpath;
                                        }
                                    }
                                }

                                // S1837AD00137
                                if (raise_PackCompatibleEvent() == false)
                                {
                                    // Reject command
                                    promptDR2 = MessageBox.Show(this,
                                            this._rmStr.GetString("ButtonPanel.ClearPackIncompatibleText"),
                                            this._rmStr.GetString("ButtonPanel.ClearPackTitle"),
                                            MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                                    if (promptDR2 == DialogResult.Yes)
                                    {
                                        // Get new files reloaded
                                        ClearPackedModels();
                                    }
                                    else
                                    {
                                        proceed = false;
                                    }
                                }
                            }

                            // Add to the pack if parts are already present and the operator kept them
                            if (proceed == true
                                && source != PrintSource.Cmb
                                && raise_PartsInPackEvent() != 0
                                && printStopStatus == DialogResult.No)
                            {
                                proceed = AddModelToPack(_cmbpath.ToString(), _printsourcenum, _partID);
                                _printsource = PrintSource.Cmb;
                            }
                            else if (raise_PartsInPackEvent() == 0)
                            {
                                // If there was no prior job and no pending job,
                                // then we should just send this parts information
                                // directly to the modeler; we can take advantage
                                // of the packers logic if this conditional holds
                                clearPackAfterSend = true;
                                proceed = AddModelToPack(_cmbpath.ToString(), _printsourcenum, _partID);
                            }

                            if (promptDR2 == DialogResult.Yes
                                && proceed == true
                                && printStopStatus != DialogResult.Cancel)
                            {
                                if (operation == PackOperation.AddToSchedule)
                                {
                                    if (AddCmbToSchedule() == false)
                                    {
                                        // S1179 - requested no change to pack state
                                        doingPack = true;
                                    }
                                }
                                else if (operation == PackOperation.SendPack)
                                {
                                    // Send packed job to modeler
                                    if (SendCmbToPrinter() == false)
                                    {
                                        // S1179 - requested no change to pack state
                                        doingPack = true;
                                    }
                                }
                            }

                            // S1126 - We don't want to wipe an operator's work just because someone hit the print button
                            if (clearPackAfterSend == true && doingPack == false)
                            {
                                // S1666_p3 - clearing the pack clears the status bar: the send's
                                // message is put back
                                string sendText = "";
                                StatusMsgType sendType = StatusMsgType.Normal;
                                RaldezaStatusBar.GetStatusText(ref sendText, ref sendType);
                                ClearPackedModels();
                                RaldezaStatusBar.SetOnlyStatusText(sendText, sendType);
                            }
                            break;

                        case PrintDestination.Cmb:
                            if (operation == PackOperation.SaveCmb)
                            {
                                raise_SaveAndUpdatePackEvent(_cmbpath.ToString(), "Written by CC (command line)!!!!!", false, false, "");
                            }
                            break;
                    }
                }
            }

            cancel_Enable(false);
            _printCanceled = false;
            _suspendCancelDisable = false;
        }

        // this service function can handle any clean-up that is needed
        // after an error
        [return: MarshalAs(UnmanagedType.I1)]
        public bool printCanceled()
        {
            if (_printCanceled)
            {
                cancel_Enable(false);
                _suspendCancelDisable = false;
                _printCanceled = false;
                return true;
            }

            return false;
        }

        [return: MarshalAs(UnmanagedType.I1)]
        public bool PeekPrintCanceled()
        {
            return _printCanceled;
        }

        public void ClearPackedModels()
        {
            raise_PrinterPackingEvent(PackOperation.ClearPack);
        }

        public static ButtonPanelControl _buttons = null;
        //the print and pack buttons
        public void hidePrint([MarshalAs(UnmanagedType.I1)] bool hide)
        {
            if (hide)   // hiding the button
            {
                this.bcPrint.Visible = false;
                this.bcSchedule.Visible = false;
                this.bcPack.Visible = false;
            }
            else    // revealing one or both buttons
            {
                this.bcPrint.Visible = true;
                if (RaldezaUtil.IsCatalystEX() == false &&
                            RaldezaUtil.IsDesignjet3D() == false)
                {
                    this.bcPack.Visible = false;

                    if (_obdavia)
                    {
                        this.bcSchedule.Visible = true;
                        this.bcPrint.Visible = false;
                    }
                }
                else
                {
                    this.bcPack.Visible = true;
                    this.bcSchedule.Visible = false;
                }
            }
        }

        public void hideProcess([MarshalAs(UnmanagedType.I1)] bool hide)
        {
            if (hide)   // hiding the button
            {
                this.bcProcess.Visible = false;
            }
            else    // revealing one or both buttons
            {
                if (RaldezaUtil.IsCatalystEX() == false && RaldezaUtil.IsDesignjet3D() == false)
                {
                    this.bcProcess.Visible = false;
                }
                else
                {
                    this.bcProcess.Visible = true;
                }
            }
        }

        // Updated as a static item - there is only one ButtonPanel in existence
        [return: MarshalAs(UnmanagedType.I1)]
        public bool isPackEnabled()
        {
            // S1573
            return ButtonPanelControl._buttons.bcPack.Enabled;
        }
        public void PrintEnable([MarshalAs(UnmanagedType.I1)] bool enable)
        {
            if (_suppressPrintPackEnable == true)
            {
                _lastPrintEnable = enable;
            }
            else
            {
                if (enable)
                {
                    this.bcPrint.Enabled = true;
                    this.bcSchedule.Enabled = true;
                }
                else
                {
                    this.bcPrint.Enabled = false;
                    this.bcSchedule.Enabled = false;
                }
            }
        }

        public void PackEnable([MarshalAs(UnmanagedType.I1)] bool enable)
        {
            if (_suppressPrintPackEnable == true)
            {
                _lastPackEnable = enable;
            }
            else
            {
                if (enable)
                {
                    this.bcPack.Enabled = true;
                    this.bcProcess.Enabled = true;
                }
                else
                {
                    this.bcPack.Enabled = false;
                    this.bcProcess.Enabled = false;
                }
            }
        }

        public void cancel_Enable([MarshalAs(UnmanagedType.I1)] bool enable)
        {
            if (enable)
            {
                // this is to protect clients that rapid-fire these calls...
                if (this.bcCancel.Enabled != true)
                {
                    bcCancel.Enabled = true;
                    _cachePrintEnabled = this.bcPrint.Enabled;
                    this.bcPrint.Enabled = false;
                    _cacheScheduleEnabled = this.bcSchedule.Enabled;
                    this.bcSchedule.Enabled = false;
                    _cachePackEnabled = this.bcPack.Enabled;
                    this.bcPack.Enabled = false;
                    _cacheProcessEnabled = this.bcProcess.Enabled;
                    this.bcProcess.Enabled = false;
                }
            }
            else
            {
                this.bcCancel.Enabled = false;
                this.bcPrint.Enabled = this._cachePrintEnabled;
                this.bcSchedule.Enabled = this._cacheScheduleEnabled;
                this.bcPack.Enabled = this._cachePackEnabled;
                this.bcProcess.Enabled = this._cacheProcessEnabled;
                if (_context == CommandContext.General)
                {
                    this.bcPrint.Focus();
                }
            }
        }

        [return: MarshalAs(UnmanagedType.I1)]
        public bool Interrupted()
        {
            Application.DoEvents();

            return _printCanceled;
        }

        // S686
        // Prompt and destroy
        public DialogResult DeleteLayersWithPrompt(IWin32Window controlObj, string promptMsg, string promptTitle)
        {
            StringBuilder showResult = new StringBuilder(24);

            Module1.doInsightCmd("slicesExist", showResult, showResult.Capacity);

            // always default to Yes
            DialogResult prompt = DialogResult.Yes;
            bool wasSTLVisible = false;

            if (showResult.ToString().Equals("true") == true)
            {
                prompt = MessageBox.Show(controlObj,
                        promptMsg,
                        promptTitle,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                if (prompt == DialogResult.Yes)
                {
                    showResult.Remove(0, showResult.Length);
                    Module1.doInsightCmd("set stlIsOpen", showResult, showResult.Capacity);
                    if (showResult.ToString().Equals("true"))
                    {
                        showResult.Remove(0, showResult.Length);
                        Module1.doInsightCmd("set viewSTL", showResult, showResult.Capacity);
                        wasSTLVisible = showResult.ToString().Equals("true");
                    }
                    // Remove the old toolpath, supports and slices
                    Module1.doInsightCmd("view redraw suspend", null, 0);
                    Module1.doInsightCmd("deleteToolpath", null, 0);
                    Module1.doInsightCmd("removeSupports", null, 0);
                    Module1.doInsightCmd("deleteSlices", null, 0);

                    if (!wasSTLVisible)
                    {
                        Module1.doInsightCmd("set viewSTL true", null, 0);
                        Module1.doInsightCmd("viewCustomFit iso", null, 0);
                    }
                    Module1.doInsightCmd("view redraw resume", null, 0);
                    Source = PrintSource.Stl;

                    raise_SlicesExistEvent(this, false);
                }
            }

            return prompt;
        }

        public void SlicesDeleted()
        {
            raise_SlicesExistEvent(this, false);
        }

        [return: MarshalAs(UnmanagedType.I1)]
        public bool guiBlocked()
        {
            if (_guiBlocked == true)
            {
                MessageBox.Show(this,
                        this._rmStr.GetString("ButtonPanel.BusyProcessingText"),
                        this._rmStr.GetString("ButtonPanel.BusyProcessingTitle"),
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            return _guiBlocked;
        }
        [return: MarshalAs(UnmanagedType.I1)]
        public bool isGuiBusy()
        {
            int whatToReturn = ((_guiBlocked == true) || (bcCancel.Enabled == true)) ? 1 : 0;

            return ((byte)whatToReturn != 0);
        }

        [return: MarshalAs(UnmanagedType.I1)]
        public bool BlockGui([MarshalAs(UnmanagedType.I1)] bool val)
        {
            if (_guiBlocked)
            {
                if (val)
                {
                    MessageBox.Show(this,
                            this._rmStr.GetString("ButtonPanel.BusyProcessingText"),
                            this._rmStr.GetString("ButtonPanel.BusyProcessingTitle"),
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return false;
                }
                else
                {
                    raise_ChangeCursorEvent(this, Cursors.Arrow, false);
                }
            }
            else
            {
                if (val)
                {
                    raise_ChangeCursorEvent(this, Cursors.AppStarting, true);
                }
                else
                {
                    raise_ChangeCursorEvent(this, Cursors.Arrow, false);
                }
            }

            _guiBlocked = val;

            return true;
        }

        // send commands to Insight
        public void blockingCommand(TclCommand.Destination dest, string cmd, StringBuilder cmdresult)
        {
            try
            {
                if (_suspendCancelDisable == false)
                {
                    cancel_Enable(true);
                }
                ClearUserInterruptFlags(dest);
                _guiBlocked = true;
                raise_ChangeCursorEvent(this, Cursors.AppStarting, true);
                _commandDest = dest;
                StringBuilder lastMsg;

                TclCommand.Command command = new TclCommand.Command(dest, cmd, cmdresult);

                RaldezaStatusBar.ClearAll();

                if (dest == TclCommand.Destination.Insight)
                {
                    // Fetch the last message (which should have been generated because*
                    // of the previous behavior). This behavior may be from various levels
                    // of error, mainly we only want to look at any errors, and display
                    // them as the status text, we are on a blocking call, so the display
                    // doesn't get updated
                    lastMsg = new StringBuilder(512);
                    Module1.doInsightCmd("set ::lastMessage", lastMsg, lastMsg.Capacity);
                    if (lastMsg.ToString().StartsWith("Generic"))
                    {
                        _printCanceled = true;
                    }

                    RaldezaStatusBar.UpdateLastMessage(lastMsg.ToString());
                }

                // update busy status
                raise_ChangeCursorEvent(this, Cursors.Arrow, false);
                _guiBlocked = false;

                if (_suspendCancelDisable == false)
                {
                    cancel_Enable(false);
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException(string.Format("Exc during {0} cmd [{1}]", dest, cmd), ex);
            }
        }

        // send commands to Insight
        public void nonBlockingCommand(TclCommand.Destination dest, string cmd, StringBuilder cmdresult)
        {
            if (_suspendCancelDisable == false)
            {
                cancel_Enable(true);
            }
            ClearUserInterruptFlags(dest);

            _commandDest = dest;

            TclCommand.Command command = new TclCommand.Command(dest, cmd, cmdresult);

            if (dest == TclCommand.Destination.Insight)
            {
                // Fetch the last message (which should have been generated because*
                // of the previous behavior) and display it as the status text
                StringBuilder lastMsg = new StringBuilder(512);
                Module1.doInsightCmd("set ::lastMessage", lastMsg, lastMsg.Capacity);
                RaldezaStatusBar.UpdateLastMessage(lastMsg.ToString());
            }

            if (_suspendCancelDisable == false)
            {
                cancel_Enable(false);
            }
        }

        [return: MarshalAs(UnmanagedType.I1)]
        public bool AddModelToPack(string cmbPath, int copies, int partID)
        {
            return raise_AddToPackEvent(cmbPath, copies, partID);
        }

        public void set_JobPath(StringBuilder path, StringBuilder cmbSaveDir)
        {
            StringBuilder cmbdir = new StringBuilder();
            StringBuilder jobname = new StringBuilder();

            if (path.Length > 0)
            {
                cmbdir.Append(Path.GetDirectoryName(path.ToString()));
            }
            jobname.Append(path);
            if (cmbdir.Length > 0)
            {
                jobname.Replace(cmbdir.ToString(), "");
            }
            jobname.Replace(".gz", "");
            jobname.Replace(".stl", "");
            jobname.Replace(".STL", "");
            jobname.Replace("\\", "");
            if (cmbSaveDir.Length > 1)
            {
                cmbdir.Remove(0, cmbdir.Length);
                cmbdir.Append(cmbSaveDir);
            }

            // trim the slash from the cmbdir
            if (cmbdir.ToString().EndsWith("\\"))
            {
                char[] chars = { '\\' };
                cmbdir = new StringBuilder(cmbdir.ToString().TrimEnd(chars));
            }
            _cmbdir.Remove(0, _cmbdir.Length);
            _cmbdir.Append(cmbdir);  // used for store to determine "last used" data for reload on restart
            _cmbpath.Remove(0, _cmbpath.Length);
            _cmbpath.Append(cmbdir);
            _cmbpath.Append("\\");
            _cmbpath.Append(jobname);
            _cmbpath.Append(".cmb");
            if (_zipCMB == true)
            {
                _cmbpath.Append(".gz");
            }
            if (_printsource == PrintSource.Cmb)
            {
                _printsource = PrintSource.Toolpath;
            }
        }

        public bool SuppressPrintPackEnable
        {
            [return: MarshalAs(UnmanagedType.I1)]
            get
            {
                return _suppressPrintPackEnable;
            }
            [param: MarshalAs(UnmanagedType.I1)]
            set
            {
                _suppressPrintPackEnable = value;
                // Disabling, get out of pack release mode and re-arm old pack control states
                if (value == false)
                {
                    PrintEnable(_lastPrintEnable);
                    PackEnable(_lastPackEnable);
                    Source = PrintSource.Stl;  // kill any prior usage of cmb, etc...
                }
            }
        }
        public StringBuilder CmbPath
        {
            set
            {
                _cmbpath.Remove(0, _cmbpath.Length);
                _cmbpath.Append(value);
            }
            get
            {
                return _cmbpath;
            }
        }

        public string CmbDir
        {
            get
            {
                return _cmbdir.ToString();
            }
        }

        public CommandContext Context
        {
            get
            {
                return _context;
            }
            set
            {
                _context = value;
            }
        }

        // the controls need to know where the print request is coming from,
        // so they can make memory decisions about releasing objects
        public PrintSource Source
        {
            set
            {
                // don't do off state when a print operation was requested... just
                //  leave it all behind...
                if ((value < _printsource)
                    && (bcPrint.Enabled == true))
                {
                    // S1339
                    if (value == PrintSource.Toolpath)
                    {
                        _printsource = PrintSource.Cmb;
                    }
                    else
                    {
                        _printsource = value;
                    }
                }
            }
        }

        public int SourceCopies
        {
            set
            {
                _printsourcenum = value;
            }
        }

        public PrintDestination Destination
        {
            set
            {
                _printdest = value;
            }
        }

        public void InvalidateCMB()
        {
            FileInfo fileInfo;

            // Try to remove the file just to play it safe
            try
            {
                fileInfo = new FileInfo(_cmbpath.ToString());
                if (fileInfo.Exists)
                {
                    fileInfo.Delete();
                }
            }
            catch (Exception ex)
            {
                RaldezaStatusBar.SetStatusText(string.Format(this._rmStr.GetString("ButtonPanel.DeleteCMBError"), _cmbpath), StatusMsgType.Warning);
                System.Diagnostics.Debug.WriteLine(string.Format("CATEX: ** Excep in ButtonPanelControl::InvalidateCMB, [{0}]", ex.ToString()));
            }

            PrintSource mine = _printsource;
            if (mine == PrintSource.Cmb || mine == PrintSource.SavedToolpath)
            {
                _printsource = PrintSource.Toolpath;
            }
        }

        public bool CmbOverwrite
        {
            [param: MarshalAs(UnmanagedType.I1)]
            set
            {
                _bCmbOverwrite = value;
            }
        }
        public bool CL_RetainTower
        {
            [return: MarshalAs(UnmanagedType.I1)]
            get
            {
                return _bCL_RetainTower;
            }
            [param: MarshalAs(UnmanagedType.I1)]
            set
            {
                _bCL_RetainTower = value;
            }
        }

        public StringBuilder CL_TowerHeight
        {
            get
            {
                return _cl_TowerHeight;
            }
            set
            {
                _cl_TowerHeight = value;
            }
        }

        public bool ZipCMB
        {
            [return: MarshalAs(UnmanagedType.I1)]
            get
            {
                return _zipCMB;
            }
            [param: MarshalAs(UnmanagedType.I1)]
            set
            {
                _zipCMB = value;
            }
        }

        #region ISubscription Members

        public void ExportSubjects(System.Collections.ArrayList subjects)
        {
        }

        public void ImportSubjects(System.Collections.ArrayList subjects)
        {
            System.Collections.IEnumerator enumerator = subjects.GetEnumerator();

            while (enumerator.MoveNext())
            {
                object item = enumerator.Current;

                if (item.GetType().ToString().Equals(typeof(commonnet.ModelerInfo).ToString()))
                {
                    _modelerInfo = (commonnet.ModelerInfo)item;
                }
            }
        }

        #endregion

        private void go()
        {
            if (this.components != null)
            {
                this.components.Dispose();
            }
        }

        protected override void Dispose([MarshalAs(UnmanagedType.I1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    go();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        [return: MarshalAs(UnmanagedType.I1)]
        private bool SendCmbToPrinter()
        {
            return raise_PrinterPackingEvent(PackOperation.SendPack);
        }

        [return: MarshalAs(UnmanagedType.I1)]
        private bool AddCmbToSchedule()
        {
            return raise_PrinterPackingEvent(PackOperation.AddToSchedule);
        }

        [return: MarshalAs(UnmanagedType.I1)]
        private bool findCmbFileName(string cmbPath)
        {
            this.saveFileDialog1.Title = this._rmStr.GetString("SelectDifferentName");
            this.saveFileDialog1.Filter = string.Format("{0} (*.cmb)|*.cmb;*.cmb.gz", this._rmStr.GetString("ToolpathFiles"));
            this.saveFileDialog1.DefaultExt = _zipCMB ? "cmb.gz" : "cmb";
            this.saveFileDialog1.AddExtension = true;
            this.saveFileDialog1.OverwritePrompt = false;
            this.saveFileDialog1.ValidateNames = true;
            this.saveFileDialog1.CheckPathExists = true;

            FileInfo fileInfo = new FileInfo(cmbPath);
            this.saveFileDialog1.FileName = Path.GetFileNameWithoutExtension(fileInfo.Name);
            if (fileInfo.Extension.ToUpper().Equals(".GZ"))
            {
                this.saveFileDialog1.FileName = Path.GetFileNameWithoutExtension(this.saveFileDialog1.FileName);
            }
            if (this.saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                CmbPath = new StringBuilder(this.saveFileDialog1.FileName);
                if (_zipCMB && (false == (CmbPath.ToString().ToLower().EndsWith(".gz"))))
                {
                    CmbPath.Append(".gz");
                }
                return true;
            }
            else
            {
                _printCanceled = true;
                printCanceled();
                return false;
            }
        }

        [return: MarshalAs(UnmanagedType.I1)]
        private bool progressResultOK()
        {
            StringBuilder showResult = new StringBuilder(100);

            Module1.doInsightCmd("set progressResult", showResult, showResult.Capacity);

            return (String.Equals("ok", showResult.ToString()) == true) ? true : false;
        }

        private void ClearUserInterruptFlags(TclCommand.Destination dest)
        {
            StringBuilder cmdresult = new StringBuilder(1);  // there can be no result, this just needs something

            if (dest == TclCommand.Destination.Insight)
            {
                new TclCommand.Command(TclCommand.Destination.Insight, "set progressResult ok", cmdresult);
            }
            // Also clear this on the CLI, mostly for cancelling tests.
            else
            {
                new TclCommand.Command(dest, "resetInterrupt", cmdresult);
            }

            _printCanceled = false;
        }

        /// <summary>
        /// Determines if section is enabled; false when no query handler is set.
        /// </summary>
        [return: MarshalAs(UnmanagedType.I1)]
        private bool isSectionEnabled()
        {
            if (_sectionQueryCallback != null)
            {
                return _sectionQueryCallback();
            }

            return false;
        }

        /// <summary>
        /// Determines if the section is valid; true when no validation handler is set.
        /// </summary>
        [return: MarshalAs(UnmanagedType.I1)]
        private bool isSectionValid()
        {
            if (_sectionValidCallback != null)
            {
                return _sectionValidCallback();
            }

            return true;
        }

        #region class data
        private IContainer components;
        private ClippedPanel panel1;
        private ToolTip toolTip1;
        private Button bcPrint;
        private Button bcCancel;
        private Button bcPack;
        private Button bcProcess;
        private SaveFileDialog saveFileDialog1;
        private bool _guiBlocked;
        private TclCommand.Destination _commandDest;
        private bool _printCanceled;  // Set when the print process is canceled by the operator
        private bool _suspendCancelDisable;  // for nested use...
        private bool _cacheProcessEnabled;
        private bool _cachePackEnabled;
        private bool _cachePrintEnabled;
        private bool _cacheScheduleEnabled;
        private PictureBox pictureBox1;
        private bool _suppressPrintPackEnable;
        private bool _lastPrintEnable;
        private bool _lastPackEnable;

        private bool _obdavia;

        private bool _bCmbOverwrite;
        private bool _bCL_RetainTower;
        private StringBuilder _cl_TowerHeight;
        private Button bcSchedule;
        private bool _zipCMB;  // gz cmb files

        private PrintDestination _printdest;
        private PrintSource _printsource;
        private int _printsourcenum;
        private CommandContext _context;
        private StringBuilder _jobname;
        private StringBuilder _cmbpath;
        private StringBuilder _cmbdir;

        private SectionQueryHandler _sectionQueryCallback;
        private SectionValidHandler _sectionValidCallback;
        private ResourceManager _rmApp;
        private ResourceManager _rmStr;
        private int _partID;  // part summary id reported for the last saved toolpath file

        private ModelerInfo _modelerInfo;

        // For joblog files
        private Thread _jobLogThread;

        #endregion

        #region UI design code
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ButtonPanelControl));
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.bcSchedule = new System.Windows.Forms.Button();
            this.bcProcess = new System.Windows.Forms.Button();
            this.bcPack = new System.Windows.Forms.Button();
            this.bcPrint = new System.Windows.Forms.Button();
            this.bcCancel = new System.Windows.Forms.Button();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.panel1 = new commonnet.ClippedPanel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // bcSchedule
            // 
            resources.ApplyResources(this.bcSchedule, "bcSchedule");
            this.bcSchedule.Name = "bcSchedule";
            this.toolTip1.SetToolTip(this.bcSchedule, resources.GetString("bcSchedule.ToolTip"));
            this.bcSchedule.Click += new System.EventHandler(this.bcSchedule_Click);
            // 
            // bcProcess
            // 
            resources.ApplyResources(this.bcProcess, "bcProcess");
            this.bcProcess.Name = "bcProcess";
            this.toolTip1.SetToolTip(this.bcProcess, resources.GetString("bcProcess.ToolTip"));
            this.bcProcess.Click += new System.EventHandler(this.bcProcess_Click);
            // 
            // bcPack
            // 
            resources.ApplyResources(this.bcPack, "bcPack");
            this.bcPack.Name = "bcPack";
            this.toolTip1.SetToolTip(this.bcPack, resources.GetString("bcPack.ToolTip"));
            this.bcPack.Click += new System.EventHandler(this.bcPack_Click);
            // 
            // bcPrint
            // 
            resources.ApplyResources(this.bcPrint, "bcPrint");
            this.bcPrint.Name = "bcPrint";
            this.toolTip1.SetToolTip(this.bcPrint, resources.GetString("bcPrint.ToolTip"));
            this.bcPrint.Click += new System.EventHandler(this.bcPrint_Click);
            // 
            // bcCancel
            // 
            resources.ApplyResources(this.bcCancel, "bcCancel");
            this.bcCancel.Name = "bcCancel";
            this.bcCancel.Tag = "";
            this.toolTip1.SetToolTip(this.bcCancel, resources.GetString("bcCancel.ToolTip"));
            this.bcCancel.Click += new System.EventHandler(this.bcCancel_Click);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.ClipBottomLeft = false;
            this.panel1.ClipBottomRight = false;
            this.panel1.ClipTopLeft = false;
            this.panel1.ClipTopRight = false;
            this.panel1.ColoredBorder = false;
            this.panel1.Controls.Add(this.bcSchedule);
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Controls.Add(this.bcProcess);
            this.panel1.Controls.Add(this.bcPack);
            this.panel1.Controls.Add(this.bcPrint);
            this.panel1.Controls.Add(this.bcCancel);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // ButtonPanelControl
            // 
            this.Controls.Add(this.panel1);
            this.Name = "ButtonPanelControl";
            resources.ApplyResources(this, "$this");
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }

        private void bcPrint_Click(object sender, System.EventArgs e)
        {
            // Validate here in Print not in ProxySimple as we may pack a previously computed cmd at a later time.
            // This is a normal Printing process. Valid system is guaranteed at the end of Print call by design.
            Print(PackOperation.SendPack);

            try
            {
                if (RaldezaUtil.IsDesignjet3D() == false)
                {
                    // now is a good time to do some cursory phone home stuff

                    // add a generic entry to the phone home modeler list
                    string puck = "";
                    PHModelerFile.AddPhoneHomeModelerListEntry(_modelerInfo.ModelerName,
                                    _modelerInfo.ModelerSerialNumber,
                                    _modelerInfo.ModelerType,
                                    _modelerInfo.ModelerIP,
                                    puck, puck, puck);

                    // ask for a joblog caputure
                    if (PHModelerFile.NeedJobLog(_modelerInfo.ModelerName) == true)
                    {
                        // create an empty joblog indicator file
                        // ok, this is a little redundant, but this may
                        // mark the file as needed, if the BuildCMB call
                        // is all that materialized.
                        PHModelerFile.PendingJobLog(_modelerInfo.ModelerName, RaldezaUtil.StrataDatadir);

                        if (MSTrace.CurrentlyParsingJobLog == false)
                        {
                            GetJobLogThread(_modelerInfo.ModelerName, _modelerInfo.ModelerIP);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(string.Format("CATEX: ** Excep in ButtonPanelControl::bcPrint_Click trying to capture joblog; message: [{0}]", ex.ToString()));
            }
        }

        private void bcCancel_Click(object sender, System.EventArgs e)
        {
            _printCanceled = true;
            Module1.doInsightCmd("interruptShow", null, 0);
            Module1.doSpdqCmd("interruptSpdq", null, 0);
            Module1.doAdminCmd("interruptAdmin", null, 0);
            raise_ChangeCursorEvent(this, Cursors.Arrow, false);
            cancel_Enable(false);
        }

        private void bcPack_Click(object sender, System.EventArgs e)
        {
            // Validate here in Print not in ProxySimple as we may pack a previously computed cmd at a later time.
            // This is a normal packing process. Valid system is guaranteed at the end of Print call by design.
            _printdest = PrintDestination.Pack;

            bcPrint_Click(sender, e);

            _printdest = PrintDestination.Modeler;
        }

        private void bcProcess_Click(object sender, System.EventArgs e)
        {
            _printdest = PrintDestination.Process;

            bcPrint_Click(sender, e);

            _printdest = PrintDestination.Modeler;
        }

        private void bcSchedule_Click(object sender, EventArgs e)
        {
            Print(PackOperation.AddToSchedule);
        }

        #endregion
    }
}
