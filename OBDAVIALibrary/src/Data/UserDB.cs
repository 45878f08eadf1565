using Csla.Data;
using System.Data;
using System.Data.SqlClient;

namespace OBDAVIA.Library.Data
{
    /// <summary>
    /// Adds, updates and deletes users through stored procedures.
    /// </summary>
    class UserDB
    {
        /// <summary>
        /// adds a new user to the db.
        /// </summary>
        /// <param name="user">the user to add</param>
        /// <returns>the new identity value</returns>
        public static int AddUser(UserInfo user)
        {
            Database db = new Database();

            // Text fields are cut to 50 characters by the parameter sizes, and Role must not be
            // null.
            SqlParameter[] parms = { 
					
			    // User
			    Database.MakeInParam("@username", SqlDbType.NVarChar, 50, user.Username),	
                Database.MakeInParam("@password",SqlDbType.NVarChar, 50, user.Password),
			    Database.MakeInParam("@fullName",SqlDbType.NVarChar, 50, user.FullName),
			    Database.MakeInParam("@email", SqlDbType.NVarChar, 50, user.Email),
			    Database.MakeInParam("@fileUnder",SqlDbType.NVarChar, 50, user.FileUnder),
			    Database.MakeInParam("@roleID",SqlDbType.Int, 4, user.Role.RoleID),
                Database.MakeOutParam("@userID", SqlDbType.Int, 4)
		    };

            db.RunProc("UserAdd", parms);
            // The new identity is read from the last parameter and stored back on the user.
            user.UserID = (int)parms[parms.Length - 1].Value;
            return user.UserID;

        }


        /// <summary>
        /// updates the user based on userID
        /// </summary>
        /// <param name="user">the user to save to the database.</param>
        public static void UpdateUser(UserInfo user)
        {
            Database db = new Database();

            SqlParameter[] parms = { 
					
			    // User
			    Database.MakeInParam("@userID",SqlDbType.Int, 4, user.UserID),
			    Database.MakeInParam("@username", SqlDbType.NVarChar, 50, user.Username),
			    Database.MakeInParam("@password",SqlDbType.NVarChar, 50, user.Password),
			    Database.MakeInParam("@fullName",SqlDbType.NVarChar, 50, user.FullName),
			    Database.MakeInParam("@email", SqlDbType.NVarChar, 50, user.Email),
			    Database.MakeInParam("@fileUnder",SqlDbType.NVarChar, 50, user.FileUnder),
			    Database.MakeInParam("@roleID",SqlDbType.Int, 4, user.Role.RoleID)
		    };

            db.RunProc("UserUpdate", parms);
        }

        /// <summary>
        /// deletes the user based on userID
        /// </summary>
        /// <param name="user">the user to delete from the database.</param>
        public static void DeleteUser(UserInfo user)
        {
            Database db = new Database();

            SqlParameter[] parms = { 
			    Database.MakeInParam("@userID",SqlDbType.Int, 4, user.UserID)
		    };

            db.RunProc("UserDelete", parms);
        }
    }
}
