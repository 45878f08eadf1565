using System;

using System.Data.SqlClient;

using System.Data;

using Csla;
using OBDAVIA.Library.Data;

namespace OBDAVIA.Library
{
	/// <summary>
	/// Business logic for a collection of roles
	/// </summary>

	[Serializable()]
    public class Roles : BusinessBindingListBase<Roles, Role>
	{
		#region Factory Methods

		/// <summary>
		/// Always loads every role; Criteria carries no filter.
		/// </summary>
		public static Roles GetRoles()
		{
            return DataPortal.Fetch<Roles>(new Criteria());
		}

		#endregion

		#region Initialization

		/// <summary>
		/// Base Constructor: force use of factory methods
		/// </summary>
		private Roles() { }

		#endregion

		#region Server Side Methods

		/// <summary>
		/// Load all Roles.
		/// </summary>
		private void DataPortal_Fetch(Criteria criteria)
		{
			// List change events are muted during the bulk load and turned back on afterwards. An
			// exception leaves them off, because the re-enable is not in a finally block.
			RaiseListChangedEvents = false;
			using (SqlConnection connection = new SqlConnection(Database.ConnectionString))
			{
				connection.Open();
				using (SqlCommand command = connection.CreateCommand())
				{
					command.CommandType = CommandType.StoredProcedure;
					command.CommandText = "RolesGet";

					using (Csla.Data.SafeDataReader dr =
						new Csla.Data.SafeDataReader(command.ExecuteReader()))
					{
						while (dr.Read())
						{
							Add(Role.GetRole(dr));
						}
					}
				}
			}
			RaiseListChangedEvents = true;
		}

		#endregion

		#region Criteria

		/// <summary>
		/// Serializable because CSLA passes the criteria through the data portal.
		/// </summary>
		[Serializable()]
        private class Criteria
		{
			public Criteria()
			{
				//No criteria needed to retrieve roles
			}

		}

		#endregion
	}
}
