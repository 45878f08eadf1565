/*
 * Wraps an OBDAVIAIdentity as the CSLA principal. Login fetches an identity and, only when it is
 * authenticated, installs a principal as ApplicationContext.User and raises DoLoginEvent with that
 * principal as sender. Logout always installs an unauthenticated principal and raises
 * DoLogoutEvent with a null sender.
 */
using System;
using System.Data.SqlClient;
using Csla;
using Csla.Security;
using System.Security.Principal;

namespace OBDAVIA.Library.Security
{
    [Serializable()]
    public class OBDAVIAPrincipal : CslaPrincipal
    {
        public static event EventHandler DoLoginEvent;
        public static event EventHandler DoLogoutEvent;

        private OBDAVIAPrincipal(IIdentity identity)
            : base(identity)
        { /* Prevent direct creation */ }

        public static bool Login(string username, string password)
        {
            OBDAVIAIdentity identity = OBDAVIAIdentity.GetIdentity(username, password);
            if (identity.IsAuthenticated)
            {
                OBDAVIAPrincipal principal = new OBDAVIAPrincipal(identity);
                Csla.ApplicationContext.User = principal;

                if (DoLoginEvent != null)
                {
                    DoLoginEvent(principal, EventArgs.Empty);
                }
            }
            // Returns false on rejected credentials, leaving the current user unchanged.
            return identity.IsAuthenticated;
        }

        public static void Logout()
        {
            Csla.ApplicationContext.User =
              new OBDAVIAPrincipal(OBDAVIAIdentity.UnauthenticatedIdentity());

            if (DoLogoutEvent != null)
            {
                DoLogoutEvent(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Builds an identity and a principal without touching ApplicationContext.User and without
        /// checking IsAuthenticated, so callers must test identity.IsAuthenticated themselves.
        /// </summary>
        public static void GetCredentials(string username, string password, out OBDAVIAIdentity identity, out OBDAVIAPrincipal principal)
        {
            identity = OBDAVIAIdentity.GetIdentity(username, password);
            if (identity != null)
            {
                principal = new OBDAVIAPrincipal(identity);
            }
            else
            {
                principal = null;
            }
        }

        public override bool IsInRole(string role)
        {
            // The cast assumes an OBDAVIAIdentity, and this class only constructs principals from
            // identities of that type.
            return ((OBDAVIAIdentity)this.Identity).IsInRole(role);
        }
    }
}
