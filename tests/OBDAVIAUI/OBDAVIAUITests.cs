/*
 * Drives the OBDAVIA login form, the job-scheduling and packing controls, the admin form and the
 * printer selector in code, then checks what each stored in the database or shows on screen.
 * OBDAVIAUITests sets up two printers and logs in before each test and logs out after it, so its
 * tests start signed in; the login test logs out first so it can start signed out. Names written
 * to the database get a random suffix from Unique, so repeated runs against one database don't
 * clash. Non-public members of PackControl are reached by reflection to raise the event its
 * packing control raises.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using OBDAVIA.Library;
using OBDAVIA.UI;
using Xunit;

namespace Tests.OBDAVIAUI
{
    /// <summary>
    /// The OBDAVIA dialogs and controls against the database (the SQL Server stand-in,
    /// stubs/SqlServer, must be running) and the engine stand-in's printers. WinForms: run
    /// under xvfb-run.
    /// </summary>
    [Trait("Needs", "Database")]
    public class OBDAVIAUITests : IDisposable
    {
        /// <summary>
        /// Runs before each test, because xUnit creates a new instance for every test.
        /// </summary>
        public OBDAVIAUITests()
        {
            Fixtures.Printers("Q1 hana", "Q2 hana");
            Fixtures.LogIn();
        }

        /// <summary>
        /// Runs after each test, so a login left by one test doesn't carry into the next.
        /// </summary>
        public void Dispose() => Fixtures.LogOut();

        /// <summary>
        /// Six hex digits of a new GUID, giving names such as "Lab 3f9a0c", keep this run's names
        /// apart from those left by earlier runs.
        /// </summary>
        static string Unique(string name) => name + " " + Guid.NewGuid().ToString("N").Substring(0, 6);

        [Fact]
        public void LoginFormRefusesAWrongPasswordAndLogsInWithTheRightOne()
        {
            // The constructor logged in, so logging out here lets the test see that a failed login
            // leaves the user unauthenticated.
            OBDAVIA.Library.Security.OBDAVIAPrincipal.Logout();
            using (LoginForm form = new LoginForm())
            {
                Fixtures.Find<TextBox>(form, "txtUsername").Text = "admin";
                Fixtures.Find<TextBox>(form, "txtPassword").Text = "wrong";
                Assert.False(form.TryLogin());
                Assert.False(Csla.ApplicationContext.User.Identity.IsAuthenticated);
                Assert.Equal("The user name or password is incorrect.", Fixtures.Find<Label>(form, "lblMessage").Text);

                // The same form gets the right password, so a failed try must not stop the next
                // one from succeeding.
                Fixtures.Find<TextBox>(form, "txtPassword").Text = "obdavia-admin";
                Assert.True(form.TryLogin());
                Assert.True(Csla.ApplicationContext.User.IsInRole("Administrator"));
            }
        }

        [Fact]
        public void ScheduleJobControlSavesAJobAndTheNextStartsWhenItEnds()
        {
            Modeler q1 = ModelerMgr.Instance.GetModeler("Q1");
            string name = Unique("Bracket");
            using (ScheduleJobControl control = new ScheduleJobControl())
            {
                control.JobName = name;
                // A three-hour build, so the stored Duration can be compared with the job file's
                // BuildTime below.
                control.CmbFile = Fixtures.Cmb("hana", TimeSpan.FromHours(3));
                control.InitScheduleJob(q1, true);
                Assert.True(control.DoScheduleJob());

                Job stored = Job.GetJobFromID(control.Job.JobID);
                Assert.Equal(name, stored.Name);
                Assert.Equal("Q1", stored.ModelerName);
                Assert.Equal("Scheduled Job", stored.Type);
                Assert.Equal(control.Job.JobFile.BuildTime, stored.Duration);

                // the modeler's next free start is where this job ends, as the job list holds
                // it (the database keeps times to 1/300 s, so its copy may end a little later)
                using (ScheduleJobControl next = new ScheduleJobControl())
                {
                    next.InitScheduleJob(q1, true);
                    // Single also checks that the saved job appears exactly once in the job list.
                    Job held = JobMgr.Instance.Jobs.Single(j => j.JobID == stored.JobID);
                    Assert.True(next.StartTime >= held.EndTime);
                }
            }
        }

        [Fact]
        public void PackControlAddsTheSavedPackToTheSchedule()
        {
            string cmb = Fixtures.Cmb("hana", TimeSpan.FromHours(1));
            using (Form form = new Form())
            {
                PackControl pack = new PackControl();
                form.Controls.Add(pack);
                pack.Init(ModelerMgr.Instance.GetModeler("Q2"));
                form.Show();
                // the packing control saved the pack for the schedule
                object packing = typeof(PackControl).GetField("printerPackingControl1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pack);
                packing.GetType().GetMethod("raise_AddToScheduleEvent", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(packing, new object[] { cmb });
                Assert.Equal(cmb, pack.PackFile);

                // The assertions after this click expect the embedded schedule control to be
                // visible, with the pack's printer, Q2, already chosen.
                Fixtures.Find<Button>(pack, "btnScheduleJob").PerformClick();
                ScheduleJobControl schedule = Fixtures.Find<ScheduleJobControl>(pack, "scheduleJobControl1");
                Assert.True(schedule.Visible);
                Assert.Equal("Q2", schedule.SelectedModelerName);
                schedule.JobName = Unique("Pack");

                // Adding to the schedule must hide the schedule control and store a job whose file
                // is the pack and whose duration, one hour, comes from the CMB made at the top of
                // the test.
                Fixtures.Find<Button>(pack, "btnAddToSchedule").PerformClick();
                Assert.False(schedule.Visible);
                Job stored = Job.GetJobFromID(schedule.Job.JobID);
                Assert.Equal(cmb, stored.JobFile.Filename);
                Assert.Equal(TimeSpan.FromHours(1), stored.Duration);
            }
        }

        [Fact]
        public void AdminAddsAUserAndGroupsAndMovesThemIntoTheGroups()
        {
            using (AdminForm admin = new AdminForm())
            {
                // Unique puts a space before its suffix, and the space is removed here to give a
                // user name such as "ann3f9a0c".
                string user = Unique("ann").Replace(" ", "");
                // Single fails unless exactly one role is named User.
                Role role = Roles.GetRoles().Cast<Role>().Single(r => r.Name == "User");
                UserInfo ann = admin.AddUser(user, "Ann Example", "ann@example.org", "secret", role);
                Assert.True(UserInfo.Exists(user));

                UserGroup lab = admin.AddUserGroup(Unique("Lab"));
                admin.MoveUsersToGroup(new[] { ann }, lab.UserGroupID);
                Assert.Contains(UserList.GetUsersInGroup(lab.UserGroupID).Cast<UserInfo>(), u => u.Username == user);

                ModelerGroup floor = admin.AddModelerGroup(Unique("Floor"));
                // GetModelerGroupMembershipForModeler returns one membership for Q1, so its group
                // ID must now be floor's.
                admin.MoveModelersToGroup(new[] { "Q1" }, floor.ModelerGroupID);
                Assert.Equal(floor.ModelerGroupID, ModelerGroupMgr.Instance.GetModelerGroupMembershipForModeler("Q1").GroupID);

                // moved again: out of the first group
                ModelerGroup other = admin.AddModelerGroup(Unique("Annex"));
                admin.MoveModelersToGroup(new[] { "Q1" }, other.ModelerGroupID);
                // An empty floor after the second move shows that moving Q1 replaces its
                // membership rather than adding one.
                Assert.Empty(ModelerGroupMembershipList.GetModelerGroupMemberships(floor.ModelerGroupID).Cast<ModelerGroupMembership>());
            }
        }
    }

    /// <summary>
    /// The printer selector when a name it is given is the beginning of a listed printer's name.
    /// WinForms: run under xvfb-run.
    /// </summary>
    public class PrinterSelectControlTests : IDisposable
    {
        /// <summary>
        /// Only Q10 and Q2 are listed, so Q1 is the start of a listed name without being a listed
        /// name itself.
        /// </summary>
        public PrinterSelectControlTests()
        {
            Fixtures.Printers("Q10 hana", "Q2 hana");
        }

        public void Dispose() => Fixtures.LogOut();

        [Fact]
        public void NamingAnUnlistedPrinterDoesNotSelectAListedOneStartingLikeIt()
        {
            using (Form form = new Form())
            {
                PrinterSelectControl select = new PrinterSelectControl();
                form.Controls.Add(select);
                form.Show();
                // Q2 is chosen first, so the combo already has a selection that the unlisted name
                // must replace.
                select.CurrentModelerName = "Q2";

                select.CurrentModelerName = "Q1";
                // Matching by prefix would select Q10 for Q1; the control must instead keep the
                // name it was given.
                Assert.NotEqual("Q10", Fixtures.Find<ComboBox>(select, "cbModelers").SelectedValue);
                Assert.Equal("Q1", select.CurrentModelerName);
            }
        }
    }
}
