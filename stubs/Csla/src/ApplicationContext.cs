// Stand-in for CSLA .NET (Csla.dll): ApplicationContext - the user of the process and the data
// portal in use (always the local one here).
using System;
using System.Configuration;
using System.Security.Principal;

namespace Csla
{
    public static class ApplicationContext
    {
        private static IPrincipal user;

        /// <summary>
        /// The current user of the program, shared by all its threads (as in a Windows Forms
        /// client). Until someone logs in it is an unauthenticated principal with no roles.
        /// </summary>
        public static IPrincipal User
        {
            get
            {
                IPrincipal current = user;
                if (current == null)
                    return new GenericPrincipal(new GenericIdentity(string.Empty), new string[0]);
                return current;
            }
            set
            {
                user = value;
            }
        }

        /// <summary>
        /// The "CslaDataPortalProxy" app setting, "Local" when not set. Only the local portal is
        /// served here.
        /// </summary>
        public static string DataPortalProxy
        {
            get
            {
                string proxy = ConfigurationManager.AppSettings["CslaDataPortalProxy"];
                return string.IsNullOrEmpty(proxy) ? "Local" : proxy;
            }
        }
    }
}

namespace Csla.Security
{
    /// <summary>Principal over a business identity; IsInRole is the identity's to answer.</summary>
    [Serializable]
    public class CslaPrincipal : IPrincipal
    {
        private readonly IIdentity identity;

        public CslaPrincipal(IIdentity identity)
        {
            this.identity = identity;
        }

        public virtual IIdentity Identity { get { return identity; } }

        public virtual bool IsInRole(string role)
        {
            return false;
        }
    }
}
