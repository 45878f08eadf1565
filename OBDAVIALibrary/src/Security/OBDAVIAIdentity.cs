/*
 * Holds the result of a database login for CSLA. GetIdentity sends the user name and password
 * through the data portal in a private Criteria, and DataPortal_Fetch calls the UserLogin stored
 * procedure. It collects the first column of each returned row as a role name and fills the user
 * id and full name from output parameters. A non-null user id is what marks the identity
 * authenticated; otherwise it stays with an empty id and no roles. OBDAVIAPrincipal wraps the
 * result and forwards IsInRole to it.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Csla;
using Csla.Security;
using System.Security.Principal;

namespace OBDAVIA.Library.Security
{
    [Serializable()]
    public class OBDAVIAIdentity : ReadOnlyBase<OBDAVIAIdentity>, IIdentity
    {
        private bool isAuthenticated = false;
        private string id = string.Empty;
        private string fullName = string.Empty;
        private List<string> roles = new List<string>();

        public string AuthenticationType
        {
            get { return "Csla"; }
        }

        public bool IsAuthenticated
        {
            get { return this.isAuthenticated; }
        }

        /// <summary>
        /// Returns the numeric user id as text, not the login name, and it is empty for an
        /// unauthenticated identity.
        /// </summary>
        public string Name
        {
            get { return id; }
        }

        public string FullName
        {
            get { return fullName; }
        }

        protected override object GetIdValue()
        {
            return id;
        }

        /// <summary>
        /// This is an exact, case-sensitive match against the role names read at login.
        /// </summary>
        internal bool IsInRole(string role)
        {
            return roles.Contains(role);
        }

        /// <summary>
        /// Gives an identity with an empty id, no roles and IsAuthenticated false, which Logout
        /// installs.
        /// </summary>
        internal static OBDAVIAIdentity UnauthenticatedIdentity()
        {
            return new OBDAVIAIdentity();
        }

        internal static OBDAVIAIdentity GetIdentity(string username, string password)
        {
            return DataPortal.Fetch<OBDAVIAIdentity>(new Criteria(username, password));
        }

        protected OBDAVIAIdentity() { /* Prevent direct creation */ }

        #region Data Access
        [Serializable()]
        private class Criteria
        {
            #region State Fields
            private string username;
            private string password;
            #endregion

            #region Properties
            public string Username
            {
                get
                {
                    return this.username;
                }
            }

            public string Password
            {
                get
                {
                    return this.password;
                }
            }
            #endregion

            public Criteria(string username, string password)
            {
                this.username = username;
                this.password = password;
            }
        }

        /// <summary>
        /// Every field is reset first, so a failed login leaves the object with no id, no roles and
        /// no authentication.
        /// </summary>
        private void DataPortal_Fetch(Criteria criteria)
        {
            id = string.Empty;
            this.isAuthenticated = false;
            this.roles.Clear();

            using (SqlConnection cn = new SqlConnection(Library.Data.Database.ConnectionString))
            {
                cn.Open();
                using (SqlCommand command = cn.CreateCommand())
                {
                    command.CommandText = "UserLogin";
                    command.CommandType = System.Data.CommandType.StoredProcedure;
                    command.Parameters.AddWithValue("@username", criteria.Username);
                    command.Parameters.AddWithValue("@password", criteria.Password);

                    SqlParameter paramID;
                    paramID = new SqlParameter("@userID", SqlDbType.Int);
                    paramID.Direction = ParameterDirection.Output;
                    SqlParameter paramName;
                    paramName = new SqlParameter("@fullName", SqlDbType.NVarChar, 50);
                    paramName.Direction = ParameterDirection.Output;
                    command.Parameters.Add(paramID);
                    command.Parameters.Add(paramName);

                    // The reader is closed before the output parameters are read, because ADO.NET
                    // fills output values only after the result set has been consumed and closed.
                    using (SqlDataReader dr = command.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            roles.Add(dr.GetString(0));
                        }
                    }

                    // DBNull for @userID means the credentials were rejected, so the identity
                    // stays unauthenticated.
                    if (command.Parameters["@userID"].Value != DBNull.Value)
                    {
                        id = ((int)command.Parameters["@userID"].Value).ToString();
                        this.fullName = (string)command.Parameters["@fullName"].Value;
                        // An empty stored full name falls back to the login name, so a user
                        // "admin" with no full name shows as "admin".
                        if (this.fullName == string.Empty)
                            this.fullName = criteria.Username;
                        this.isAuthenticated = true;
                    }
                }
            }
        }
        #endregion
    }
}
