/*
 * Checks role and licence rules with the database switched off. Each fact installs its own
 * principal in Csla.ApplicationContext.User, through As or by logging out, and then asks the
 * library's Can... methods and AddJob. Those read that shared user, so no fact may rely on the
 * principal another one left. The licence fact adds a delegate to the static
 * ServerLicense.GetNumModelers event and removes it in finally, so other tests never see its count
 * of three.
 */
using System.Security;
using System.Security.Principal;
using OBDAVIA.Library;
using OBDAVIA.Library.Data;
using OBDAVIA.Library.License;
using OBDAVIA.Library.Security;
using Xunit;

namespace Tests.OBDAVIALibrary
{
    /// <summary>Roles and the licence, without the database.</summary>
    public class SecurityTests
    {
        /// <summary>
        /// xUnit builds a new instance for every fact, so the database is off before each one runs.
        /// </summary>
        public SecurityTests() { Database.UseDB = false; }

        /// <summary>
        /// The user ID is a numeric string; the facts expect it to be matched against a job owner's
        /// ID, so user "7" may edit job owner 7 but not delete for owner 8.
        /// </summary>
        static void As(string userID, params string[] roles)
            => Csla.ApplicationContext.User = new GenericPrincipal(new GenericIdentity(userID), roles);

        [Fact]
        public void LoggedOutUserIsUnauthenticatedAndMayAddNoJob()
        {
            // After logout the facts expect an unauthenticated OBDAVIAPrincipal, not a null user,
            // and AddJob to throw SecurityException.
            OBDAVIAPrincipal.Logout();

            Assert.IsType<OBDAVIAPrincipal>(Csla.ApplicationContext.User);
            Assert.False(Csla.ApplicationContext.User.Identity.IsAuthenticated);
            Assert.Throws<SecurityException>(() => JobMgr.Instance.AddJob());
        }

        [Fact]
        public void PlainUserAddsJobsButEditsOnlyHisOwn()
        {
            As("7", "User");

            Assert.True(Job.CanAddObject());
            Assert.False(Job.CanEditObject());
            Assert.True(Job.CanUserEditObject(7));
            Assert.False(Job.CanUserDeleteObject(8));
            Assert.True(SavedFilter.CanAddObject());
            Assert.False(SavedFilter.CanDeleteObject());
        }

        [Fact]
        public void PowerUserEditsAnyJobButOnlyAnAdministratorManagesGroups()
        {
            // Switching principal mid-fact is enough, because every check reads the current user
            // afresh.
            As("3", "Power User");
            Assert.True(Job.CanUserEditObject(8));
            Assert.False(UserGroup.CanEditObject());
            Assert.False(UserGroupMembership.CanAddObject());

            As("1", "Administrator");
            Assert.True(Job.CanDeleteObject());
            Assert.True(UserGroup.CanAddObject());
        }

        [Fact]
        public void ServerLicenceIsRefusedAndAllowsNoPrinters()
        {
            // With three modelers reported, NumSystems is 3 while MaxNumSystems stays 0 for the
            // refused licence.
            ServerLicense.NumModelersDelegate three = () => 3;
            ServerLicense.GetNumModelers += three;
            try
            {
                ServerLicense license = ServerLicense.FetchServerLicense();

                Assert.False(license.IsLicValid);
                Assert.Equal(3u, license.NumSystems);
                Assert.Equal(0u, license.MaxNumSystems);
                Assert.Contains("Valid: False", license.ToString("  "));
            }
            finally
            {
                ServerLicense.GetNumModelers -= three;
            }
        }
    }
}
