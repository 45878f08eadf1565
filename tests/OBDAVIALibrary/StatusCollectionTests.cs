/*
 * Feeds StatusCollector XML status files built in a SafeModelerStatus dataset for printer S7 and
 * checks their effects. Status goes into the history handed out by ModelerStatusCollectedEvent,
 * and queue items become unscheduled jobs in JobMgr's list. StatusCollector and JobMgr are
 * singletons, so the event handler is removed in finally, and the repeated collection checks that
 * a job already in the list is not added twice. The other facts check the printer-type reading
 * through ENGINE_PRINTERS and that a failed test notification reports its error to the caller.
 */
using System;
using System.IO;
using System.Linq;
using OBDAVIA.Library;
using OBDAVIA.Library.Data;
using Xunit;

namespace Tests.OBDAVIALibrary
{
    /// <summary>
    /// A printer's status file collected without the database: the status goes into the
    /// printer's history and its queue into the jobs JobMgr holds. Also the status service's test
    /// notification, sent through ModelerMgr.
    /// </summary>
    public class StatusCollectionTests
    {
        public StatusCollectionTests() { Database.UseDB = false; }

        /// <summary>
        /// Builds one ExtractedStatus row and one General row in the given state, one Queue row,
        /// and one QueueItem per job name linked to that queue by Queue_Id. Everything is written
        /// as XML to a new temp file, whose path is returned.
        /// </summary>
        static string StatusFile(string state, params string[] queuedJobs)
        {
            var status = new SafeModelerStatus();
            // Also fills the new row and hands it back, so each row is filled and added in one
            // statement.
            status.ExtractedStatus.Rows.Add(status.ExtractedStatus.NewRow().Also(r => { r["currentModeler"] = "S7"; r["modelerState"] = state; }));
            status.General.Rows.Add(status.General.NewRow().Also(r => { r["modelerType"] = "uprint"; r["modelerStatus"] = state; }));
            var queue = status.Tables["Queue"].NewRow();
            status.Tables["Queue"].Rows.Add(queue);
            DateTime submitted = new DateTime(2024, 6, 10, 9, 0, 0);
            foreach (string job in queuedJobs)
            {
                var item = status.QueueItem.NewRow();
                item["Queue_Id"] = queue["Queue_Id"];
                item["jobName"] = job; item["owner"] = "ann"; item["estimatedBuildTime"] = "1:30";
                // Each item is submitted one minute after the previous one, starting at 09:01, so
                // no two items share a submit time.
                item["submitTime"] = submitted = submitted.AddMinutes(1);
                status.QueueItem.Rows.Add(item);
            }
            string file = Path.GetTempFileName();
            status.WriteXml(file);
            return file;
        }

        [Fact]
        public void CollectedStatusIsLoggedInHistoryAndItsQueueBecomesUnscheduledJobs()
        {
            ModelerHistoryList histories = null;
            // The handler keeps the history list from the latest collection, so after the later
            // calls it holds the newer entries.
            ModelerStatusEventHandeler collected = (s, e) => histories = e.ModelerHistory;
            StatusCollector.Instance.ModelerStatusCollectedEvent += collected;
            try
            {
                string file = StatusFile("Idle", "Bracket");
                StatusCollector.Instance.CollectModelerStatus("S7", file, "test");

                // The collector deletes the status file once it has read it.
                Assert.False(File.Exists(file));
                Assert.Equal("Idle", histories.Single().Status);
                Job queued = JobMgr.Instance.Jobs.Single(j => j.ModelerName == "S7" && j.Name == "Bracket");
                Assert.Equal("Unscheduled Job", queued.Type);
                Assert.Equal(Job.DownloadStates.InQueue, queued.DownloadState);
                // The estimatedBuildTime "1:30" becomes a duration of 90 minutes.
                Assert.Equal(TimeSpan.FromMinutes(90), queued.Duration);

                // the same queue again: no second job; the printer went away: the history moves on
                StatusCollector.Instance.CollectModelerStatus("S7", StatusFile("Idle", "Bracket"), "test");
                Assert.Single(JobMgr.Instance.Jobs, j => j.Name == "Bracket");
                // An empty temp file stands for a printer that gave no status; the fact expects
                // the history to record "Disconnected".
                StatusCollector.Instance.CollectModelerStatus("S7", Path.GetTempFileName(), "test");
                Assert.Equal("Disconnected", histories.Last().Status);
            }
            finally
            {
                StatusCollector.Instance.ModelerStatusCollectedEvent -= collected;
            }
        }

        [Fact]
        public void PrinterReportingTheTclassTypeIsReadAsTitanti()
        {
            // The fact points ENGINE_PRINTERS at its own folder, so the previous value is saved
            // and restored in finally.
            string was = Environment.GetEnvironmentVariable("ENGINE_PRINTERS");
            string printers = Path.Combine(Path.GetTempPath(), "obdavia-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(printers, "T1"));
            // The same printer file layout Fixtures.Printers writes: type, ip and modelerStatus
            // lines.
            File.WriteAllText(Path.Combine(printers, "T1", "printer"), "type tclass\nip 127.0.0.1\nmodelerStatus Idle\n");
            Environment.SetEnvironmentVariable("ENGINE_PRINTERS", printers);
            try
            {
                Assert.Equal("titanti", ModelerUtils.GetTypeFromModeler(new Modeler("T1", "tclass", "127.0.0.1", "", "")));
            }
            finally
            {
                Environment.SetEnvironmentVariable("ENGINE_PRINTERS", was);
            }
        }

        [Fact]
        public void FailedTestNotificationGivesTheCallerItsError()
        {
            var settings = new global::commonnet.StatusNotifySettings { SMTPServer = "127.0.0.1", FromEmail = "printers", Enabled = true };
            settings.EMailRecipients.Add("ops@example.com", "true");
            // ModelServerMgr's status object is shared, so the old one is put back in finally
            // before anything is asserted.
            var was = ModelServerMgr.Instance.IStatus;
            new global::ModelServer.ModelServerWinService().StartStatusDLL("OBDAVIALibraryTests");
            using (var status = new global::ModelServer.Status(Path.GetTempPath()))
            {
                ModelServerMgr.Instance.IStatus = status;
                string error = "";
                try { ModelerMgr.Instance.TestNotify("Test subject", "Hello", settings, ref error); }
                finally { ModelServerMgr.Instance.IStatus = was; }
                Assert.NotEqual("", error);
            }
        }
    }

    /// <summary>
    /// Lets a DataRow be filled through a lambda and returned, so NewRow, fill and Rows.Add fit in
    /// one expression.
    /// </summary>
    static class RowExtensions
    {
        public static System.Data.DataRow Also(this System.Data.DataRow row, Action<System.Data.DataRow> set) { set(row); return row; }
    }
}
