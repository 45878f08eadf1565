using System;
using System.Security.Principal;


namespace ModelServerTypes
{
	/// <summary>
	/// Security utility
	/// </summary>
	public class SecurityUtil
	{
		
		/// <summary>
		/// Returns true of the user is admin or power user and false if not.Also returns
		/// the user name through strIdentity parameter
		/// </summary>
		/// <param name="strIdentity">Returned user name, if any</param>
		/// <returns></returns>
		public static bool IsAdminOrPowerUser(ref string strIdentity)
		{
			// This sets the policy for the whole application domain, not just this call, so later
			// Thread.CurrentPrincipal lookups see a Windows principal.
			System.AppDomain.CurrentDomain.SetPrincipalPolicy(System.Security.Principal.PrincipalPolicy.WindowsPrincipal); 
			WindowsPrincipal windowsPrincipal = new WindowsPrincipal(WindowsIdentity.GetCurrent());

			strIdentity = windowsPrincipal.Identity.Name;

			// Membership in either group is enough; the user name is returned even when the check
			// fails.
			if (windowsPrincipal.IsInRole(WindowsBuiltInRole.Administrator) ||
				windowsPrincipal.IsInRole(WindowsBuiltInRole.PowerUser))
				return true;

			return false;
		}
	}
}
