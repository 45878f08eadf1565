/*
 * Gets the status of one modeler, chosen by name and IP. pvtDoStatus holds a process-wide mutex
 * for the whole request. Inside it, Module1.ClientGetStatusFile writes a raw status file,
 * StatusFileReader parses it, and the result is saved as XML into the caller's file. It also
 * builds a result string, which stays empty on success and otherwise starts with "ERROR:".
 * GetStatusSynch works on a file the caller passes in and lets exceptions propagate.
 * GetStatusAsynch uses the ModelerName, ModelerIP and Source properties, which must be set first.
 * It makes its own temp file, raises ModelerStatus, swallows exceptions and then signals
 * m_WorkDone, which WaitForWorkDone blocks on. When StatusNotify is set, both paths hand a
 * separate copy of the result file to it.
 */
using System;
using System.Threading;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using ModelServer;
using ModelServerTypes;
using StatusFileTypes;
using RemoteNotify;

public class StatusWorker : IDisposable
{
    /// <summary>
    /// Backing delegate for the ModelerStatus event. Its add and remove accessors are synchronized
    /// on the instance.
    /// </summary>
    private ModelerStatusHandler _modelerStatusHandlers;

    // instance fields
    //
    private string m_ModelerName;
    private string m_ModelerIP;
    private string m_Source;
    /// <summary>
    /// Sequence number taken from _numinst in the constructor; it is used only in trace messages.
    /// </summary>
    private int _inst;
    private TraceSource _trace;
    // Static, shared by all instances
    //
    public static Mutex mutStatus = new Mutex();            // used to serialize access to pvtDoStatus() critical section
    /// <summary>
    /// Lower-cased by SetDisplayUnits and passed to StatusFileReader.SaveXML; one value is shared
    /// by all instances.
    /// </summary>
    private static string m_DisplayUnits = "inches";    // metric | inches
    private static int _numinst = 0;
    /// <summary>
    /// Starts unsignaled, so WaitForWorkDone blocks until a GetStatusAsynch run has finished, even
    /// if that run has not started yet.
    /// </summary>
    private ManualResetEvent m_WorkDone = null;
    private string _tempPath;
    /// <summary>
    /// Passed to StatusFileReader.ModelerRestrictList on every parse; the default is an empty
    /// string.
    /// </summary>
    private string _modelerTypes;
    /// <summary>
    /// Used both as the ClientGetStatusFile timeout and as the spdq setPingTimeout value.
    /// </summary>
    private int _statusTimeoutMS;
    /// <summary>
    /// When non-null, each request copies its result file and passes the copy to this object
    /// through pvtDoNotification.
    /// </summary>
    private StatusNotification _statusNotify;

	// Constructor
    //
    public StatusWorker()
    {
        _numinst++;
        _inst = _numinst;

        // create and initialize the trace source
        _trace = new TraceSource("TraceMSStatus", SourceLevels.Error);

        int currentThread = System.Threading.Thread.CurrentThread.ManagedThreadId;
        _statusTimeoutMS = 1000;                // default timeout for ClientGetStatusFile
        _tempPath = System.IO.Path.GetTempPath();
        _modelerTypes = "";

        MSTrace.WriteLine(_trace, TraceEventType.Verbose, String.Format("MS: [{0}] StatusWorker::StatusWorker() constructor # {1}", Convert.ToString(currentThread), Convert.ToString(_inst)));

        // create synchronization objects
        //
        m_WorkDone = new ManualResetEvent(false);
    }

    /// <summary>
    /// Releases only per-instance state; the static mutex and display units stay in use by other
    /// instances.
    /// </summary>
    private void DisposeInstance()
    {
        int currentThread = System.Threading.Thread.CurrentThread.ManagedThreadId;
        try
        { // only clear instance items; don't destroy shared static mutex.
          //
            MSTrace.WriteLine(_trace, TraceEventType.Verbose, String.Format("MS: [{0}] StatusWorker::Dispose(bool), disposing=true", Convert.ToString(currentThread)));
            m_ModelerName = null;
            if (m_WorkDone != null) m_WorkDone.Close();
            m_WorkDone = null;
            _statusNotify = null;
        }
        catch (Exception ex)
        {
            MSTrace.WriteLine(_trace, TraceEventType.Error, String.Format("MS: [{0}] ***** Exception in StatusWorker::Dispose: [{1}]", Convert.ToString(currentThread), ex.Message));
        }
    }

    // Properties
    //

    public string ModelerRestrictList
    {
        set
        {
            _modelerTypes = value;
        }
    }
    
    /// <summary>
    /// FileName receives the XML, and CmdResult and CmdResultLength receive the result text. An
    /// ApplicationException from pvtDoStatus reaches the caller. No event is raised and m_WorkDone
    /// is not touched.
    /// </summary>
    public void GetStatusSynch(string FileName, string ModelerName, string ModelerIP, ref string CmdResult, ref int CmdResultLength)
    {
        string sCopyOfTempFile;
        int currentThread = System.Threading.Thread.CurrentThread.ManagedThreadId;

        MSTrace.WriteLine(_trace, TraceEventType.Information, String.Format("MS: [{0}] -> StatusWorker::GetStatusSynch() for #{1}", Convert.ToString(currentThread), Convert.ToString(_inst)));

        pvtDoStatus(FileName, ModelerName, ModelerIP, ref CmdResult, ref CmdResultLength);

        // Make a copy of the temp file
        sCopyOfTempFile = (_statusNotify != null) ? CopyOfTempFile(FileName, "GetStatusSynch", "ms6") : null;

        if (_statusNotify != null)
            pvtDoNotification(ModelerName, sCopyOfTempFile, ref CmdResult, CmdResultLength);
    }

    // This method is the entry point for all asynchronous requests.  It runs on the 
    // calling thread; so we need to serialize everything, here & below.
    //
    public void GetStatusAsynch()
    {
        int CmdResultLength = 0;
        string sCopyOfTempFile;
        string CmdResult = null;
        int currentThread = System.Threading.Thread.CurrentThread.ManagedThreadId;

        try
        {
            // Reset first so that a waiter blocks until this run ends. Set in the finally wakes
            // waiters even when pvtDoStatus throws.
            m_WorkDone.Reset();
            // Each async run writes into its own fresh "ms7" temp file, and this path is what the
            // event handlers receive.
            string TempFile = Win32Util.GetTempFileName(_tempPath, "ms7");
            CmdResult = null;
            MSTrace.WriteLine(_trace, TraceEventType.Information, String.Format("MS: [{0}] -> StatusWorker::GetStatusAsynch for {1}, inst #{2}", Convert.ToString(currentThread), m_ModelerName, Convert.ToString(_inst)));
            MSTrace.WriteLine(_trace, TraceEventType.Information, String.Format("MS:fil [{0}] In StatusWorker::GetStatusAsynch, temp filename is {1}", Convert.ToString(currentThread), TempFile));

            // With no modeler name, nothing is fetched and no event is raised, but m_WorkDone is
            // still set below.
            if (m_ModelerName != null)
            {
                pvtDoStatus(TempFile, m_ModelerName, m_ModelerIP, ref CmdResult, ref CmdResultLength);

                // Make a copy of the temp file
                sCopyOfTempFile = (_statusNotify != null) ? CopyOfTempFile(TempFile, "GetStatusAsynch", "ms8") : null;

                raise_ModelerStatus(m_ModelerName, TempFile, CmdResult, CmdResultLength, false, m_Source);  // always false here

                if ((object)_statusNotify != null)
                    pvtDoNotification(m_ModelerName, sCopyOfTempFile, ref CmdResult, CmdResultLength);
            }

            MSTrace.WriteLine(_trace, TraceEventType.Information, String.Format("MS: [{0}] <- StatusWorker:GetStatusAsynch, inst #{1}", Convert.ToString(currentThread), Convert.ToString(_inst)));
        }
        catch (System.Exception ex)
        {
            // Any exception, including the ApplicationException wrapped by pvtDoStatus, ends the
            // run here. The event and the notification are then skipped.
            MSTrace.WriteLine(_trace, TraceEventType.Error, String.Format("MS: [{0}] ***** Exception in StatusWorker::GetStatusAsynch [{1}]", Convert.ToString(currentThread), ex.Message));
        }
        finally
        {
            m_WorkDone.Set();
        }

    }

    public event ModelerStatusHandler ModelerStatus
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add
        {
            _modelerStatusHandlers = (ModelerStatusHandler)Delegate.Combine(_modelerStatusHandlers, value);
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove
        {
            _modelerStatusHandlers = (ModelerStatusHandler)Delegate.Remove(_modelerStatusHandlers, value);
        }
    }
    // raise for ModelerStatus
    //
    protected void raise_ModelerStatus(string modelerName, string fileName, string cmdResult, int cmdResultLength, [MarshalAs(UnmanagedType.U1)] bool dataCached, string source)
    {
        // Copying the delegate to a local keeps a handler removed on another thread from causing a
        // null call between the check and the invoke.
        ModelerStatusHandler eH = this._modelerStatusHandlers;
        if (eH != null)
        {
            eH(modelerName, fileName, cmdResult, cmdResultLength, dataCached, source);
        }
    }

    public string ModelerName
    {
        get
        {
            return m_ModelerName;
        }
        set
        {
            m_ModelerName = value;
        }
    }
    public string ModelerIP
    {
        get
        {
            return m_ModelerIP;
        }
        set
        {
            m_ModelerIP = value;
        }
    }

    public string TempPath
    {
        get
        {
            return _tempPath;
        }
        set
        {
            _tempPath = value;
        }
    }

    public StatusNotification StatusNotify
    {
        get
        {
            return _statusNotify;
        }
        set
        {
            _statusNotify = value;
        }
    }

    public int StatusTimeoutMS
    {
        get
        {
            return _statusTimeoutMS;
        }
        set
        {
            _statusTimeoutMS = value;
        }
    }

    // Wait for the MS work to return from the status file

    public void WaitForWorkDone()
    {
        // Waits with no timeout.
        m_WorkDone.WaitOne();
    }

    public string Source
    {
        get
        {
            return m_Source;
        }
        set
        {
            m_Source = value;
        }
    }

    // static method
    //
    public static void SetDisplayUnits(string dspUnits)
	{
        // For example, "Metric" is stored as "metric". The change affects every instance, and a
        // null argument throws NullReferenceException.
        m_DisplayUnits = dspUnits.ToLower();
	}

    /// <summary>
    /// The whole body runs under mutStatus. CmdResultLength stays -1 if an exception escapes before
    /// the result is stored. Every escaping exception is an ApplicationException wrapping the
    /// cause.
    /// </summary>
    private void pvtDoStatus(string FileName, string ModelerName, string ModelerIP, ref string CmdResult, ref int CmdResultLength)
    {
        StringBuilder err = null;
        StatusFileReader sfr = null;
        StsFileStatus parseStatus;
        Stopwatch stw = null;
        Stopwatch stw_old = null;
        Exception exCaughtSoRethrow = null;
        Exception exCaughtAppLogOnly = null;
        StringBuilder sbCmdResult = null;
        int currentThread = System.Threading.Thread.CurrentThread.ManagedThreadId;
        int returnCode = 0;
        string sfilename = null;
        string spfilename = null;
        string sendxmlname = null;
        string fnametosave = null;

        try
        {
            FileInfo ft;
            StreamWriter sw;
            StringBuilder debugcmd;

            MSTrace.WriteLine(_trace, TraceEventType.Information, String.Format("MS: [{0}] pvtDoStatus for {1}, waiting on mutex, inst #{2}", Convert.ToString(currentThread), ModelerName, Convert.ToString(_inst)));
            mutStatus.WaitOne();
            MSTrace.WriteLine(_trace, TraceEventType.Information, String.Format("MS: [{0}] pvtDoStatus start, inst #{1}", Convert.ToString(currentThread), Convert.ToString(_inst)));

            err = null;
            CmdResultLength = -1;

            // Create temp file for result
            //
            try
            {
                // CreateText makes FileName exist and truncates it to empty, so a stale result is
                // never left in it. A failure is rethrown straight to the outer finally.
                ft = new FileInfo(FileName);
                if (!ft.Exists)
                    MSTrace.WriteLine(_trace, TraceEventType.Information, String.Format("MS:fil [{0}] pvtDoStatus creating (maybe) new temp file as {1}", Convert.ToString(currentThread), FileName));
                sw = (ft.CreateText());
                sw.Close();
            }
            catch (Exception ex)
            {
                exCaughtSoRethrow = ex;
                MSTrace.WriteLine(_trace, TraceEventType.Error, String.Format("MS: [{0}] ***** Exception in StatusWorker::pvtDoStatus, [{1}]", Convert.ToString(currentThread), exCaughtSoRethrow.Message));
                err = new StringBuilder();
                err.AppendFormat("Error trying to create file [{0}].  [{1}].", FileName, ex.Message);
                throw new System.ApplicationException(err.ToString(), ex);
            }

            try
            {
                stw_old = new Stopwatch();
                stw = new Stopwatch();

                sbCmdResult = new StringBuilder(200);
                sfilename = FileName.Replace('\\', '/');
                // For example, FileName "C:\Temp\abc.tmp" gives "C:/xml/spdq/abc.xml".
                spfilename = String.Format("C:/xml/spdq/{0}.xml", Path.GetFileNameWithoutExtension(FileName));


                // The spdq sequence is timed with stw_old so the MSTIMER trace can compare it with
                // the ClientGetStatusFile path timed by stw.
                if (ModelServerWinService.bDebugTclStatus)
                {
                    stw_old.Start();
                    // SPDQ interface
                    //
                    debugcmd = new StringBuilder(string.Format("set ModelerSetupPath {{{0}}}", _tempPath.Replace('\\', '/')));

                    // Set path to modeler.setup
                    Module1.doSpdqCmd(debugcmd.ToString(), sbCmdResult, sbCmdResult.Capacity);
                    // The buffer is cleared between commands so each command's output does not
                    // pile onto the previous one.
                    sbCmdResult.Remove(0, sbCmdResult.Length);

                    // Set ping timeout
                    //
                    int tmo = _statusTimeoutMS;
                    debugcmd = new StringBuilder(string.Format("setPingTimeout {0}", tmo));
                    Module1.doSpdqCmd(debugcmd.ToString(), sbCmdResult, sbCmdResult.Capacity);
                    sbCmdResult.Remove(0, sbCmdResult.Length);

                    // Set modeler (for use in following command)
                    //
                    debugcmd = new StringBuilder(string.Format("setVar currentModeler {{{0}}}", ModelerName));
                    Module1.doSpdqCmd(debugcmd.ToString(), sbCmdResult, sbCmdResult.Capacity);
                    sbCmdResult.Remove(0, sbCmdResult.Length);
                    // Reads the variable back into sbCmdResult; the check below saves XML only
                    // when this exactly equals ModelerName.
                    Module1.doSpdqCmd("set ::currentModeler", sbCmdResult, sbCmdResult.Capacity);

                    // Check with spdq to see if ModelerName is in modeler.setup.
                    //
                    Module1.doSpdqCmd("set ::debugGUI true", null, 0);
                    // only do the save status if the name matches modeler.setup.

                    if (sbCmdResult.ToString().Equals(ModelerName))
                    {
                        sbCmdResult.Remove(0, sbCmdResult.Length);
                        debugcmd = new StringBuilder(string.Format("raldeza_saveXmlStatus {{{0}}}", spfilename));
                        Module1.doSpdqCmd(debugcmd.ToString(), sbCmdResult, sbCmdResult.Capacity);
                    }
                    else
                    {
                        // A mismatch is only traced as a warning; err is not thrown, and the main
                        // status path still runs.
                        err = new StringBuilder();
                        err.AppendFormat("Modeler [{0}] not found in modeler.setup", ModelerName);
                        StringBuilder msg = new StringBuilder();
                        msg.AppendFormat("MS: [{0}] ***** Exception in pvtDoStatus, 2, [{1}], cmdresult: {2}", Convert.ToString(currentThread), err.ToString(), sbCmdResult.ToString());
                        MSTrace.WriteLine(_trace, TraceEventType.Warning, msg.ToString());
                    }
                    stw_old.Stop();
                    // turn off GUI debugging
                    Module1.doSpdqCmd("set ::debugGUI false", null, 0);
                }

                // A second "STS" temp file receives the raw status. It is deleted at the end only
                // if no exception occurs first.
                string TempFile2 = Win32Util.GetTempFileName(_tempPath, "STS");
                returnCode = 0;            // zero is success

                stw.Start();
                int tmo2 = _statusTimeoutMS;
                // A return of -1 maps to the connection error and 0 leads to parsing. Any other
                // value maps to "Unable to retrieve status."
                returnCode = Module1.ClientGetStatusFile(ModelerName, ModelerIP, tmo2, TempFile2);

                MSTrace.WriteLine(_trace, TraceEventType.Information, String.Format("MSNEW: [{0}] raw status file is [{1}]", currentThread, TempFile2));
                sbCmdResult.Remove(0, sbCmdResult.Length);
                if (returnCode == -1)
                {
                    sbCmdResult.Append("ERROR: Unable to establish connection.");
                }
                else
                {
                    if (returnCode == 0)
                    {
                        sfr = null;
                        try
                        {
                            sfr = new StatusFileReader(TempFile2);
                            sfr.ModelerRestrictList = _modelerTypes;
                            // SaveXML runs only after a successful parse, and its status replaces
                            // the parse status. ModelerNotFound and Failure become error texts,
                            // and any other status leaves the result empty.
                            parseStatus = sfr.Parse();
                            if (parseStatus == StsFileStatus.OK)
                                parseStatus = sfr.SaveXML(FileName, ModelerName, ModelerIP, m_DisplayUnits);
                            sbCmdResult.Remove(0, sbCmdResult.Length);
                            if (parseStatus == StsFileStatus.ModelerNotFound)
                                sbCmdResult.Append("ERROR: Unable to establish connection.");
                            else
                                if (parseStatus == StsFileStatus.Failure)
                                sbCmdResult.Append("ERROR: Failure to parse status file.");

                            // Stopped only on this path; on the other return codes stw is still
                            // running when its elapsed time is read below.
                            stw.Stop();
                            if (ModelServerWinService.bDebugTclStatus)
                            {
                                fnametosave = Path.GetFileNameWithoutExtension(sfilename);
                                sendxmlname = string.Format("C:\\xml\\new\\{0}.xml", fnametosave);
                                // File.Copy without overwrite throws if the target already exists.
                                // The catch below then appends the read-error text.
                                File.Copy(FileName, sendxmlname);
                                MSTrace.WriteLine(_trace, TraceEventType.Information, String.Format("MSNEW: [{0}] spdq-XML = {1}", currentThread, spfilename));
                                MSTrace.WriteLine(_trace, TraceEventType.Information, String.Format("MSNEW: [{0}] new-XML = {1}", currentThread, sendxmlname));
                        }

                        }
                        catch (Exception ex)
                        {
                            // Parse-stage exceptions are turned into result text and are not
                            // rethrown.
                            exCaughtAppLogOnly = ex;
                            MSTrace.WriteLine(_trace, TraceEventType.Error, String.Format("MS: Exception parsing status file in StatusWorker: [{0}]", exCaughtAppLogOnly.ToString()));
                            sbCmdResult.Append("ERROR: Error reading status file.");
                        }
                        finally
                        {
                            // The reader is disposed whether parsing succeeded or not.
                            if (sfr != null)
                                sfr.Dispose();
                        }

                    }
                    else
                        sbCmdResult.Append("ERROR: Unable to retrieve status.");
                }

                MSTrace.WriteLine(_trace, TraceEventType.Information, String.Format("MSNEW: [{0}] pvtDoStatus - cmdresult = {1}", currentThread, sbCmdResult.ToString()));
                var msnew = stw.ElapsedMilliseconds;
                var msold = stw_old.ElapsedMilliseconds;
                MSTrace.WriteLine(_trace, TraceEventType.Information, String.Format("MSTIMER: old = {0} ms. new = {1} ms. modeler = {2}", msold.ToString(), msnew.ToString(), ModelerName));

                CmdResult = sbCmdResult.ToString();
                CmdResultLength = sbCmdResult.Length;

                File.Delete(TempFile2);
            }
            catch (Exception ex)
            {
                // Anything else in this block is wrapped with the modeler name and rethrown, after
                // the finally has released the mutex.
                exCaughtSoRethrow = ex;
                err = new StringBuilder();
                err.AppendFormat("Exception while trying to get status for modeler {0}: {1}", ModelerName, exCaughtSoRethrow.Message);
                StringBuilder msg = new StringBuilder();
                msg.AppendFormat("MS: [{0}] ***** Exception in pvtDoStatus, 3, [{1}]", Convert.ToString(currentThread), err.ToString());
                MSTrace.WriteLine(_trace, TraceEventType.Error, msg.ToString());
                throw new System.ApplicationException(err.ToString(), exCaughtSoRethrow);
            }
        }
        finally
        {
            MSTrace.WriteLine(_trace, TraceEventType.Information, String.Format("MS: [{0}] pvtDoStatus for {1} mutex release, inst #{2}", Convert.ToString(currentThread), ModelerName, Convert.ToString(_inst)));
            mutStatus.ReleaseMutex();
        }

    }

    /// <summary>
    /// Failures in the notification target are traced and swallowed. CmdResult is passed by ref but
    /// not changed here.
    /// </summary>
    private void pvtDoNotification(string ModelerName, string FileName, ref string CmdResult, int CmdResultLength)
    {
        int currentThread = System.Threading.Thread.CurrentThread.ManagedThreadId;

        try
        {
            _statusNotify.ModelerStatus(ModelerName, FileName, CmdResult, CmdResultLength);
        }
        catch (System.Exception ex)
        {
            MSTrace.WriteLine(_trace, TraceEventType.Error, String.Format("MS: [{0}] *** Exception in StatusWorker::pvtDoNotification [{1}]", Convert.ToString(currentThread), ex.Message));
        }

    }

    /// <summary>
    /// Compares absolute paths with an ordinal, case-sensitive match, so "C:\a.txt" and "c:\A.txt"
    /// count as different.
    /// </summary>
    private bool IsSameFile(string sFile1, string sFile2)
    {
        FileInfo fi1 = new FileInfo(sFile1);
        FileInfo fi2 = new FileInfo(sFile2);
        return string.Equals(fi1.FullName, fi2.FullName);
    }

    // Copy the given TempFile into a new temp file for subsequent asynch access.
    //
    private string CopyOfTempFile(string TempFile, string sContext, string sPrefix)
    {
        int currentThread = System.Threading.Thread.CurrentThread.ManagedThreadId;
        string CopyOfTempFile = Win32Util.GetTempFileName(_tempPath, sPrefix);
        // Overwrite is true, so the copy succeeds even when the returned name already exists as a
        // file.
        File.Copy(TempFile, CopyOfTempFile, true);

        StringBuilder msg = new StringBuilder(String.Format("MS:fil [{0}] StatusWorker::CopyOfTempFile copied temp file {1} to new {2}", Convert.ToString(currentThread), TempFile, CopyOfTempFile));

        msg.AppendFormat(" [{0}]", sContext);       // caller context

        MSTrace.WriteLine(_trace, TraceEventType.Information, msg.ToString());

        return CopyOfTempFile;
    }

    /// <summary>
    /// Only the disposing=true path does work; there are no unmanaged resources.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            DisposeInstance();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

}
