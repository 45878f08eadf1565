/*
 * Checks the library's business objects against the database as the seeded administrator: login,
 * users and groups, jobs with their files, stale saves, status collection and the schedule shift,
 * admin settings and saved filters. The constructor turns the database on and logs in. Dispose
 * logs out and turns it off again, because UseDB is static and the calendar tests expect it off.
 * Jobs come from NewJob, which saves them through the JobMgr singleton. Status tests write a
 * status DataSet to a file and hand it to StatusCollector.
 */
using System;
using System.IO;
using System.Linq;
using OBDAVIA.Library;
using OBDAVIA.Library.Data;
using OBDAVIA.Library.Security;
using Xunit;

namespace Tests.OBDAVIALibrary
{
    /// <summary>
    /// Jobs through OBDAVIALibrary's own classes against the database: the SQL Server stand-in
    /// (stubs/SqlServer) over MariaDB, named by the "OBDAVIA" connection string. Logged in as the
    /// administrator the schema seeds.
    /// </summary>
    [Trait("Needs", "Database")]
    public class DatabaseTests : IDisposable
    {
        public DatabaseTests()
        {
            Database.UseDB = true;
            // Login returns false on bad credentials; asserting on it stops the test here and not
            // in some later call.
            Assert.True(OBDAVIAPrincipal.Login("admin", "obdavia-admin"));
            Tests.OBDAVIAUI.Fixtures.ForgetJobs();
        }

        public void Dispose()
        {
            OBDAVIAPrincipal.Logout();
            Database.UseDB = false;
        }

        static string Tag() => Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// Returns the job after SaveJobs, so its JobID and JobFileID are those of the saved row.
        /// Each job is on P1, of type Build, and runs from 09:00 to 11:00 tomorrow.
        /// </summary>
        static Job NewJob(string name, JobFile file = null)
        {
            JobList jobs = JobMgr.Instance.Jobs;
            Job job = JobMgr.Instance.AddJob();
            job.Name = name;
            job.ModelerName = "P1";
            job.Type = "Build";
            job.JobFile = file;
            job.StartTime = DateTime.Today.AddDays(1).AddHours(9);
            job.EndTime = job.StartTime.AddHours(2);
            JobMgr.Instance.SaveJobs();
            return job;
        }

        [Fact]
        public void SeededAdministratorLogsInAndAWrongPasswordIsRefused()
        {
            // The current principal's identity carries the full name and the roles stored for
            // admin.
            Assert.Equal("Administrator", ((OBDAVIAIdentity)Csla.ApplicationContext.User.Identity).FullName);
            Assert.True(Csla.ApplicationContext.User.IsInRole("Administrator"));

            OBDAVIAPrincipal.Logout();
            // The password differs from the right one only in one capital letter, so the
            // comparison is case-sensitive.
            Assert.False(OBDAVIAPrincipal.Login("admin", "obdavia-Admin"));
            // A refused login leaves an unauthenticated identity, not the previous user.
            Assert.False(Csla.ApplicationContext.User.Identity.IsAuthenticated);
        }

        [Fact]
        public void NewUserJoinsTheDefaultGroupAndIsAddedToAnother()
        {
            string tag = Tag();
            int userID = Tests.OBDAVIAUI.Fixtures.SaveNewUser("ann" + tag, "Ann").Cast<UserInfo>().Single(u => u.Username == "ann" + tag).UserID;

            UserGroupMgr groups = UserGroupMgr.Instance;
            groups.GetUserGroups(true).AddUserGroup().UserGroupName = "Night " + tag;
            groups.SaveUserGroups();
            int groupID = groups.GetUserGroups(true).Cast<UserGroup>().Single(g => g.UserGroupName == "Night " + tag).UserGroupID;
            // Unlike the group test in the other class, no membership is deleted first.
            groups.AddUserGroupMembership(userID, groupID);

            Assert.Contains(UserList.GetUsersInGroup(groupID).Cast<UserInfo>(), u => u.UserID == userID);
            // Membership in group 1 is kept, so the user is now in two groups.
            Assert.Contains(UserList.GetUsersInGroup(1).Cast<UserInfo>(), u => u.UserID == userID);
        }

        [Fact]
        public void ScheduledJobWithItsFileIsSavedRepeatedAndDeleted()
        {
            string name = "Bracket " + Tag(), cmb = Path.Combine(Path.GetTempPath(), name + ".cmb");
            // A minimal job file of key lines with brace values. timeEstimate 5400 seconds reads
            // back as a 90-minute BuildTime, numLayers as 120, and MaxY as 6.0, the fifth
            // bounding-box number.
            File.WriteAllText(cmb, "majorVersion 9\npackString {0002}\ncomment {bracket}\nmachineType {kona}\n" +
                "partMaterial {ABSplus}\ntimeEstimate 5400\nnumLayers 120\nboundingBox {1 2 0 4 6 1.2}\n");
            // The file is parsed into a JobFile and then deleted, so everything after this comes
            // from the parsed object and the database.
            JobFile file = CmbUtils.GetCmbJobFile(cmb, out int err);
            File.Delete(cmb);
            // Attaching the file's own info gives the single associated entry, named after the
            // job, that is checked below.
            file.AssociatedCmbFileInfoList.Add(CmbUtils.GetCmbInfo(file));
            Job job = NewJob(name, file);

            Job stored = Job.GetJobFromID(job.JobID);
            Assert.Equal(name, stored.Name);
            Assert.Equal(TimeSpan.FromHours(2), stored.Duration);
            // A job that has just been saved reads back with the status Scheduled.
            Assert.Equal("Scheduled", stored.Status);
            Assert.Equal(job.JobFileID, stored.JobFile.JobFileID);
            Assert.Equal(("kona", "ABSplus", 120, 6.0), (stored.JobFile.MachineType, stored.PartMaterial, stored.JobFile.NumberOfLayers, stored.JobFile.MaxY));
            Assert.Equal(TimeSpan.FromMinutes(90), stored.JobFile.BuildTime);
            Assert.Equal(name, stored.JobFile.AssociatedCmbFileInfoList.Cast<CmbFileInfo>().Single().Name);

            // a repeat takes the same file (ScheduleView)
            Job repeat = NewJob(name, stored.JobFile);
            // A second job on the same JobFile gets a new JobID but shares the JobFileID.
            Assert.NotEqual(job.JobID, repeat.JobID);
            Assert.Equal(job.JobFileID, Job.GetJobFromID(repeat.JobID).JobFileID);

            // Remove returns true when the job was in the manager's list; the deletion reaches the
            // database on SaveJobs.
            Assert.True(JobMgr.Instance.Jobs.Remove(repeat));
            JobMgr.Instance.SaveJobs();
            // A deleted job is left out of the list query, yet fetching it by ID still returns it
            // with Deleted set.
            Assert.DoesNotContain(JobList.GetJobs(false, DateTime.Today).Cast<Job>(), j => j.JobID == repeat.JobID);
            Assert.True(Job.GetJobFromID(repeat.JobID).Deleted);
        }

        [Fact]
        public void SavingAJobChangedElsewhereSinceItWasReadIsRefused()
        {
            Job job = NewJob("Stale " + Tag());
            // A second list read from the database holds its own copy of the same job, read before
            // the first save.
            JobList other = JobList.GetJobs(false, DateTime.Today);
            Job otherCopy = other.Cast<Job>().Single(j => j.JobID == job.JobID);

            job.Note = "first";
            JobMgr.Instance.SaveJobs();
            otherCopy.Note = "second";

            // The save through the older copy throws, and the stored note stays 'first'.
            Assert.ThrowsAny<Exception>(() => other.Save());
            Assert.Equal("first", Job.GetJobFromID(job.JobID).Note);
        }

        [Fact]
        public void CartridgesOfAPrinterBuildingAJobAreRecordedAsUsedByIt()
        {
            Job job = NewJob("Cartridges " + Tag());
            // The serial includes the job ID, so each run's cartridge is distinct.
            string serial = "SN" + job.JobID;
            var status = new SafeModelerStatus();
            status.ExtractedStatus.Rows.Add(status.ExtractedStatus.NewRow().Also(r => { r["currentModeler"] = "P1"; r["modelerState"] = "Building"; }));
            status.General.Rows.Add(status.General.NewRow().Also(r => { r["modelerType"] = "dimension"; r["modelerStatus"] = "Building"; }));
            // The current job's name ends in the __!OBDAVIA marker and the job ID, the same form
            // the download test finds in the printer queue; the material recorded below is tied to
            // this job.
            status.MachineStatusCurrentJob.Rows.Add(status.MachineStatusCurrentJob.NewRow().Also(r => { r["jobName"] = job.Name + "__!OBDAVIA" + job.JobID; r["owner"] = "admin"; }));
            // The Cassettes row is added first, and the Cassette row copies its Cassettes_Id to
            // link child to parent.
            var cassettes = status.Cassettes.NewRow();
            status.Cassettes.Rows.Add(cassettes);
            status.Cassette.Rows.Add(status.Cassette.NewRow().Also(r =>
            {
                r["Cassettes_Id"] = cassettes["Cassettes_Id"]; r["name"] = "ABSplus"; r["status"] = "active";
                r["serialNumber"] = serial; r["mfgLot"] = "L7"; r["mfgDate"] = new DateTime(2024, 1, 2); r["remainingMatl"] = 40f;
            }));
            string file = Path.GetTempFileName();
            status.WriteXml(file);

            StatusCollector.Instance.CollectModelerStatus("P1", file, "test");

            // Exactly one material record is expected for the job, and it carries the cartridge's
            // serial, type and lot.
            JobMaterial used = JobMaterialList.GetJobMaterialForJob(job.JobID).Cast<JobMaterial>().Single();
            Assert.Equal(serial, used.MaterialSerialNumber);
            Assert.Equal("ABSplus", used.MaterialType);
            Assert.Equal("L7", used.MaterialLotNumber);
        }

        [Fact]
        public void CollectedStatusIsStoredAndReadBackWithItsHistory()
        {
            string name = "H" + Tag();
            var status = new SafeModelerStatus();
            status.ExtractedStatus.Rows.Add(status.ExtractedStatus.NewRow().Also(r => { r["currentModeler"] = name; r["modelerState"] = "Idle"; }));
            status.General.Rows.Add(status.General.NewRow().Also(r => { r["modelerType"] = "dimension"; r["modelerStatus"] = "Idle"; }));
            string file = Path.GetTempFileName();
            status.WriteXml(file);
            StatusCollector.Instance.CollectModelerStatus(name, file, "test");

            // The Modeler is built by hand with the collected name, and GetUpdatedModelerStatus
            // fills it from what was stored.
            var modeler = new Modeler(name, "dimension", "127.0.0.1", "", "");
            ModelerMgr.Instance.GetUpdatedModelerStatus(modeler);

            // Disconnected false, the Idle state and a single history entry show that the one
            // collected status reached the modeler.
            Assert.False(modeler.Disconnected);
            Assert.Equal("Idle", modeler.Status);
            Assert.Equal("Idle", modeler.ModelerHistory.Cast<ModelerHistory>().Single().Status);
        }

        [Fact]
        public void JobScheduledLaterThanAReservationEndsKeepsItsStart()
        {
            string name = "R" + Tag();
            JobList jobs = JobMgr.Instance.Jobs;
            Job block = JobMgr.Instance.AddJob(), job = JobMgr.Instance.AddJob();
            (block.Name, block.ModelerName, block.Type) = ("Block " + Tag(), name, "Reservation");
            (job.Name, job.ModelerName, job.Type) = ("After " + Tag(), name, "Build");
            // The reservation starts at the current hour today and lasts two hours; the build
            // starts three hours after it ends.
            block.StartTime = DateTime.Today.AddHours(DateTime.Now.Hour);
            block.EndTime = block.StartTime.AddHours(2);
            job.StartTime = block.EndTime.AddHours(3);
            job.EndTime = job.StartTime.AddHours(1);
            JobMgr.Instance.SaveJobs();
            var status = new SafeModelerStatus();
            status.ExtractedStatus.Rows.Add(status.ExtractedStatus.NewRow().Also(r => { r["currentModeler"] = name; r["modelerState"] = "Idle"; }));
            status.General.Rows.Add(status.General.NewRow().Also(r => { r["modelerType"] = "dimension"; r["modelerStatus"] = "Idle"; }));

            // ShiftSchedule returns true here, and the build job, three hours clear of the
            // reservation, keeps its start.
            Assert.True(StatusCollector.Instance.ShiftSchedule(name, status, false));

            // job.StartTime is the value set in memory before the save, compared with the stored
            // one.
            Assert.Equal(job.StartTime, Job.GetJobFromID(job.JobID).StartTime);
        }

        [Fact]
        public void AdminSettingsAreSavedAndReadBack()
        {
            AdminSettings settings = AdminSettings.GetAdminSettings(false);
            // Cloned so that the comparison uses the value as first read, even if Save updates the
            // object's array in place.
            byte[] read = (byte[])settings.AdminSettingsLastModified.Clone();
            var was = (settings.FileStore, settings.MinutesBeforeDownload, settings.AutoDownload);
            settings.FileStore = Path.Combine(Path.GetTempPath(), "obdavia-filestore");
            // Adding 5 and inverting the flag make each field differ from what was stored.
            settings.MinutesBeforeDownload = settings.MinutesBeforeDownload + 5;
            settings.AutoDownload = !settings.AutoDownload;
            settings.Save();

            AdminSettings stored = AdminSettings.GetAdminSettings(false);
            Assert.Equal((settings.FileStore, settings.MinutesBeforeDownload, settings.AutoDownload), (stored.FileStore, stored.MinutesBeforeDownload, stored.AutoDownload));
            // Saving changes the stored last-modified bytes.
            Assert.NotEqual(read, stored.AdminSettingsLastModified);

            // the settings are the database's, shared with the other tests: put back
            (stored.FileStore, stored.MinutesBeforeDownload, stored.AutoDownload) = was;
            // Restored through stored, the copy read after the save, and not through settings.
            stored.Save();
        }

        [Fact]
        public void SavedFilterIsKeptForItsOwnerUntilDeleted()
        {
            string name = "Mine " + Tag();
            SavedFilterMgr filters = SavedFilterMgr.Instance;
            filters.GetSavedFilters(true);
            filters.AddSavedFilter(name, "ModelerName = 'P1'");
            filters.SaveSavedFilters();

            SavedFilter stored = filters.GetSavedFilters(true).Cast<SavedFilter>().Single(f => f.FilterName == name);
            Assert.Equal("ModelerName = 'P1'", stored.FilterString);
            // The identity's Name holds the numeric user ID, and the filter is stored under that
            // ID.
            Assert.Equal(int.Parse(Csla.ApplicationContext.User.Identity.Name), stored.UserID);

            filters.DeleteSavedFilter(stored);
            filters.SaveSavedFilters();
            // The deletion reaches the database only on the following save.
            Assert.Null(filters.GetSavedFilters(true).Cast<SavedFilter>().FirstOrDefault(f => f.FilterName == name));
        }
    }
}
