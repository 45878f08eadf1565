/*
 * Stops the service's background work and cleans up after it. StartStatusDLL and StopStatusDLL
 * forward to OnStart and OnStop. OnStop first shuts down the UPnP thread: it waits up to one
 * second for the thread, forces it to end if needed, and closes its handle. When there is no UPnP
 * thread, it only deletes the UPnP critical section. It then takes StatusWorker.mutStatus, the
 * mutex that every status request holds, so spdq shutdown and temp-file cleanup run only after any
 * request in progress has finished.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;
using ModelServerTypes;

namespace ModelServer
{
    public partial class ModelServerWinService : IDisposable
    {
        /// <summary>
        /// Values compared against the result of Module1.WaitForSingleObject; they match the Win32
        /// wait-result codes.
        /// </summary>
        private const uint WaitObject0 = 0;
        private const uint WaitAbandoned = 0x80;
        private const uint WaitTimeout = 0x102;
        private const uint WaitFailed = 0xFFFFFFFF;

        private Container components = null;

        public static ModelServerIO msio = null;
        /// <summary>
        /// When true, OnStop also tells spdq to clean up and exit, and StatusWorker also runs the
        /// spdq command sequence on every request.
        /// </summary>
        public static bool bDebugTclStatus = false;

        //
        // UPnP
        //
        private unsafe void* _upnpHandle;
        /// <summary>
        /// Together with a non-null _upnpHandle, this chooses between the thread-shutdown branch
        /// and the critical-section branch in OnStop.
        /// </summary>
        private bool _bUpnpEnabled;


        public void StartStatusDLL(string appName)
        {
            OnStart(appName);
        }
        public void StopStatusDLL()
        {
            OnStop();
        }

        protected unsafe void OnStop()
        {
            UInt32 rv;
            Exception ex = null;
            System.Diagnostics.Debug.WriteLine("MS: * ModelServer stopping service");

            if (_bUpnpEnabled && _upnpHandle != null)
            {
                Module1.StopUPnP();

                // The stop request is only a signal, so the code waits here for the thread handle
                // to become signaled.
                rv = Module1.WaitForSingleObject(_upnpHandle, 1000);    // 1-second timeout
                switch (rv)
                {
                    case WaitObject0:
                        System.Diagnostics.Debug.WriteLine("MS: *UPNP Thread successfully stopped");
                        break;
                    // An abandoned, timed-out or failed wait all lead to forced termination with
                    // exit code uint.MaxValue. Any other value falls to default and does nothing,
                    // but the handle is still closed below.
                    case WaitAbandoned:
                    case WaitTimeout:
                    case WaitFailed:
                        System.Diagnostics.Debug.WriteLine("MS *UPNP thread did not stop. Terminate the thread.");
                        Module1.TerminateThread(_upnpHandle, uint.MaxValue);
                        break;
                    default:
                        break;
                }
                Module1.CloseHandle(_upnpHandle);    // dangling pointer. use of _upnpHandle after OnStop will probably crash
            }
            else
                Module1.DeleteUPnPCriticalSection();


            try
            {
                // Taken inside the try so the finally always pairs it with ReleaseMutex.
                StatusWorker.mutStatus.WaitOne();

                if (bDebugTclStatus)
                {
                    Module1.doSpdqCmd("cleanupTempDir", null, 0);
                    Module1.doSpdqCmd("cleanupTempFiles", null, 0);
                    Module1.spdqExit();
                }

                Status.CleanUpOldTempFiles(Status.CleanupType.StoppedProcesses);    // clean up stale ModelServer .xml and .ms6 files in temp directory
                Status.CleanUpOldTempFiles(Status.CleanupType.ThisProcess);         // delete temp files from this process
                Status.CleanUpOrphanedTempFiles();      // in case any async instances were abandoned
            }
            catch (Exception ex2)
            {
                // The exception is only written to debug output. OnStop does not rethrow, so a
                // failed cleanup does not stop the shutdown.
                ex = ex2;
                Debug.WriteLine(String.Format("MS: *** Error in ModelServerWinService OnStop: [{0}]", ex.Message));
            }
            finally
            {
                StatusWorker.mutStatus.ReleaseMutex();
            }
        }
        private void InitializeComponent()
        {
        }

        #region IDisposable Support
        /// <summary>
        /// Only managed components are released; there is no unmanaged work for the disposing=false
        /// path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) components.Dispose();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
