/*
 * On login, shows the user's name and role in the status bar and sets the schedule and pack
 * buttons from the right to add jobs.
 */
using System;
using OBDAVIA.Library.Security;

namespace OBDAVIA.Controls
{
    public partial class OBDAVIAMainView
    {
        /// <summary>Shows who logged in, with their role, and enables the buttons their rights
        /// allow.</summary>
        private void OBDAVIAPrincipal_DoLoginEvent(object sender, EventArgs e)
        {
            OBDAVIAIdentity identity = Csla.ApplicationContext.User.Identity as OBDAVIAIdentity;
            // The full name is used when the identity is an OBDAVIAIdentity with a non-empty one;
            // otherwise the login name is shown.
            string name = identity != null && identity.FullName.Length > 0 ? identity.FullName : Csla.ApplicationContext.User.Identity.Name;
            toolStripStatusLabel2.Text = string.Format("Logged in as {0} ({1})", name, GetUserRoleString);

            btnScheduleJob.Enabled = OBDAVIA.Library.Job.CanAddObject();
            btnPackJob.Enabled = OBDAVIA.Library.Job.CanAddObject();
        }
    }
}
