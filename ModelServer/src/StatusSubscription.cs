using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using ModelServerTypes;

namespace ModelServer
{
    /// <summary>
    /// The subscription half of Status: the timers that keep asking each printer of
    /// modeler.setup for its status, the handlers that cache each answer on its printer and pass
    /// it to the subscribers, and the clean-up of the server's temp folders.
    /// </summary>
    public partial class Status
    {
        /// <summary>
        /// Starts (or restarts) the subscription from the printers in the data folder's
        /// modelers\modeler.setup: CurrentModeler goes on the fast timer, the others on the slow
        /// one, and every printer is asked at once. ImmediateModeler, when given, is asked first.
        /// </summary>
        private void Subscribe_imp(string CurrentModeler, string ImmediateModeler)
        {
            int thisThreadId = Thread.CurrentThread.ManagedThreadId;
            MSTrace.WriteLine(_trace, TraceEventType.Information, string.Format("MS: [{0}] -> Status::Subscribe #{1}, CurrentModeler:{2}, ImmediateModeler:{3}", Convert.ToString(thisThreadId), Convert.ToString(_inst), CurrentModeler, ImmediateModeler));

            try
            {
                CopyModelerSetup();

                // replace whatever subscription there was
                DisposeTimers();
                _statusQueue.Empty();

                ModelersByName allList = _modelerSetup.ModelerList;
                ModelersByName fastList = new ModelersByName();
                ModelersByName slowList = new ModelersByName();
                for (int i = 0; i < allList.Count; i++)
                {
                    Modeler m = (Modeler)allList.GetByIndex(i).Clone();
                    if (m.Name.Equals(CurrentModeler))
                        fastList.Add(m);
                    else
                        slowList.Add(m);
                }

                _statusNotify.Subscribe(allList);

                try
                {
                    _timerMutex.WaitOne();
                    if (fastList.Count > 0)
                    {
                        _fastTimer = new StatusTimer(fastList, _statusQueue, StatusPriority.Medium,
                            new ModelerStatusHandler(OnModelerStatus), new TimerTickHandler(OnTimerTick), _fastInterval, "fast");
                    }
                    if (slowList.Count > 0)
                    {
                        _slowTimer = new StatusTimer(slowList, _statusQueue, StatusPriority.Low,
                            new ModelerStatusHandler(OnSlowTimerStatus), new TimerTickHandler(OnTimerTick), _slowInterval, "slow");
                    }
                }
                finally
                {
                    _timerMutex.ReleaseMutex();
                }

                if (!string.IsNullOrEmpty(ImmediateModeler))
                {
                    int index = allList.IndexOfName(ImmediateModeler);
                    if (index >= 0)
                    {
                        GetXmlStatusAsynch(ImmediateModeler, allList.GetByIndex(index).IPAddress);
                    }
                }
            }
            catch (Exception ex)
            {
                MSTrace.WriteLine(_trace, TraceEventType.Error, string.Format("MS: [{0}] ***** Exception in Status::Subscribe: [{1}]", Convert.ToString(thisThreadId), ex.Message));
            }
        }   // Subscribe_imp


        /// <summary>
        /// Puts the printer at the head of the request queue; its answer comes back through
        /// OnModelerStatus as a ModelerStatusEvent.
        /// </summary>
        private void GetXmlStatusAsynch_imp(string ModelerName, string ModelerIP)
        {
            int thisThreadId = Thread.CurrentThread.ManagedThreadId;
            MSTrace.WriteLine(_trace, TraceEventType.Information, string.Format("MS: [{0}] -> Status::GetXmlStatusAsynch #{1} for [{2}]", Convert.ToString(thisThreadId), Convert.ToString(_inst), ModelerName));

            if (string.IsNullOrEmpty(ModelerName) || string.IsNullOrEmpty(ModelerIP) || _statusQueue == null)
            {
                MSTrace.WriteLine(_trace, TraceEventType.Warning, string.Format("MS: [{0}] GetXmlStatusAsynch: no address for [{1}]", Convert.ToString(thisThreadId), ModelerName));
                return;
            }

            StatusRequest sr = new StatusRequest();
            sr.ModelerName = ModelerName;
            sr.ModelerIP = ModelerIP;
            sr.Priority = StatusPriority.High;
            sr.StatusDelegate = new ModelerStatusHandler(OnModelerStatus);
            sr.ModelerIndex = -1;
            sr.Source = "immediate";
            _statusQueue.Enqueue(sr, true);
        }   // GetXmlStatusAsynch_imp


        /// <summary>
        /// Status handler of the fast timer and of immediate requests.
        /// </summary>
        private void OnModelerStatus(string ModelerName, string FileName, string CmdResult, int CmdResultLength, bool DataCached, string Source)
        {
            pvtOnStatus(ModelerName, FileName, CmdResult, CmdResultLength, Source, false);
        }

        /// <summary>
        /// Status handler of the slow timer: the same, but nothing is passed on once the
        /// subscription has ended.
        /// </summary>
        private void OnSlowTimerStatus(string ModelerName, string FileName, string CmdResult, int CmdResultLength, bool DataCached, string Source)
        {
            pvtOnStatus(ModelerName, FileName, CmdResult, CmdResultLength, Source, true);
        }

        /// <summary>
        /// Keeps the answer (the worker's XML file, which this takes over) as the printer's cached
        /// status, then raises ModelerStatusEvent with a copy that the subscriber owns.
        /// </summary>
        private void pvtOnStatus(string ModelerName, string FileName, string CmdResult, int CmdResultLength, string Source, bool bSlow)
        {
            int thisThreadId = Thread.CurrentThread.ManagedThreadId;
            bool bKept = false;
            try
            {
                try
                {
                    _timerMutex.WaitOne();
                    Modeler theModeler = null;
                    if (_fastTimer != null && _fastTimer.ModelerList.ContainsName(ModelerName))
                        theModeler = _fastTimer.ModelerList[ModelerName];
                    else if (_slowTimer != null && _slowTimer.ModelerList.ContainsName(ModelerName))
                        theModeler = _slowTimer.ModelerList[ModelerName];
                    if (theModeler != null)
                    {
                        theModeler.XMLFile = FileName;
                        theModeler.CmdResult = CmdResult;
                        theModeler.CmdResultLength = CmdResultLength;
                        theModeler.HaveCachedData = true;
                        bKept = true;
                    }
                }
                finally
                {
                    _timerMutex.ReleaseMutex();
                }

                LogStatusEvent(ModelerName, CmdResult, false);
                if (!bSlow || IsSubscriptionActive())
                {
                    string TempFile = CopyOfTempFile(FileName, "OnModelerStatus", "ms3");
                    raise_ModelerStatusEvent(ModelerName, TempFile, CmdResult, CmdResultLength, false, Source);
                    _numEventsFired++;
                    _lastEventFired = DateTime.Now;
                }
            }
            catch (Exception ex)
            {
                MSTrace.WriteLine(_trace, TraceEventType.Error, string.Format("MS: [{0}] ***** Exception in Status::OnModelerStatus for [{1}]: [{2}]", Convert.ToString(thisThreadId), ModelerName, ex.Message));
            }
            finally
            {
                if (!bKept)
                    DeleteTempFile(FileName);
            }
        }


        /// <summary>
        /// Removes the temp folders (MS-&lt;process id&gt;-&lt;instance&gt;) under the server
        /// path: those of processes no longer running, or those of this process.
        /// </summary>
        public static void CleanUpOldTempFiles(CleanupType cleanupType)
        {
            if (_serverSubpath == null)
                return;
            DirectoryInfo root = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), _serverSubpath));
            if (!root.Exists)
                return;

            int thisProcess = Process.GetCurrentProcess().Id;
            foreach (DirectoryInfo dir in root.GetDirectories("MS-*-*"))
            {
                string[] parts = dir.Name.Split('-');
                int pid;
                if (parts.Length != 3 || !int.TryParse(parts[1], out pid))
                    continue;
                bool remove;
                if (cleanupType == CleanupType.ThisProcess)
                {
                    remove = (pid == thisProcess);
                }
                else
                {
                    remove = (pid != thisProcess) && !pvtProcessRunning(pid);
                }
                if (remove)
                    CleanUpTempDirectory(dir.FullName);
            }
        }

        private static bool pvtProcessRunning(int pid)
        {
            try
            {
                return !Process.GetProcessById(pid).HasExited;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}
