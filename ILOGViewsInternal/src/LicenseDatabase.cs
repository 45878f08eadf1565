/*
 * Reads license keys from a fixed registry path laid out as product subkeys, each holding version
 * subkeys whose default value is the key text. The default constructor uses the local-machine hive
 * unless opening that path for writing throws, and then it uses the current-user hive.
 * GetLicenseKey goes down through product and version, GetLicense wraps the result in a Key, and
 * the two GetLicenses overloads list versions and then products by calling those lookups.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Text;
using System.Security.Permissions;
using System.Globalization;

namespace ILOG.Views.Internal
{
	/// <exclude/>
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	[RegistryPermissionAttribute(SecurityAction.Assert, Unrestricted = true)]
	internal sealed class LicenseDatabase
	{
		static readonly string ILOGLicenseRegistryKey = @"SOFTWARE\ILOG\Licenses";

		private Microsoft.Win32.RegistryKey _root;

		public LicenseDatabase()
		{
			_root = Microsoft.Win32.Registry.LocalMachine;
			// Opening for write tests for access. A missing key returns null and leaves
			// LocalMachine selected; only an exception switches to CurrentUser.
			try
			{
				Microsoft.Win32.RegistryKey ilog =
					_root.OpenSubKey(ILOGLicenseRegistryKey, true);
				if (ilog != null)
					ilog.Close();
			}
			catch (Exception)
			{
				_root = Microsoft.Win32.Registry.CurrentUser;
			}
		}

		public LicenseDatabase(bool local)
		{
			_root = (local)? Microsoft.Win32.Registry.LocalMachine: Microsoft.Win32.Registry.CurrentUser;
		}

		/// <summary>
		/// Return the license key corresponding to the specific product and version.
		/// </summary>
		public string GetLicenseKey(string product, float version)
		{
			Microsoft.Win32.RegistryKey pRoot = _root.OpenSubKey(ILOGLicenseRegistryKey);
			if (pRoot == null) return null;
			Microsoft.Win32.RegistryKey product_registry;
			try
			{
				product_registry = pRoot.OpenSubKey(product);
			}
			finally
			{
				// Each parent key is closed in a finally block once its child is opened, so the
				// parent handle is released even if the open throws.
				pRoot.Close();
			}
			if (product_registry == null) return null;
			Microsoft.Win32.RegistryKey version_registry;
			try
			{
				// The version is written with three decimals in invariant culture, for example
				// 5.1f gives "5.100", so version subkeys must be named in that form.
				string sversion = version.ToString("0.000",
					CultureInfo.InvariantCulture);
				version_registry = product_registry.OpenSubKey(sversion);
			}
			finally
			{
				product_registry.Close();
			}
			if (version_registry == null) return null;
			StringBuilder builder = new StringBuilder();
			try
			{
				// The default value is cast to string[], so it must be a multi-string value; its
				// entries are joined with '\n', for example {"a","b"} gives "a\nb".
				string[] key = (string[])version_registry.GetValue("");
				bool first = true;
				foreach (string line in key)
				{
					if (first) first = false; else builder.Append('\n');
					builder.Append(line);
				}
			}
			finally
			{
				version_registry.Close();
			}
			return builder.ToString();
		}

		/// <summary>
		/// Return the license key corresponding to the specific product and version.
		/// </summary>
		public Key GetLicense(string product, float version)
		{
			string s = GetLicenseKey(product, version);
			if (s == null) return null;
			return new Key(s);
		}

		/// <summary>
		/// Return the list of licenses for the specific product.
		/// </summary>
		public Key[] GetLicenses(string product)
		{
			Microsoft.Win32.RegistryKey pRoot = _root.OpenSubKey(ILOGLicenseRegistryKey);
			// A missing root or product key gives an empty array here, whereas GetLicenseKey
			// returns null.
			if (pRoot == null) return new Key[0];
			Microsoft.Win32.RegistryKey product_registry;
			try
			{
				product_registry = pRoot.OpenSubKey(product);
			}
			finally
			{
				pRoot.Close();
			}
			if (product_registry == null) return new Key[0];
			ArrayList a = new ArrayList();
			try
			{
				string[] versions = product_registry.GetSubKeyNames();
				foreach (string version in versions)
				{
					// Each subkey name is parsed to a float and then reformatted by GetLicense, so
					// "5.1" is looked up as "5.100". A non-numeric name makes float.Parse throw
					// after the finally block closes the product key.
					float fversion = float.Parse(version,
						CultureInfo.InvariantCulture);
					Key l = GetLicense(product, fversion);
					if (l != null)
						a.Add(l);
				}
			}
			finally
			{
				product_registry.Close();
			}
			return (Key[])a.ToArray(typeof(Key));
		}

		/// <summary>
		/// Return the list of all licenses
		/// </summary>
		public Key[] GetLicenses()
		{
			Microsoft.Win32.RegistryKey pRoot = _root.OpenSubKey(ILOGLicenseRegistryKey);
			if (pRoot == null) return new Key[0];
			ArrayList a = new ArrayList();
			try
			{
				string[] products = pRoot.GetSubKeyNames();
				foreach (string product in products)
				{
					Key[] l = GetLicenses(product);
					a.AddRange(l);
				}
			}
			finally
			{
				pRoot.Close();
			}
			return (Key[])a.ToArray(typeof(Key));
		}
	}
}
