using System;
using System.IO;
using OBDAVIA.Library;
using Tests.OBDAVIAUI;
using Xunit;

namespace Tests.OBDAVIALibrary
{
    /// <summary>
    /// Downloading a scheduled job to a printer (JobDownloadMgr): the engine stand-in's simulated
    /// printers (Fixtures.Printers) and the database with the administrator logged in.
    /// </summary>
    [Trait("Needs", "Database")]
    public class JobDownloadTests : IDisposable
    {
        readonly string printers;

        public JobDownloadTests()
        {
            Fixtures.Printers("D1 hana", "D2 hana");
            printers = Environment.GetEnvironmentVariable("ENGINE_PRINTERS");
            Fixtures.LogIn();
        }

        public void Dispose() => Fixtures.LogOut();

        /// <summary>A job scheduled on the printer, its .cmb uploaded to the file store (a temp
        /// folder), read back from the database (the download marks the copy it is given, not
        /// JobMgr's list).</summary>
        internal static Job Scheduled(string modeler)
        {
            AdminCache.AdminSettings.FileStore = Path.Combine(Path.GetTempPath(), "obdavia-filestore");
            string cmb = Fixtures.Cmb("hana", TimeSpan.FromHours(1));
            Assert.NotNull(JobMgr.Instance.Jobs);   // loaded before a job is added, as the screens do
            Job job = JobMgr.Instance.AddJob();
            job.Name = "Gear " + Guid.NewGuid().ToString("N").Substring(0, 6);
            job.ModelerName = modeler;
            job.Type = "Build";
            job.JobFile = CmbUtils.GetCmbJobFile(cmb, out int err);
            job.StartTime = DateTime.Today.AddDays(1).AddHours(9);
            job.EndTime = job.StartTime.AddHours(1);
            JobMgr.Instance.SaveJobs();
            File.Copy(cmb, job.JobFile.GetUploadedFilename(true));
            return Job.GetJobFromID(job.JobID);
        }

        [Fact]
        public void ScheduledJobLandsInThePrintersQueueAndIsMarkedDownloaded()
        {
            Job job = Scheduled("D1");

            JobDownloadMgr.Instance.DownloadJob(job);

            string queue = File.ReadAllText(Path.Combine(printers, "D1", "queue"));
            Assert.Contains(job.Name.Replace(' ', '_') + "__!OBDAVIA" + job.JobID, queue);
            Job stored = Job.GetJobFromID(job.JobID);
            Assert.Equal((Job.DownloadStates.Downloaded, "Queued"), (stored.DownloadState, stored.Status));
        }

        [Fact]
        public void JobForAPrinterThatDoesNotAnswerIsMarkedFailed()
        {
            Job job = Scheduled("D2");
            Directory.Delete(Path.Combine(printers, "D2"), true);

            JobDownloadMgr.Instance.DownloadJob(job);

            Assert.Equal(Job.DownloadStates.FailedToDownload, job.DownloadState);
            Assert.Equal(Job.DownloadStates.FailedToDownload, Job.GetJobFromID(job.JobID).DownloadState);
        }
    }
}
