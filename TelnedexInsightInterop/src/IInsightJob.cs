/*
 * Drives a print job through its steps: load an STL, slice, add supports, build the toolpath, save
 * to a CMB file and send it to a modeler, with matching delete and close calls. Most steps come as
 * a blocking call and an Async twin, and each such twin has a *Completed event. Progress arrives
 * through the two ProgressChanged events, while IsBusy and CancelAsync serve the asynchronous
 * forms.
 */
using System;
using System.Net;
using Telnedex.Insight;

namespace Telnedex.Insight.Interop
{
    public interface IInsightJob
    {
        // Events
        event EventHandler<DoSliceCompletedEventArgs> DoSliceCompleted;
        event EventHandler<DoSupportsCompletedEventArgs> DoSupportsCompleted;
        event EventHandler<DoToolpathCompletedEventArgs> DoToolpathCompleted;
        event EventHandler<SaveJobToCMBCompletedEventArgs> SaveJobToCMBCompleted;
        event EventHandler<SendCMBCompletedEventArgs> SendCMBCompleted;
        event EventHandler<SendUPGCompletedEventArgs> SendUPGCompleted;
        event EventHandler<LoadJobCompletedEventArgs> LoadJobCompleted;
        event EventHandler<InsightProgressChangedEventArgs> InsightProgressChanged;
        event EventHandler<AdminProgressChangedEventArgs> AdminProgressChanged;

        // Methods
        bool IsBusy();

        void CancelAsync();
        void CleanupScratchFiles();
        void CloseJob();
        void DefaultJob();

        void DeleteSlices();
        void DeleteSupports();
        void DeleteToolpath();

        void DoSlice();
        void DoSliceAsync();

        void DoSupports();
        void DoSupportsAsync();

        void DoToolpath();
        void DoToolpathAsync();

        void LoadJob(string pathToSTL);
        void LoadJobAsync(string pathToSTL);

        void SaveJobToCMB(string pathToCMB);
        void SaveJobToCMBAsync(string pathToCMB);

        void SendCMB(IPAddress ip, string cmbFilename, string packName);
        void SendCMBAsync(IPAddress ip, string cmbFilename, string packName);

        void SendUPGAsync(IPAddress ip, string modelerName, string cmbFilename);

        /// <summary>
        /// Unlike the other Async methods, this one has no matching Completed event in this
        /// interface.
        /// </summary>
        void GetConfigFilesAsync(string modelerName, string savePath);

        string GetAdminPassword(string modelerName);
        string GetUpdatePassword();
    }
}
