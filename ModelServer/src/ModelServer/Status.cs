using System;
using System.IO;
using System.Diagnostics;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Threading;

using Microsoft.Win32;

using ModelServerTypes;
using RemoteNotify;

namespace ModelServer
{

    /// <summary>
    /// class Status contains the logic for managing a subscription to Insight
    /// status events.
    /// </summary>
    public partial class Status : IStatus, IDisposable
    {
        public enum CleanupType
        {
            StoppedProcesses,
            ThisProcess
        }

        public static string _serverSubpath = null;

        /// <summary>
        /// String representation of version
        /// </summary>
        private string _version;

        /// <summary>
        /// Server side copy of modeler.setup
        /// </summary>
        private ModelerSetupCollection _modelerSetup;

        /// <summary>
        /// flag set by the registry to have the server log when clients make API calls
        /// </summary>
        private bool bLogClientAPI;

        /// <summary>
        /// Queue of pending status requests
        /// </summary>
        private StatusQueue _statusQueue;

        /// <summary>
        /// Thread running the QueueUnloader
        /// </summary>
        private Thread _thUnloader;

        /// <summary>
        /// Interface to the Notify component
        /// </summary>
        private StatusNotification _statusNotify;

        /// <summary>
        /// The interval at which the slow timer will fire, and query
        /// each modeler not the current one
        /// </summary>
        private TimeSpan _slowInterval;

        /// <summary>
        /// The interval at which the fast timer will fire, and query
        /// the current modeler
        /// </summary>
        private TimeSpan _fastInterval;

        /// <summary>
        /// Timer holding the list of modelers that are queried slowly
        /// </summary>
        private StatusTimer _slowTimer;

        /// <summary>
        /// Timer holding the list of modelers that are queried fast
        /// </summary>
        private StatusTimer _fastTimer;

        /// <summary>
        /// mutex guarding access to the timers
        /// </summary>
        private Mutex _timerMutex;

        /// <summary>
        /// flag to specify how testing simulation is handled
        /// </summary>
        private bool _simulate;

        /// <summary>
        /// Dll Interface to underlying engine
        /// </summary>
        private ModelServerIO msio;

        public Status(string Stratadir)
        {
            int thisThreadId;

            Status._numinst++;
            _inst = Status._numinst;

            thisThreadId = Thread.CurrentThread.ManagedThreadId;
            _fastTimer = null;
            _slowTimer = null;

            _stratadir = Stratadir;

            _timerMutex = new Mutex();
            _trace = new TraceSource("TraceMSStatus", SourceLevels.Error);
            this.msio = new ModelServerIO();

            ModelServerTypes.MSTrace.WriteLine(_trace, TraceEventType.Verbose, string.Format("MS: [{0}] Status::Status() constructor # {1}", Convert.ToString(thisThreadId), Convert.ToString(_inst)));

            AssemblyName ThisAssemblyName = Assembly.GetExecutingAssembly().GetName();
            _version = ThisAssemblyName.Version.ToString();

            string spath = GetServerTempPath();
            _serverPath = spath;
            if (!Directory.Exists(spath))
            {
                Directory.CreateDirectory(_serverPath);
            }

            //
            // Initialize the tempdir for the underlying C++ component
            //
            string doString = _serverPath.Replace('\\', '/');
            ModelServerTypes.MSTrace.WriteLine(_trace, TraceEventType.Information, string.Format("MS: [{0}] Doing set ModelerSetupPath {1}", Convert.ToString(thisThreadId), doString));
            if (ModelServerWinService.bDebugTclStatus)
            {
                string cmdLine = string.Format("set ModelerSetupPath {{{0}}}", doString);
                Module1.doSpdqCmd(cmdLine, null, 0);
            }

            bLogClientAPI = false;          // default to false, look in registry

            _simulate = false;
            RegistryKey CRKey = Registry.LocalMachine.OpenSubKey("Software\\Brisavia, Inc.\\ModelServer");
            if (CRKey != null)
            {
                string X = (string)CRKey.GetValue("LogClientAPI");
                if (X != null)
                {
                    if (X.Equals("1") || X.ToLower().Equals("true"))
                    {
                        bLogClientAPI = true;
                    }
                }

                // by default we connect to a real modeler
                string tValue = (string)CRKey.GetValue("StatusSimulate");
                if (tValue != null)
                {
                    if (tValue.Equals("1") || tValue.ToLower().Equals("true"))
                    {
                        _simulate = true;
                    }
                }
            }

            _statusQueue = new StatusQueue();

            QueueUnloader unLoader = new QueueUnloader();
            _queueUnloader = unLoader;
            unLoader.TempPath = _serverPath;
            _queueUnloader.Queue = _statusQueue;

            StatusNotification theNotifier = new StatusNotification();
            _statusNotify = theNotifier;
            _queueUnloader.StatusNotify = theNotifier;

            Thread theUnloader = new Thread(new ThreadStart(_queueUnloader.Start));
            _thUnloader = theUnloader;
            theUnloader.Start();

            // Default value of _slowInterval is 5 minutes
            TimeSpan defaultTimerInterval = TimeSpan.FromMinutes(5);
            _slowInterval = defaultTimerInterval;

            // Default value of _fastInterval is 1 minute
            TimeSpan defaultFastTimerInterval = TimeSpan.FromMinutes(1);
            _fastInterval = defaultFastTimerInterval;

            _modelerTypes = "";
        }

#region Deinitialization

        /// <summary>
        /// Deterministic release of this instance, invoked from Dispose
        /// </summary>
        private void ReleaseInstance()
        {
            int thisThreadId = Thread.CurrentThread.ManagedThreadId;
            ModelServerTypes.MSTrace.WriteLine(_trace, TraceEventType.Verbose, string.Format("MS: [{0}] Status::Status() destructor # {1}", Convert.ToString(thisThreadId), Convert.ToString(_inst)));
            DoDispose();
        }

        public virtual void GetXmlStatusSynch(string FileName, string ModelerName, ref string CmdResult, ref int CmdResultLength)
        {
            /// <summary>
            /// This is intended for the UI of the Settings application.  It retrieves the status from a modeler
            /// regardless of whether there is a current Subscription.  It doesn't interfere with events going
            /// out, or timers or anything.  Its a straight up one-off request all by itself.
            /// It's main use is for the Settings UI, which lists the available modelers, and lets the user
            /// select one as the current modeler, from which the init info is needed for the S2/S3 initialization.
            /// </summary>
            string errStr;

            if (_modelerSetup != null)
            {
                int index = _modelerSetup.ModelerList.IndexOfName(ModelerName);
                if (0 <= index && index <= _modelerSetup.ModelerList.Count)
                {
                    GetXmlStatusSynch(FileName, ModelerName, _modelerSetup.ModelerList.GetByIndex(index).IPAddress, ref CmdResult, ref CmdResultLength);
                }
                else
                {
                    errStr = "Error: Invalid modeler.";
                    CmdResult = errStr;
                    CmdResultLength = errStr.Length;
                }
            }
            else
            {
                errStr = "Error: No active subscription.";
                CmdResult = errStr;
                CmdResultLength = errStr.Length;
            }
        }


        public virtual void GetXmlStatusSynch(string FileName, string ModelerName, string ModelerIP, ref string CmdResult, ref int CmdResultLength)
        {
            /// <summary>
            /// This is intended for the UI of the Settings application.  It retrieves the status from a modeler
            /// regardless of whether there is a current Subscription.  It doesn't interfere with events going
            /// out, or timers or anything.  Its a straight up one-off request all by itself.
            /// It's main use is for the Settings UI, which lists the available modelers, and lets the user
            /// select one as the current modeler, from which the init info is needed for the S2/S3 initialization.
            /// </summary>

            int thisThreadId = Thread.CurrentThread.ManagedThreadId;
            ModelServerTypes.MSTrace.WriteLine(_trace, TraceEventType.Information, string.Format("MS: [{0}] -> Status::GetXmlStatusSynch #{1} for [{2}]", Convert.ToString(thisThreadId), Convert.ToString(_inst), ModelerName));

            if (ModelerName.Length > 0
                && System.Text.RegularExpressions.Regex.Match(ModelerIP, @"\d+(?:\.\d+){3}").Success)
            {
                /// <summary>
                /// This happens in a StatusWorker as these requests are only made from
                /// the UI of the app, and are ad hoc, and on separate threads.
                /// </summary>
                StatusWorker theWorker = new StatusWorker();
                theWorker.TempPath = _serverPath;
                theWorker.StatusNotify = _statusNotify;
                theWorker.ModelerRestrictList = _modelerTypes;
                theWorker.GetStatusSynch(FileName, ModelerName, ModelerIP, ref CmdResult, ref CmdResultLength);
            }
        }

        public virtual bool GetCachedXmlStatusSynch(string FileName, string ModelerName, ref string CmdResult, ref int CmdResultLength)
        {
            /// <summary>
            /// This is intended for the UI of the Settings application.  It retrieves the latest cached status from 
            /// a modeler regardless of whether there is a current Subscription.  It doesn't interfere with 
            /// events going out, or timers or anything.  Its a straight up one-off request all by itself.
            /// It's main use is for the Settings UI, which lists the available modelers, and lets the user
            /// select one as the current modeler, from which the init info is needed for the S2/S3 initialization.
            /// </summary>

            if (_modelerSetup != null)
            {
                int index = _modelerSetup.ModelerList.IndexOfName(ModelerName);
                if (0 <= index && index <= _modelerSetup.ModelerList.Count)
                {
                    return GetCachedXmlStatusSynch(FileName, ModelerName, _modelerSetup.ModelerList.GetByIndex(index).IPAddress, ref CmdResult, ref CmdResultLength);
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

        }

        public virtual bool GetCachedXmlStatusSynch(string FileName, string ModelerName, string ModelerIP, ref string CmdResult, ref int CmdResultLength)
        {
            /// <summary>
            /// This is intended for the UI of the Settings application.  It retrieves the latest cached status from 
            /// a modeler regardless of whether there is a current Subscription.  It doesn't interfere with 
            /// events going out, or timers or anything.  Its a straight up one-off request all by itself.
            /// It's main use is for the Settings UI, which lists the available modelers, and lets the user
            /// select one as the current modeler, from which the init info is needed for the S2/S3 initialization.
            /// </summary>
 
            int thisThreadId = Thread.CurrentThread.ManagedThreadId;
            ModelServerTypes.MSTrace.WriteLine(_trace, TraceEventType.Information, string.Format("MS: [{0}] -> Status::GetCachedXmlStatusSynch #{1} for [{2}]", Convert.ToString(thisThreadId), Convert.ToString(_inst), ModelerName));

            bool bFound = false;
            if (ModelerName.Length > 0
                && System.Text.RegularExpressions.Regex.Match(ModelerIP, @"\d+(?:\.\d+){3}").Success)
            {
                Modeler theModeler = null;
                try
                {
                    _timerMutex.WaitOne();
                    if (_fastTimer != null)
                    {
                        int index = _fastTimer.ModelerList.IndexOfName(ModelerName);
                        if (index >= 0)
                        {
                            theModeler = _fastTimer.ModelerList.GetByIndex(index);
                            if (theModeler != null && theModeler.HaveCachedData)
                            {
                                bFound = true;
                            }
                        }
                    }

                    if (!bFound)
                    {
                        if (_slowTimer != null)
                        {
                            int index = _slowTimer.ModelerList.IndexOfName(ModelerName);
                            if (index >= 0)
                            {
                                theModeler = _slowTimer.ModelerList.GetByIndex(index);
                                if (theModeler != null && theModeler.HaveCachedData)
                                {
                                    bFound = true;
                                }
                            }
                        }
                    }

                    if (bFound)
                    {
                        System.IO.File.Copy(theModeler.XMLFile, FileName, true);
                        CmdResult = string.Copy(theModeler.CmdResult);
                        CmdResultLength = theModeler.CmdResultLength;
                    }
                }
                finally
                {
                    _timerMutex.ReleaseMutex();
                }

                return bFound;
            }

            return false;
        }


        /// <summary>
        /// <para>GetXmlStatusAsynch</para>
        /// <para>Immediately retrieves status of the named modeler out in the field.</para>
        /// </summary>
        /// <param name="ModelerName">name of modeler to which to read status.</param>
        public virtual void GetXmlStatusAsynch(string ModelerName)
        {
            if (_modelerSetup != null)
            {
                int index = _modelerSetup.ModelerList.IndexOfName(ModelerName);
                if (index >= 0 && index <= _modelerSetup.ModelerList.Count)
                {
                    GetXmlStatusAsynch(ModelerName, _modelerSetup.ModelerList.GetByIndex(index).IPAddress);
                }
            }
        }   // GetXmlStatusAsynch


        /// <summary>
        /// <para>GetXmlStatusAsynch</para>
        /// <para>Immediately retrieves status of the named modeler out in the field.</para>
        /// </summary>
        /// <param name="ModelerName">name of modeler to which to read status.</param>
        /// <param name="ModelerIP">IP address of the named modeler.</param>
        public virtual void GetXmlStatusAsynch(string ModelerName, string ModelerIP)
        {
            /// <summary>
            /// Cannot wait!  Do it now on this thread AND NOW!
            /// Invoke it on a delegate on a separate thread from TP.
            /// The thread comes from the TP, and is returned to the OS
            /// when GetXmlStatusAsynch_imp exits.
            /// </summary>
            GetXmlStatusAsynchHandler theHandler = new GetXmlStatusAsynchHandler(GetXmlStatusAsynch_imp);
            theHandler.BeginInvoke(ModelerName, ModelerIP, null, null);
        }   // GetXmlStatusAsynch


        public virtual void GetCachedStatusAsynchAll()
        {
            /// <summary>
            /// Cannot wait!  Do it now on this thread AND NOW!
            /// </summary>
            GetCachedStatusAsynchAllHandler theHandler = new GetCachedStatusAsynchAllHandler(GetCachedStatusAsynchAll_imp);
            theHandler.BeginInvoke(null, null);
        }

        public virtual event ModelerStatusHandler ModelerStatusEvent
        {
            add
            {
                modelerStatusDelegate =
                    (ModelerStatusHandler)Delegate.Combine(modelerStatusDelegate, value);
            }
            remove
            {
                modelerStatusDelegate =
                    (ModelerStatusHandler)Delegate.Remove(modelerStatusDelegate, value);
            }
        }
        // The actual event - marked with SpecialName:
        [System.Runtime.CompilerServices.SpecialName()]
        public virtual void raise_ModelerStatusEvent
            (string ModelerName, string FileName, string CmdResult, int CmdResultLength,
             bool DataCached, string Source)
        {
            if (modelerStatusDelegate != null)
            {
                // Invoke delegates asynchronously and don't wait for response
                Delegate[] DList = modelerStatusDelegate.GetInvocationList();
                for (int I = 0; I < DList.Length; I = I + 1)
                    ((ModelerStatusHandler)DList[I]).BeginInvoke
                        (ModelerName, FileName, CmdResult, CmdResultLength,
                         DataCached, Source, null, null);
            }
        }   // ModelerStatusEvent

        #endregion  // Deinitialization



        /// <summary>
        /// <para>OnTimerTick</para>
        /// <para>Traces that a timer has fired.</para>
        /// </summary>
        /// <param name="TimerName">identifies the timer as the slow or fast one</param>
        public void OnTimerTick(String TimerName)
        {
            int thisThreadId;

            thisThreadId = Thread.CurrentThread.ManagedThreadId;
            ModelServerTypes.MSTrace.WriteLine(_trace, TraceEventType.Information, string.Format("MS: [{0}] -> Status::OnTimerTick #{1} for {2}", Convert.ToString(thisThreadId),
                                Convert.ToString(_inst), TimerName));
        }   // OnTimerTick


        /// <summary>
        /// <para>Subscribe</para>
        /// <para>begins and maintains a subscription to Insight status events.</para>
        /// <para>This method exists because you can't have default arguments in DCOM interface methods</para>
        /// </summary>
        public virtual void Subscribe()
        {
            Subscribe("", "");
        }   // Subscribe


        /// <summary>
        /// <para>Subscribe</para>
        /// <para>begins and maintains a subscription to Insight status events.</para>
        /// </summary>
        /// <param name="CurrentModeler">the name of the modeler that gets serviced with the most frequency</param>
        public virtual void Subscribe(string CurrentModeler)
        {
            Subscribe(CurrentModeler, "");
        }   // Subscribe


        /// <summary>
        /// <para>Subscribe</para>
        /// <para>begins and maintains a subscription to Insight status events.</para>
        /// <para>This is a non-blocking call.</para>
        /// </summary>
        /// <param name="CurrentModeler">the name of the modeler that gets serviced with the most frequency</param>
        public virtual void Subscribe(string CurrentModeler, string ImmediateModeler)
        {
            SubscribeHandler theHandler = new SubscribeHandler(Subscribe_imp);
            theHandler.BeginInvoke(CurrentModeler, ImmediateModeler, null, null);
        }   // Subscribe


        /// <summary>
        /// <para>Unsubscribe</para>
        /// <para>if active, removes the subscription to Insight status events.  Satisfies
        /// the SpeedBuild and QSG use case to clear all status when they are finished
        /// shipping a file that.</para>
        /// </summary>
        public virtual void Unsubscribe()
        {
            UnsubscribeHandler theHandler = new UnsubscribeHandler(Unsubscribe_imp);
            theHandler.BeginInvoke(null, null);
        }   // Unsubscribe


        /// <summary>
        /// <para>UnsubscribeSynch</para>
        /// <para>if active, removes the subscription to Insight status events.  Satisfies
        /// the SpeedBuild and QSG use case to clear all status when they are finished
        /// shipping a file that.</para>
        /// </summary>
        public virtual void UnsubscribeSynch()
        {
            Unsubscribe_imp();
        }   // Unsubscribe


        /// <summary>
        /// <para>SubscriptionChangeCurrentModeler</para>
        /// <para>The hub/client machine has 0-many attached modelers.  There is
        /// always a designated "current" one.  This is so if you want to use 
        /// the hub hardware key with many modelers, you can still have 100% 
        /// assurance that the dongle status is 100% accurate for one modeler.
        /// This method allows the hub or client to switch which modeler hss the
        /// current status.</para>
        /// </summary>
        /// <param name="ModelerName">name of the new normal status modeler</param>
        public virtual void SubscriptionChangeCurrentModeler(string ModelerName)
        {
            SubscriptionChangeCurrentModelerHandler theHandler = new SubscriptionChangeCurrentModelerHandler(SubscriptionChangeCurrentModeler_imp);
            theHandler.BeginInvoke(ModelerName, null, null);
        }   // SubscriptionChangeCurrentModeler


        /// <summary>
        /// <para>SubscriptionReset</para>
        /// <para>Called by the client when a networking connection is re-established
        /// after a short interruption.</para>
        /// </summary>
        /// <param name="CurrentModeler">name of the new current modeler</param>
        public virtual void SubscriptionReset(string CurrentModeler)
        {
            SubscriptionResetHandler theHandler = new SubscriptionResetHandler(SubscriptionReset_imp);
            theHandler.BeginInvoke(CurrentModeler, null, null);
        }

        /// <summary>
        /// <para>ModelerRestrictList</para>
        /// <para>If there are modelers of more than one type installed, this list allows the server/hub to 
        /// restrict itself to only watching for status from certain modeler serial numbers.</para>
        /// </summary>
        /// <param name="value">a string containing the list of modelers</param>
        public string ModelerRestrictList
        {
            set
            {
                _modelerTypes = value;
                if (_queueUnloader != null)
                {
                    _queueUnloader.ModelerRestrictList = value;
                }
            }
        }

        public virtual void SetNotifySettings(NotifySettings settings)
        {
            if (_statusNotify != null && settings != null)
            {
                _statusNotify.Settings = settings;
            }
        }

        public virtual void TestNotify(string TestSubject, string TestMessage, NotifySettings settings, ref string ErrorString)
        {
            try
            {
                if (_statusNotify != null && settings != null)
                {
                    _statusNotify.TestNotify(TestSubject, TestMessage, settings);
                }
                ErrorString = "";
            }
            catch (Exception ex)
            {
                ex = ex.GetBaseException();
                ErrorString = string.Copy(ex.Message);
            }
        }   // TestNotify


        public virtual void SetDisplayUnits(string DisplayUnits)
        {
            SetDisplayUnitsHandler theHandler = new SetDisplayUnitsHandler(SetDisplayUnits_imp);
            theHandler.BeginInvoke(DisplayUnits, null, null);
        }


        #region Accessors

        public virtual TimeSpan SlowInterval
        {
            get
            {
                return _slowInterval;
            }

            set
            {
                _slowInterval = value;
            }
        }

        public virtual TimeSpan FastInterval
        {
            get
            {
                return _fastInterval;
            }

            set
            {
                _fastInterval = value;
            }
        }

        public virtual string Version
        {
            get
            {
                return _version;
            }
        }

        #endregion  // Accessors


        /// <summary>
        /// <para>DoDispose</para>
        /// <para>Stops the queue unloader, releases timers, queue and setup,
        /// and cleans up the server temp directory.</para>
        /// </summary>
        public virtual void DoDispose()
        {
            int thisThreadId;

            thisThreadId = Thread.CurrentThread.ManagedThreadId;

            try
            {
                ModelServerTypes.MSTrace.WriteLine(_trace, TraceEventType.Information, string.Format("MS: [{0}] Status::Dispose waiting on status mutex", Convert.ToString(thisThreadId)));
                StatusWorker.mutStatus.WaitOne();
                ModelServerTypes.MSTrace.WriteLine(_trace, TraceEventType.Information, string.Format("MS: [{0}] Status::Dispose, b4 thread abort", Convert.ToString(thisThreadId)));

                if (_thUnloader != null)
                {
                    _thUnloader.Abort();
                }
                else
                {
                    ModelServerTypes.MSTrace.WriteLine(_trace, TraceEventType.Information, string.Format("MS: [{0}] Status::Dispose, * _thUnloader was null", Convert.ToString(thisThreadId)));
                }
                ModelServerTypes.MSTrace.WriteLine(_trace, TraceEventType.Information, string.Format("MS: [{0}] Status::Dispose, after thread abort", Convert.ToString(thisThreadId)));
                ModelServerTypes.MSTrace.WriteLine(_trace, TraceEventType.Information, string.Format("MS: [{0}] Status::Dispose(bool), disposing=true", Convert.ToString(thisThreadId)));

                if (_modelerSetup != null)
                {
                    ((IDisposable)_modelerSetup).Dispose();
                }

                DisposeTimers();
                msio = null;

                if (_statusQueue != null)
                {
                    ((IDisposable)_statusQueue).Dispose();
                }

                _statusQueue = null;
                _queueUnloader = null;
                _thUnloader = null;
                _modelerSetupPath = null;
                _statusNotify = null;

                if (ModelServerWinService.bDebugTclStatus)
                {
                    Module1.doSpdqCmd("cleanupTempFiles", null, 0);
                }

                ModelServerTypes.MSTrace.WriteLine(_trace, TraceEventType.Information, string.Format("MS: [{0}] Status::Dispose #{1} cleaning up temp dir", Convert.ToString(thisThreadId), Convert.ToString(_inst)));
                CleanUpTempDirectory(_serverPath);
                CleanUpOrphanedTempFiles();
            }
            catch (Exception ex)
            {
                ModelServerTypes.MSTrace.WriteLine(_trace, TraceEventType.Error, string.Format("MS: ***** Exception in Status::Dispose: [{0}]", ex.Message));
            }
            finally
            {
                ModelServerTypes.MSTrace.WriteLine(_trace, TraceEventType.Information, string.Format("MS: [{0}] Status::Dispose releasing status mutex", Convert.ToString(thisThreadId)));
                StatusWorker.mutStatus.ReleaseMutex();
                _timerMutex.Close();
            }
        }   // DoDispose


        /// <summary>
        /// <para>GetServerTempPath</para>
        /// <para>Builds the server temp path from the process ID and the instance number.</para>
        /// </summary>
        /// <returns>full path of the server temp directory</returns>
        public string GetServerTempPath()
        {
            int processId = Process.GetCurrentProcess().Id;
            string subDir = string.Format("MS-{0}-{1}", processId, _inst);
            string serverPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), _serverSubpath);
            serverPath = Path.Combine(serverPath, subDir);
            ModelServerTypes.MSTrace.WriteLine(_trace, TraceEventType.Information, string.Format("MS: Status::GetServerTempPath.  _serverSubpath=[{0}], serverpath=[{1}]", _serverSubpath, serverPath));
            return serverPath;
        }


        /// <summary>
        /// <para>CleanUpTempDirectory</para>
        /// <para>Deletes all files in the given directory, then the directory itself.</para>
        /// </summary>
        /// <param name="sDirectory">directory to remove</param>
        public static void CleanUpTempDirectory(string sDirectory)
        {
            int thisThreadId = Thread.CurrentThread.ManagedThreadId;
            TraceSource trace = new TraceSource("TraceMSTimer", SourceLevels.Error);
            ModelServerTypes.MSTrace.WriteLine(trace, TraceEventType.Information, string.Format("MS: [{0}] Status::CleanUpTempDirectory, dir=[{1}]", Convert.ToString(thisThreadId), sDirectory));

            DirectoryInfo dirInfo = new DirectoryInfo(sDirectory);
            if (dirInfo.Exists)
            {
                foreach (FileInfo fileInfo in dirInfo.GetFiles("*.*"))
                {
                    try
                    {
                        if ((fileInfo.Attributes & FileAttributes.ReadOnly) != 0)
                        {
                            fileInfo.Attributes &= ~FileAttributes.ReadOnly;
                        }
                        fileInfo.Delete();
                    }
                    catch (Exception ex)
                    {
                        ModelServerTypes.MSTrace.WriteLine(trace, TraceEventType.Warning, string.Format("MS: [{0}] ** Excep in CleanUpTempDirectory, file delete [{1}]: [{2}]", Convert.ToString(thisThreadId), fileInfo.FullName, ex.Message));
                    }
                }

                try
                {
                    dirInfo.Delete();
                }
                catch (Exception ex)
                {
                    ModelServerTypes.MSTrace.WriteLine(trace, TraceEventType.Warning, string.Format("MS: [{0}] ** Excep in CleanUpTempDirectory, dir delete [{1}]: [{2}]", Convert.ToString(thisThreadId), dirInfo.FullName, ex.Message));
                }
            }
        }


        /// <summary>
        /// <para>CleanUpOrphanedTempFiles</para>
        /// <para>Deletes temp files left behind in the server subpath that are older than two hours.</para>
        /// </summary>
        public static void CleanUpOrphanedTempFiles()
        {
            int thisThreadId = Thread.CurrentThread.ManagedThreadId;
            TraceSource trace = new TraceSource("TraceMSTimer", SourceLevels.Error);
            ModelServerTypes.MSTrace.WriteLine(trace, TraceEventType.Information, string.Format("MS: [{0}] Status::CleanUpOrphanedTempFiles", Convert.ToString(thisThreadId)));

            DirectoryInfo dirInfo = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), _serverSubpath));
            foreach (FileInfo fileInfo in dirInfo.GetFiles("ms*.tmp"))
            {
                try
                {
                    ModelServerTypes.MSTrace.WriteLine(trace, TraceEventType.Information, string.Format("MS: [{0}] found orphan [{1}]", Convert.ToString(thisThreadId), fileInfo.FullName));
                    DateTime created = File.GetCreationTime(fileInfo.FullName);
                    TimeSpan delta = DateTime.Now - created;
                    ModelServerTypes.MSTrace.WriteLine(trace, TraceEventType.Information, string.Format("MS: [{0}] delta hrs={1}, delta mins={2}", Convert.ToString(thisThreadId), delta.Hours, delta.Minutes));
                    if (delta.TotalHours >= 2)
                    {
                        if ((fileInfo.Attributes & FileAttributes.ReadOnly) != 0)
                        {
                            fileInfo.Attributes &= ~FileAttributes.ReadOnly;
                        }
                        fileInfo.Delete();
                    }
                }
                catch (Exception ex)
                {
                    ModelServerTypes.MSTrace.WriteLine(trace, TraceEventType.Warning, string.Format("MS: [{0}] ** Excep in CleanUpOrphanedTempFiles, file delete [{1}]: [{2}]", Convert.ToString(thisThreadId), fileInfo.FullName, ex.Message));
                }
            }
        }


        /// <summary>
        /// Fires a cached status event for every modeler on the fast and slow timers
        /// that has cached data.
        /// </summary>
        private void GetCachedStatusAsynchAll_imp()
        {
            int thisThreadId;

            thisThreadId = Thread.CurrentThread.ManagedThreadId;
            ModelServerTypes.MSTrace.WriteLine(_trace, TraceEventType.Information, string.Format("MS: [{0}] -> Status::GetCachedStatusAsynchAll #{1}", Convert.ToString(thisThreadId), Convert.ToString(_inst)));

            try
            {
                _timerMutex.WaitOne();

                if (_fastTimer != null)
                {
                    try
                    {
                        Modeler CurrentModeler = _fastTimer.ModelerList.GetByIndex(0);
                        if (CurrentModeler.HaveCachedData)
                        {
                            LogStatusEvent(CurrentModeler.Name, CurrentModeler.CmdResult, true);
                            if (IsSubscriptionActive())
                            {
                                string TempFile = CopyOfTempFile(CurrentModeler.XMLFile, "GetCachedStatusAsynchAll-1", "ms1");
                                raise_ModelerStatusEvent(CurrentModeler.Name, TempFile, CurrentModeler.CmdResult, CurrentModeler.CmdResultLength, true, "cache");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        MSTrace.WriteLine(_trace, TraceEventType.Error, string.Format("MS: [{0}] ***** Exception in firing ModelerStatus event (GetCachedStatusAsynchAll fast): [{1}]", Convert.ToString(thisThreadId), ex.Message));
                    }
                }

                if (_slowTimer != null)
                {
                    try
                    {
                        for (int i = 0; i < _slowTimer.ModelerList.Count; i++)
                        {
                            Modeler theModeler = _slowTimer.ModelerList.GetByIndex(i);
                            if (theModeler.HaveCachedData)
                            {
                                LogStatusEvent(theModeler.Name, theModeler.CmdResult, true);
                                if (IsSubscriptionActive())
                                {
                                    string TempFile = CopyOfTempFile(theModeler.XMLFile, "GetCachedStatusAsynchAll-2", "ms2");
                                    raise_ModelerStatusEvent(theModeler.Name, TempFile, theModeler.CmdResult, theModeler.CmdResultLength, true, "cache");
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        MSTrace.WriteLine(_trace, TraceEventType.Error, string.Format("MS: [{0}] ***** Exception in firing ModelerStatus event (GetCachedStatusAsynchAll slow): [{1}]", Convert.ToString(thisThreadId), ex.Message));
                    }
                }
            }
            finally
            {
                _timerMutex.ReleaseMutex();
            }
        }   // GetCachedStatusAsynchAll_imp


        /// <summary>
        /// This is called by Unsubscribe.  Also used by subscription
        /// reset and the currenmodeler change methods.
        /// </summary>
        private void Unsubscribe_imp()
        {
            int thisThreadId;

            thisThreadId = Thread.CurrentThread.ManagedThreadId;
            ModelServerTypes.MSTrace.WriteLine(_trace, TraceEventType.Information, string.Format("MS: [{0}] -> Status::Unsubscribe #{1}", Convert.ToString(thisThreadId), Convert.ToString(_inst)));

            _statusNotify.Unsubscribe();

            // Clean out everything we have

            DisposeTimers();
            _statusQueue.Empty();
        }   // Unsubscribe_imp

        /// <summary>
        /// Makes the named modeler the current (fast timer) modeler.
        /// </summary>
        /// <param name="ModelerName">name of the new current modeler</param>
       	private void SubscriptionChangeCurrentModeler_imp(string ModelerName)
        {
            int thisThreadId;
            Modeler CurrentModeler = null;
            Modeler PreviousModeler = null;

            thisThreadId = Thread.CurrentThread.ManagedThreadId;
            StringBuilder strErrors = new StringBuilder();

            try
            {
                strErrors.AppendFormat("MS: [{0}] -> Status::SubscriptionChangeCurrentModeler #{1}, ModelerName:{2}", Convert.ToString(thisThreadId), Convert.ToString(_inst), ModelerName);
                MSTrace.WriteLine(_trace, TraceEventType.Information, strErrors.ToString());

                string IPAddress = null;

                if (_fastTimer == null)
                {
                    string msg = "No current modeler was specified for current subscription, or there is no subscription active.";
                    strErrors.AppendFormat("MS: [{0}] ***** Exception in SubscriptionChangeCurrentModeler, [{1}]", Convert.ToString(thisThreadId), msg);
                    MSTrace.WriteLine(_trace, TraceEventType.Error, strErrors.ToString());
                    throw new ApplicationException(msg);
                }

                ModelServerTypes.MSTrace.WriteLine(_trace, TraceEventType.Information, string.Format("MS: [{0}] queue at start of ChangeCurrent:", Convert.ToString(thisThreadId)));
                _statusQueue.DumpDebug(true, "changcurr");

                try
                {
                    _timerMutex.WaitOne();
                    CurrentModeler = _fastTimer.ModelerList.GetByIndex(0);
                    if (CurrentModeler.Name.Equals(ModelerName))
                    {
                        IPAddress = CurrentModeler.IPAddress;
                    }
                    else
                    {
                        if (_slowTimer != null)
                        {
                            // We know a current Modeler regardless of fast/slow
                            // because the only transaction that puts a modeler
                            // on the fast timer also puts the same modeler on
                            // the Queue on high priority.
                            if (_slowTimer.ModelerList.ContainsName(ModelerName))
                            {
                                PreviousModeler = null;
                                int i = _slowTimer.ModelerList.IndexOfName(ModelerName);
                                PreviousModeler = _slowTimer.ModelerList.GetByIndex(i);
                                if (PreviousModeler.HaveCachedData)
                                {
                                    LogStatusEvent(ModelerName, PreviousModeler.CmdResult, true);
                                    string TempFile = CopyOfTempFile(PreviousModeler.XMLFile, "SubscriptionChangeCurrentModeler", "ms5");
                                    raise_ModelerStatusEvent(ModelerName, TempFile, PreviousModeler.CmdResult, PreviousModeler.CmdResultLength, true, "cache");
                                }
                                IPAddress = PreviousModeler.IPAddress;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    MSTrace.WriteLine(_trace, TraceEventType.Error, string.Format("MS: [{0}] *** Exception in firing ModelerStatus event, SubscriptionChangeCurrentModeler: [{1}]", Convert.ToString(thisThreadId), ex.Message));
                }
                finally
                {
                    _timerMutex.ReleaseMutex();
                }
                //
                // Get current status asynchronously
                //
                GetXmlStatusAsynch(ModelerName, IPAddress);

                //
                // Change timer lists:
                //  Need to do this last in case the GetXmlStatusAsynch
                //  call goes out and tries to access the fast timer list.
                //
                if (_fastTimer != null && _slowTimer != null)
                {
                    if (!CurrentModeler.Name.Equals(ModelerName) && PreviousModeler != null)
                    {
                        try
                        {
                            //
                            // Pause the timers:
                            //
                            _timerMutex.WaitOne();
                            _fastTimer.Pause();
                            _slowTimer.Pause();
                            //
                            // Move them between lists:
                            //
                            _fastTimer.ModelerList.Remove(CurrentModeler.Name);
                            _slowTimer.ModelerList.Add(CurrentModeler);
                            _slowTimer.ModelerList.Remove(PreviousModeler.Name);
                            _fastTimer.ModelerList.Add(PreviousModeler);
                            //
                            // Make the Queue agree:
                            //
                            _statusQueue.SetItemPriority(CurrentModeler.Name, StatusPriority.Low, new ModelerStatusHandler(OnSlowTimerStatus));
                            _statusQueue.SetItemPriority(PreviousModeler.Name, StatusPriority.Medium, new ModelerStatusHandler(OnModelerStatus));
                            MSTrace.WriteLine(_trace, TraceEventType.Information, string.Format("MS: [{0}] SubscriptionChangeCurrentModeler to {1}, fast timer list now:", Convert.ToString(thisThreadId), ModelerName));
                            MSTrace.WriteLine(_trace, TraceEventType.Information, _fastTimer.ModelerList.ToString());
                            MSTrace.WriteLine(_trace, TraceEventType.Information, "MS: slow timer list now:");
                            MSTrace.WriteLine(_trace, TraceEventType.Information, _slowTimer.ModelerList.ToString());
                            //
                            // Resume the timer:
                            //
                            _fastTimer.Resume();
                            _slowTimer.Resume();
                            MSTrace.WriteLine(_trace, TraceEventType.Information, string.Format("MS: [{0}] <- SubscriptionChangeCurrentModeler", Convert.ToString(thisThreadId)));
                        }
                        finally
                        {
                            _timerMutex.ReleaseMutex();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                StringBuilder strException = new StringBuilder();
                strException.AppendFormat("Exception trying to change current modeler [{0}]", ex.Message);
                strErrors = new StringBuilder();
                strErrors.AppendFormat("MS: [{0}] ***** Exception in ChangeCurrentModeler, 2, [{1}]", Convert.ToString(thisThreadId), strException.ToString());
                MSTrace.WriteLine(_trace, TraceEventType.Error, strErrors.ToString());
            }
        }

        private void SubscriptionReset_imp(string CurrentModeler)
        {
            int thisThreadId;

            thisThreadId = Thread.CurrentThread.ManagedThreadId;
            ModelServerTypes.MSTrace.WriteLine(_trace, TraceEventType.Information, string.Format("MS: [{0}] -> Status::SubscriptionReset #{1}, CurrentModeler:{2}", Convert.ToString(thisThreadId), Convert.ToString(_inst), CurrentModeler));

            UnsubscribeSynch();
            Subscribe(CurrentModeler);
        }   // SubscriptionReset

        private void SetDisplayUnits_imp(string DisplayUnits)
        {
            // This call is not related to any subscription, and
            // blocks until a virtual call to the hub is completed.
            // Hence, it happens on a separate thread:

            try
            {
                StatusWorker.mutStatus.WaitOne();

                if (ModelServerWinService.bDebugTclStatus)
                {
                    string cmdLine = string.Format("set displayUnits {0}", DisplayUnits);
                    Module1.doSpdqCmd(cmdLine, null, 0);
                }
                StatusWorker.SetDisplayUnits(DisplayUnits);
            }
            finally
            {
                StatusWorker.mutStatus.ReleaseMutex();
            }
        }


        #region Private helpers

        /// <summary>
        /// <para>LogStatusEvent</para>
        /// <para>This is called to make a debug/reference note of an event
        /// fired to the client.</para>
        /// </summary>
        /// <param name="sName">name of modeler</param>
        /// <param name="sResult">XML of cached data or error message</param>
        /// <param name="bCached">whether it is cached data or error message</param>
        private void LogStatusEvent(string sName, string sResult, bool bCached)
        {
            string showCached;

            if (bCached) showCached = "true"; else showCached = "false";
            ModelServerTypes.MSTrace.WriteLine(_trace, TraceEventType.Information, string.Format("MS:evt {0} [{1}] Cached={2}", sName, sResult, showCached));
        }

        private void DisposeTimers()
        {
            int thisThreadId;

            thisThreadId = Thread.CurrentThread.ManagedThreadId;
            ModelServerTypes.MSTrace.WriteLine(_trace, TraceEventType.Information, string.Format("MS: [{0}] Status::DisposeTimers #{1} pre wait for _timerMutex", Convert.ToString(thisThreadId), Convert.ToString(_inst)));

            try
            {
                _timerMutex.WaitOne();
                ModelServerTypes.MSTrace.WriteLine(_trace, TraceEventType.Information, string.Format("MS: [{0}] Status::DisposeTimers #{1} POST wait for _timerMutex", Convert.ToString(thisThreadId), Convert.ToString(_inst)));

                if (_slowTimer != null)
                {
                    _slowTimer.Dispose();
                    _slowTimer = null;
                }

                if (_fastTimer != null)
                {
                    _fastTimer.Dispose();
                    _fastTimer = null;
                }
            }
            finally
            {
                _timerMutex.ReleaseMutex();
                ModelServerTypes.MSTrace.WriteLine(_trace, TraceEventType.Information, string.Format("MS: [{0}] Status.DisposeTimers release _timerMutex", thisThreadId));
            }
        }   // DisposeTimers


        /// <summary>
        /// <para>CopyModelerSetup</para>
        /// <para>Made possible by URIT0100007589, adding modeler.setup to the deliverable
        /// payload.</para>
        /// </summary>
        private void CopyModelerSetup()
        {
            string serverModelerSetup = null;
            string filedir;
            int thisThreadId;

            thisThreadId = Thread.CurrentThread.ManagedThreadId;

            try
            {
                //  Use the user given stratadir.
                filedir = System.IO.Path.Combine(_stratadir, "modelers\\modeler.setup");
                if (!System.IO.File.Exists(filedir))
                {
                    StringBuilder msg = new StringBuilder();
                    msg.AppendFormat("Error: [{0}] not found", filedir);
                    MSTrace.WriteLine(_trace, TraceEventType.Critical, string.Format("MS: [{0}] ***** Throwing exception, client modeler.setup doesn't exist", Convert.ToString(thisThreadId)));
                    throw new ApplicationException(msg.ToString());
                }
                serverModelerSetup = System.IO.Path.Combine(_serverPath, "modeler.setup");
                //  Delete a possibly existing copy first.
                if (System.IO.File.Exists(serverModelerSetup))
                {
                    System.IO.File.Delete(serverModelerSetup);
                }
                //  Copy the Modeler.Setup file from the user assigned strata folder
                //  to the server temp folder
                System.IO.File.Copy(filedir, serverModelerSetup);
                _modelerSetupPath = serverModelerSetup;
                _modelerSetup = new ModelerSetupCollection(serverModelerSetup);
                ModelServerTypes.MSTrace.WriteLine(_trace, TraceEventType.Information, string.Format("MS: _modelerSetupPath set to [{0}]", _modelerSetupPath));
                ModelServerTypes.MSTrace.WriteLine(_trace, TraceEventType.Information, string.Format("MS: [{0}] Copied modeler.setup from [{1}] to [{2}]", Convert.ToString(thisThreadId), filedir, serverModelerSetup));
            }
            catch (Exception Err)
            {
                StringBuilder e = new StringBuilder();
                e.AppendFormat("Error: Unable to initialize server copy of modeler.setup [{0}]", Err.Message);
                MSTrace.WriteLine(_trace, TraceEventType.Critical, string.Format("MS: [{0}] ** Excep in Status::CopyModelerSetup, target file=[{1}], exception=[{2}]", Convert.ToString(thisThreadId), serverModelerSetup, Err.Message));
                throw new ApplicationException(e.ToString());
            }
        }


        /// <summary>
        /// <para>CopyOfTempFile</para>
        /// <para>Given the name of a temp file, this returns an assigned new temp file
        /// as a copy of it.</para>
        /// <para>The goal is to let the caller release the temp file when they are finished</para>
        /// </summary>
        /// <param name="TempFile">temp file to copy</param>
        /// <returns>newly named and populated temp file</returns>
        private string CopyOfTempFile(string TempFile, string sContext, string sPrefix)
        {
            string NewTempFile;
            int thisThreadId;

            thisThreadId = Thread.CurrentThread.ManagedThreadId;
            NewTempFile = Win32Util.GetTempFileName(_serverPath, sPrefix);
            File.Copy(TempFile, NewTempFile, true);
            StringBuilder strContext = new StringBuilder(string.Format("MS:fil [{0}] Status::CopyOfTempFile copied temp file {1} to new {2}", Convert.ToString(thisThreadId), TempFile, NewTempFile));
            strContext.AppendFormat(" [{0}]", sContext);
            MSTrace.WriteLine(_trace, TraceEventType.Information, strContext.ToString());
            return NewTempFile;
        }


        /// <summary>
        /// <para>DeleteTempFile</para>
        /// </summary>
        /// <param name="TempFile"></param>
        private void DeleteTempFile(string TempFile)
        {
            int thisThreadId;

            thisThreadId = Thread.CurrentThread.ManagedThreadId;
            if (TempFile.Length > 0)
            {
                if (File.Exists(TempFile))
                {
                    MSTrace.WriteLine(_trace, TraceEventType.Information, string.Format("MS:fil [{0}] Status::DeleteTempFile #{1} deleting temp file {2}", Convert.ToString(thisThreadId), Convert.ToString(_inst), TempFile));
                    File.Delete(TempFile);
                }
            }
        }

        private bool IsSubscriptionActive()
        {
            int thisThreadId;
            bool is_active;

            thisThreadId = Thread.CurrentThread.ManagedThreadId;
            ModelServerTypes.MSTrace.WriteLine(_trace, TraceEventType.Information, string.Format("MS: [{0}] Status::IsSubscriptionActive #{1}", Convert.ToString(thisThreadId), Convert.ToString(_inst)));

            is_active = false;
            try
            {
                _timerMutex.WaitOne();

                if (_slowTimer != null || _fastTimer != null)
                {
                    is_active = true;
                }
            }
            finally
            {
                _timerMutex.ReleaseMutex();
            }

            if (is_active)
            {
                ModelServerTypes.MSTrace.WriteLine(_trace, TraceEventType.Information, string.Format("MS: [{0}] Subscription active", Convert.ToString(thisThreadId)));
            }
            else
            {
                ModelServerTypes.MSTrace.WriteLine(_trace, TraceEventType.Information, string.Format("MS: [{0}] Subscription inactive", Convert.ToString(thisThreadId)));
            }

            return is_active;
        }   // IsSubscriptionActive

        #endregion      // Private helpers


        #region IDisposable Members

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseInstance();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Thread bootsraps wrapping protected / private inittiation methods

        private delegate void GetCachedStatusAsynchAllHandler();

        private delegate void SubscribeHandler(string CurrentModeler, string ImmediateModeler);
        private delegate void UnsubscribeHandler();
        private delegate void GetXmlStatusAsynchHandler(string ModelerName, string ModelerIP);
        private delegate void SubscriptionChangeCurrentModelerHandler(string ModelerName);
        private delegate void SubscriptionResetHandler(string CurrentModeler);
        private delegate void SetDisplayUnitsHandler(string DisplayUnits);

        #endregion  // Thread bootsraps wrapping protected / private inittiation methods


        #region Private fields

        /// <summary>
        /// Keeps track number of instances
        /// </summary>
        private static int _numinst = 0;

        /// <summary>
        /// Currently subscribed Event Source
        /// </summary>
        private ModelerStatusHandler modelerStatusDelegate;

        /// <summary>
        /// Number of this instance
        /// </summary>
        private int _inst;

        /// <summary>
        /// Diagnostic trace object
        /// </summary>
        private TraceSource _trace;

        /// <summary>
        /// Server temp path, based on process ID
        /// </summary>
        private string _serverPath;

        private string _stratadir;

        /// <summary>
        /// Full pathname of the server's temp copy of the modeler.setup
        /// </summary>
        private string _modelerSetupPath;

        /// <summary>
        /// Worker class that manages request queueing
        /// </summary>
        private QueueUnloader _queueUnloader;

        private static uint _numEventsFired = 0;

        private static DateTime _lastEventFired = new DateTime();
        private static TimeSpan _totalTime = new TimeSpan();

        public static System.Configuration.KeyValueConfigurationCollection AppSettings = null;
        private string _modelerTypes;
        #endregion  // Private fields


    }   // class Status

}
