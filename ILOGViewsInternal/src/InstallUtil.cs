/*
 * Reads installation paths and settings from registry keys built out of the product name
 * constants, and can delete a registry subtree. Path lookups go through GetAssembliesPath, which
 * tries the local-machine hive first and then the current-user hive. Registry reads all pass
 * through GetRegistryValue, which opens the subkey, reads one value and closes the key in a
 * finally block. DebugLicense caches its registry flag in a static field the first time it is
 * read.
 */
using Microsoft.Win32;
using System.Security.Permissions;

namespace ILOG.Views.Internal {

	internal class InstallUtil {
		public static readonly string ProductName = "ILOG Gantt for .NET";
		public static readonly string ProductVersion = "3.0";
		public static readonly string ProductFullName =
			ProductName + " " + ProductVersion + " VS2005";

		// Gantt

		public static readonly string GanttLibrary = "ILOG.Views.Gantt.DLL";

		// Registry Key

		public static readonly string VSAssembliesRegistryKey =
			@"SOFTWARE\Microsoft\.NETFramework\AssemblyFolders";
		
		public static readonly string ProductRegistryKey =
			@"SOFTWARE\ILOG\"+ProductFullName;
			
		public static readonly string VisualStudioGanttAssembliesRegistryKey =
			VSAssembliesRegistryKey + @"\" + ProductFullName;

		public static readonly string VisualStudioKey =
			@"SOFTWARE\Microsoft\VisualStudio\8.0";

		public static readonly string DevenvRegistryKey = 
			VisualStudioKey + @"\Setup\VS";
		
		public static readonly string InstalledProductsKey =
			VisualStudioKey+@"\InstalledProducts";
	
		public static readonly string PackagesKey =
			VisualStudioKey+@"\Packages";

		/// <summary>
		/// -1 means the registry has not been read yet; after the first get it holds the converted
		/// value or 1.
		/// </summary>
		private static int _DebugLicense = -1;
		public static bool DebugLicense {
			get {
				if (_DebugLicense == -1) {
					object res = GetRegistryValue(Microsoft.Win32.Registry.LocalMachine, ProductRegistryKey, "DebugLicense");
					// A missing value or one that cannot be converted to an integer becomes 1, so
					// the property is false only when the stored number is zero or below.
					if (res != null) {
						try {
							_DebugLicense = System.Convert.ToInt32(res);
						} catch {
							_DebugLicense = 1;
						}
					} else
						_DebugLicense = 1;
				}
				return _DebugLicense > 0;
			}
		}

		public static string GetGanttAssemblyPath() {
			return GetAssembliesPath() + "\\" + GanttLibrary;
		}

		public static string GetDevenvPath() {
			return GetRegistryValueAsString(Microsoft.Win32.Registry.LocalMachine, DevenvRegistryKey, "EnvironmentPath");
		}

		public static string GetAssembliesPath(RegistryKey key) {
			return GetDefaultRegistryValue(key, VisualStudioGanttAssembliesRegistryKey);
		}

		public static string GetAssembliesPath() {
			string res = GetAssembliesPath(Registry.LocalMachine);
			// An absent subkey or value gives an empty string, which is what triggers this
			// fallback to the current-user hive.
			if (res.Length == 0)
				res = GetAssembliesPath(Registry.CurrentUser);
			// A trailing backslash is dropped so callers can append "\\" themselves, e.g.
			// "X:\dir\bin\" becomes "X:\dir\bin".
			return res.EndsWith("\\") ? res.Substring(0, res.Length - 1) : res;
		}
		
		public static string GetInstallationPath() {
			string path = GetAssembliesPath();
			// The path must end in "bin" (any case), and the last four characters are cut off as
			// "bin" plus the separator before it, e.g. "X:\dir\bin" gives "X:\dir".
			if (!(path.Length >= 4 && path.ToLower().EndsWith("bin")))
				throw new System.Exception("Bad Installation Path !");
			return path.Substring(0, path.Length - 4);
		}

		private static string GetDefaultRegistryValue(RegistryKey key, string path) {
			// An empty value name reads the subkey's default value.
			return GetRegistryValueAsString(key, path, "");
		}

		/// <summary>
		/// The Assert stops the registry permission check at this method, so callers up the stack
		/// need not hold that permission themselves.
		/// </summary>
		[RegistryPermissionAttribute(SecurityAction.Assert, Unrestricted=true)]
		private static object GetRegistryValue(RegistryKey key, string path, string value) {
			// OpenSubKey returns null for a missing path, and this method then returns null too.
			key = key.OpenSubKey(path);
			if (key != null) {
				try {
					return key.GetValue(value);
				} finally {
					key.Close();
				}
			} else
				return null;
		}

		private static string GetRegistryValueAsString(RegistryKey key, string path, string value) {
			object res = GetRegistryValue(key, path, value);
			return res != null ? res.ToString() : "";
		}

		[RegistryPermissionAttribute(SecurityAction.Assert, Unrestricted=true)]
		public static void RemoveKey(RegistryKey key, string path, string subkey) {
			// The key is opened writable because DeleteSubKeyTree needs write access; a missing
			// path makes this method do nothing.
			key = key.OpenSubKey(path, true);
			if (key != null) {
				try {
					key.DeleteSubKeyTree(subkey);
				} finally {
					key.Close();
				}
			}
		}
	}

}
