using System;
using System.Data;
using System.Data.SqlClient;
using Csla;
using OBDAVIA.Library.Data;

namespace OBDAVIA.Library
{
	/// <summary>
	/// Business logic for a single Role
	/// </summary>

	[Serializable()]
	public class Role : BusinessBase<Role>
	{
		/// <summary>
		/// Create a Role object based on the given database information
		/// </summary>
		/// <param name="dr">Datareader for Role</param>
		/// <returns>Role object</returns>
		internal static Role GetRole(Csla.Data.SafeDataReader dr)
		{
			return new Role(dr);
		}

		/// <summary>
		/// Registered with CSLA so PropertyHasChanged and the Required rule can refer to these
		/// properties.
		/// </summary>
		private static PropertyInfo<int> RoleIDProperty = 
			RegisterProperty<int>(typeof(Role), new PropertyInfo<int>("RoleID"));
		private int roleID;
		[System.ComponentModel.DataObjectField(true, true)]
		public int RoleID
		{
			get { return roleID; }
			set
			{
                // The change notification fires only on a real change, so setting the same value
                // leaves the object clean.
                if (! roleID.Equals(value))
				{
					roleID = value;
					PropertyHasChanged(RoleIDProperty);
				}
			}
		}

		private static PropertyInfo<string> NameProperty =
			RegisterProperty<string>(typeof(Role), new PropertyInfo<string>("Name"));
		private string roleName = string.Empty;
		public string Name
		{
			get { return roleName; }
			set
			{
				/// New string may be null so use Empty if so
				if (value == null) value = string.Empty;
				if (! roleName.Equals(value))
				{
					roleName = value;
					PropertyHasChanged(NameProperty);
				}
			}
		}

		/// <summary>
		/// Get Role ID for Role object.
		/// </summary>
		/// <returns>Role ID</returns>
		protected override object GetIdValue()
		{
			return roleID;
		}

		/// <summary>
		/// Get string name for Role object.
		/// </summary>
		/// <returns>Role name</returns>
		public override string ToString()
		{
			return Name;
		}

		#region Business Rules

		/// <summary>
		/// Add base business rules and specific Role rules
		/// </summary>
		protected override void AddBusinessRules()
		{
			base.AddBusinessRules();
			BusinessRules.AddRule(new Csla.Rules.CommonRules.Required(NameProperty));
		}

		#endregion

		#region Initialization
		/// <summary>
		/// Base constructor.  Mark as child of Roles collection.
		/// </summary>
		private Role()
		{
			/// force use of factory methods
			MarkAsChild();
		}

		/// <summary>
		/// Fields are set directly, without the setters, so loading raises no change events.
		/// MarkOld then flags the object as existing and unmodified, so saving will not insert it
		/// again.
		/// </summary>
		private Role(Csla.Data.SafeDataReader dr)
		{
			MarkAsChild();
			roleID = dr.GetInt32("RoleID");
			roleName = dr.GetString("RoleName");
			MarkOld();
		}
		#endregion

	}
}
