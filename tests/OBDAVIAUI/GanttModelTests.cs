/*
 * Builds the schedule chart's gantt model from the two printers set up by Fixtures (G1, G2) and
 * from jobs saved to the database under the logged-in administrator. The constructor sets up the
 * printers and logs in, and Dispose logs out and restores ENGINE_PRINTERS. Within a fact the order
 * matters: jobs are saved through JobMgr, then UpdateModelers builds the printer rows and
 * UpdateJobs builds the bars, which Bars reads as a fresh array each time. The second fact checks
 * ScheduleMgr's free-slot search against a saved reservation.
 */
using System;
using System.Linq;
using ILOG.Views.Gantt.Data;
using OBDAVIA.Library;
using OBDAVIA.UI.ILog;
using Xunit;

namespace Tests.OBDAVIAUI
{
    /// <summary>
    /// The gantt-model layer behind the schedule view (it needs no gantt licence): rows for the
    /// printers of ModelerMgr, bars for the jobs of JobMgr (the database stand-in must be
    /// running) and for what the printer's status has in its queue.
    /// </summary>
    [Trait("Needs", "Database")]
    public class GanttModelTests : IDisposable
    {
        public GanttModelTests()
        {
            Fixtures.Printers("G1 hana", "G2 hana");
            Fixtures.LogIn();
        }

        public void Dispose() => Fixtures.LogOut();

        /// <summary>
        /// ToArray takes a snapshot, so each call reflects the model after the latest update.
        /// </summary>
        static IActivity[] Bars() => GanttModelMgr.Instance.GanttModel.Activities.Cast<IActivity>().ToArray();

        [Fact]
        public void JobsBecomeBarsOnTheirPrinterRowAndQueuedJobsShowTheQueueTimes()
        {
            // Reading Jobs loads the list before a job is added to it.
            JobList jobs = JobMgr.Instance.Jobs;
            Job job = JobMgr.Instance.AddJob();
            job.Name = "Housing " + Guid.NewGuid().ToString("N").Substring(0, 6);
            job.ModelerName = "G1";
            job.Type = "Scheduled Job";
            job.StartTime = DateTime.Today.AddDays(2).AddHours(8);
            job.EndTime = job.StartTime.AddHours(2);
            JobMgr.Instance.SaveJobs();

            GanttModelMgr.Instance.UpdateModelers();
            ModelerResource g1 = GanttModelMgr.Instance.GetModelerResource("G1");
            Assert.NotNull(GanttModelMgr.Instance.GetModelerResource("G2"));
            JobActivity bar = Bars().OfType<JobActivity>().Single(a => a.Job.JobID == job.JobID);
            Assert.IsType<JobActivity>(bar);
            // The bar has exactly one reservation, and its resource is the very row object built
            // for G1.
            Assert.Same(g1, bar.Reservations.Cast<IReservation>().Single().Resource);
            Assert.Equal(job.StartTime, bar.StartTime);
            Assert.Equal(job.EndTime, bar.EndTime);

            // downloaded, and in the printer's queue: a queued bar with the queue's build time
            DateTime submitted = new DateTime(2024, 6, 10, 9, 0, 0);
            // A status whose queue holds one item with the job's own name, given to G1 in place of
            // a collected status.
            SafeModelerStatus status = new SafeModelerStatus();
            var queue = status.Queue.NewRow();
            status.Queue.Rows.Add(queue);
            var item = status.QueueItem.NewRow();
            item["Queue_Id"] = queue["Queue_Id"];
            item["jobName"] = job.Name; item["owner"] = "admin"; item["estimatedBuildTime"] = "2:00";
            item["submitTime"] = submitted;
            status.QueueItem.Rows.Add(item);
            Modeler printer = ModelerMgr.Instance.GetModeler("G1");
            printer.ModelerStatus = status;
            // The job is tied to the queue item by the ticks of its submit time, and InQueue makes
            // UpdateJobs draw it as a QueueActivity.
            job.QueueID = submitted.Ticks.ToString();
            job.DownloadState = Job.DownloadStates.InQueue;

            GanttModelMgr.Instance.UpdateJobs();
            QueueActivity queued = Bars().OfType<QueueActivity>().Single(a => a.Job.JobID == job.JobID);
            // The queued bar shows the queue item's estimated build time, "2:00", as its time
            // remaining, and its reservation can't be edited.
            Assert.Equal("2:00", queued.TimeRemaining);
            Assert.False(GanttModelMgr.Instance.CanEditReservation(queued.Reservations.Cast<IReservation>().Single()));

            // out of the job list: off the chart
            Assert.True(JobMgr.Instance.Jobs.Remove(job));
            JobMgr.Instance.SaveJobs();
            GanttModelMgr.Instance.UpdateJobs();
            Assert.DoesNotContain(Bars().OfType<JobActivity>(), a => a.Job.JobID == job.JobID);
        }

        [Fact]
        public void NextAvailableStartSkipsThePrintersJobs()
        {
            JobList jobs = JobMgr.Instance.Jobs;
            Job job = JobMgr.Instance.AddJob();
            job.Name = "Clip";
            job.ModelerName = "G2";
            job.Type = "Reservation";
            job.StartTime = DateTime.Today.AddDays(3).AddHours(9);
            job.EndTime = job.StartTime.AddHours(4);
            JobMgr.Instance.SaveJobs();
            Modeler g2 = ModelerMgr.Instance.GetModeler("G2");

            // The reservation runs 09:00 to 13:00 on G2. Asking from 10:00 yields 13:00, its end;
            // asking from 14:00, after it, yields 14:00 unchanged; G1 has no jobs, so 10:00 is
            // returned as is.
            Assert.Equal(job.EndTime, ScheduleMgr.GetNextAvailableStartTime(g2, job.StartTime.AddHours(1), null, false));
            Assert.Equal(job.EndTime.AddHours(1), ScheduleMgr.GetNextAvailableStartTime(g2, job.EndTime.AddHours(1), null, false));
            Assert.Equal(job.StartTime.AddHours(1), ScheduleMgr.GetNextAvailableStartTime(ModelerMgr.Instance.GetModeler("G1"), job.StartTime.AddHours(1), null, false));
        }
    }
}
