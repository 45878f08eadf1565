/*
 * Writes data through the library's managers against the database, reads it back through a fresh
 * query and asserts on the stored copy. Names and serials carry an eight-character GUID tag, so
 * rows left by earlier runs never match the Single and DoesNotContain queries. The admin settings
 * row is shared, so the calendar test saves the earlier calendar back afterwards. The constructor
 * logs in before each test and Dispose logs out after it.
 */
using System;
using System.IO;
using System.Linq;
using ILOG.Views.Gantt;
using OBDAVIA.Library;
using Tests.OBDAVIAUI;
using Xunit;

namespace Tests.OBDAVIALibrary
{
    /// <summary>
    /// What the scheduling screens save and read back through OBDAVIALibrary's managers: the admin
    /// settings' calendar, a user's group, the printer list, a job fetched for the client, a material
    /// container. The database with the administrator logged in.
    /// </summary>
    [Trait("Needs", "Database")]
    public class AdminAndScheduleSaveTests : IDisposable
    {
        public AdminAndScheduleSaveTests() { Fixtures.LogIn(); }

        public void Dispose() => Fixtures.LogOut();

        /// <summary>
        /// The first eight hex digits of a new GUID.
        /// </summary>
        static string Tag() => Guid.NewGuid().ToString("N").Substring(0, 8);

        [Fact]
        public void NewWorkCalendarGivenToTheSettingsIsSaved()
        {
            AdminSettings settings = AdminSettings.GetAdminSettings(false);
            WorkCalendar was = settings.WorkCalendar;
            // A new calendar replaces the whole one, and only Monday is given hours: 06:30 to
            // 14:45.
            var calendar = new WorkCalendar("WorkCalendar", null);
            calendar.SetWorkingTimes(DayOfWeek.Monday, new[] { new WorkingTime(new TimeSpan(6, 30, 0), new TimeSpan(14, 45, 0)) });
            settings.WorkCalendar = calendar;
            settings.Save();

            AdminSettings stored = AdminSettings.GetAdminSettings(false);
            // Single requires Monday to come back with exactly one working span.
            WorkingTime monday = stored.WorkCalendar.GetWorkingTimes(DayOfWeek.Monday).Single();
            Assert.Equal((new TimeSpan(6, 30, 0), new TimeSpan(14, 45, 0)), (monday.StartTime, monday.EndTime));

            // the settings are the database's, shared with the other tests: put back
            stored.WorkCalendar = was;
            stored.Save();
        }

        [Fact]
        public void UserTakenOutOfTheDefaultGroupAndAddedToAnotherIsOnlyInTheOther()
        {
            string tag = Tag();
            // SaveNewUser returns the saved user list, and the new user's ID is picked out by its
            // tagged username.
            int userID = Fixtures.SaveNewUser("bob" + tag, "Bob").Cast<UserInfo>().Single(u => u.Username == "bob" + tag).UserID;
            UserGroupMgr groups = UserGroupMgr.Instance;
            // The group is fetched again after saving so that its UserGroupID can be found by the
            // tagged name.
            groups.GetUserGroups(true).AddUserGroup().UserGroupName = "Day " + tag;
            groups.SaveUserGroups();
            int groupID = groups.GetUserGroups(true).Cast<UserGroup>().Single(g => g.UserGroupName == "Day " + tag).UserGroupID;

            // Deletes the user's current memberships, which by the assertion below include group
            // 1, before adding the new group.
            groups.DeleteUserGroupMembership(groups.GetUserGroupMembershipForUser(userID));
            groups.AddUserGroupMembership(userID, groupID);

            // Group 1 is the default group that a new user joins.
            Assert.DoesNotContain(UserList.GetUsersInGroup(1).Cast<UserInfo>(), u => u.UserID == userID);
            Assert.Contains(UserList.GetUsersInGroup(groupID).Cast<UserInfo>(), u => u.UserID == userID);
        }

        [Fact]
        public void UserRemovedFromTheListAndSavedIsGone()
        {
            string tag = Tag();
            UserList users = Fixtures.SaveNewUser("ann" + tag, "Ann");

            // Removing the user from the list reaches the database only on Save.
            users.Remove(users.Cast<UserInfo>().Single(u => u.Username == "ann" + tag));
            users.Save();

            Assert.DoesNotContain(UserList.GetUsers().Cast<UserInfo>(), u => u.Username == "ann" + tag);
        }

        [Fact]
        public void DeletedPrinterIsTheOneNamedThoughOthersShareItsAddress()
        {
            // Each name gets its own tag.
            string first = "E1" + Tag(), second = "E2" + Tag();
            Fixtures.Printers(first + " hana", second + " hana");   // both at 127.0.0.1
            // The second printer is also put in group 1 before it is deleted.
            ModelerGroupMgr.Instance.AddModelerGroupMembership(second, 1);

            // The Modeler passed in has the second name and the shared address; the test checks
            // that only that name leaves the setup file.
            ModelerMgr.Instance.DeleteModeler(new Modeler(second, "hana", "127.0.0.1", "", ""));

            // Backslashes in StrataDataDir are turned into forward slashes before the path is
            // combined.
            string setup = File.ReadAllText(Path.Combine(ModelServerMgr.Instance.StrataDataDir.Replace('\\', '/'), "modelers", "modeler.setup"));
            Assert.Contains(first, setup);
            Assert.DoesNotContain(second, setup);
        }

        [Fact]
        public void JobFetchedForTheClientKeepsItsFileAndParts()
        {
            // Fixtures.Cmb writes a job file of one hour; its part list comes back as 'bracket 1'
            // below.
            string cmb = Fixtures.Cmb("hana", TimeSpan.FromHours(1));
            // Jobs must be non-null before a job is added through the manager.
            Assert.NotNull(JobMgr.Instance.Jobs);
            Job job = JobMgr.Instance.AddJob();
            job.Name = "Hinge " + Tag();
            job.ModelerName = "P1";
            job.Type = "Build";
            job.JobFile = CmbUtils.GetCmbJobFile(cmb, out int err);
            job.StartTime = DateTime.Today.AddDays(1).AddHours(9);
            job.EndTime = job.StartTime.AddHours(1);
            JobMgr.Instance.SaveJobs();

            // ScheduleSheetDragDropManager compares it with the job on the chart before a move
            Job fetched = Job.GetJobFromIDForClient(job.JobID);
            // The copy fetched for the client must have the same JobFileID and the same part list
            // as the full fetch by ID.
            Assert.Equal(job.JobFileID, fetched.JobFile.JobFileID);
            Assert.Equal("bracket 1", fetched.PartList);
            Assert.Equal(Job.GetJobFromID(job.JobID).PartList, fetched.PartList);
        }

        [Fact]
        public void ANewContainerSavedThroughItsListIsStored()
        {
            string tag = Tag();
            // Each test makes its own MaterialMgr, so each starts with its own container list.
            MaterialMgr materials = new MaterialMgr();
            // The container's serial is SN followed by the tag, which the queries below match on.
            Fixtures.NewContainer(materials, tag).RemainingMaterial = 42.5;
            materials.SaveMaterialContainers();

            // SingleOrDefault followed by NotNull gives a clear failure when nothing was stored.
            MaterialContainer stored = materials.GetMaterialContainers(true).Cast<MaterialContainer>().SingleOrDefault(c => c.SerialNumber == "SN" + tag);
            Assert.NotNull(stored);
            Assert.Equal(42.5, stored.RemainingMaterial);
        }

        [Fact]
        public void AContainerRemovedFromItsListAndSavedIsGone()
        {
            string tag = Tag();
            MaterialMgr materials = new MaterialMgr();
            Fixtures.NewContainer(materials, tag);
            materials.SaveMaterialContainers();

            // The list is read again so that the removal acts on the stored container and not on
            // the local one.
            MaterialContainerList stored = materials.GetMaterialContainers(true);
            stored.Remove(stored.Cast<MaterialContainer>().Single(c => c.SerialNumber == "SN" + tag));
            materials.SaveMaterialContainers();

            Assert.DoesNotContain(materials.GetMaterialContainers(true).Cast<MaterialContainer>(), c => c.SerialNumber == "SN" + tag);
        }

        [Fact]
        public void TheUsesOfOneJobAndOfOneContainerAreFetchedApart()
        {
            string tag = Tag();
            MaterialMgr materials = new MaterialMgr();
            MaterialContainer container = Fixtures.NewContainer(materials, tag);
            materials.SaveMaterialContainers();
            Assert.NotNull(JobMgr.Instance.Jobs);
            Job job = JobMgr.Instance.AddJob();
            job.Name = "Lid " + tag; job.ModelerName = "P1"; job.Type = "Build";
            job.StartTime = DateTime.Today.AddDays(1).AddHours(9);
            job.EndTime = job.StartTime.AddHours(1);
            JobMgr.Instance.SaveJobs();
            // The job and the container are both saved before they are linked, and the link is
            // then read back from each side.
            materials.AddJobMaterialUse(job.JobID, container.MaterialContainerID);

            Assert.Equal(container.MaterialContainerID, JobMaterialUseList.GetMaterialUsesForJob(job.JobID).Single().MaterialContainerID);
            Assert.Equal(job.JobID, JobMaterialUseList.GetJobUsesOfMaterial(container.MaterialContainerID).Single().JobID);
        }
    }
}
