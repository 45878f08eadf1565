/*
 * Resolves component licenses through the .NET LicenseProvider model: GetLicense finds an
 * encrypted key, has a subclass validate it, then asks the subclass to build the License. At
 * runtime the key comes from the license context or from ".licenses" resources embedded in the
 * assemblies on the current call stack, and their deserialized tables are cached per assembly in a
 * shared static map. Otherwise the derived provider reads it from the user registry and then the
 * machine registry. The derived provider checks the product, version, expiry, host and deployment
 * options of the decrypted key, and the two concrete providers differ only in the product identity
 * they report. Each failure either throws LicenseException or yields null, as the caller's
 * allowExceptions flag chooses.
 */
using System;
using System.IO;
using System.Resources;
using System.Reflection;
using System.Diagnostics;
using System.Collections;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security;
using System.Security.Permissions;
using System.Globalization;
using System.Reflection.Emit;

using ILOG.Views.Internal.Collections;

namespace ILOG.Views.Internal
{
  /// <summary>
  /// Template for license lookup: GetLicense calls the three abstract steps in a fixed order, which
  /// is find a key, validate it, then create the License.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public abstract class CustomLicenseProvider : LicenseProvider
  {
    /// <summary>
    /// Caches, per Assembly, the type-name-to-key table read from that assembly's license resource.
    /// Only tables that deserialized and matched are stored, so an assembly without one is searched
    /// again on each request.
    /// </summary>
    static private Hashtable _keys = new Hashtable();

    /// <summary>
    /// Reads a serialized object[] from the stream and returns its second element as the key table
    /// only when the first element is a string equal to cryptoKey; any other shape yields null.
    /// Only the serialization formatter permission is permitted and asserted while deserializing,
    /// and both are reverted in the finally block even if deserialization throws.
    /// </summary>
    private static Hashtable Deserialize(Stream o, string cryptoKey)
    {
      new SecurityPermission(SecurityPermissionFlag.SerializationFormatter).PermitOnly();
      new SecurityPermission(SecurityPermissionFlag.SerializationFormatter).Assert();
      object obj;
      IFormatter formatter;
      try {
	formatter = new BinaryFormatter();
	obj = formatter.Deserialize(o);
      }
      finally {
	CodeAccessPermission.RevertAssert();
	CodeAccessPermission.RevertPermitOnly();
      }
      if (obj is object[]) {
	object[] arr = (object[])obj;
	if (arr[0] is string
	    && (string)arr[0] == cryptoKey)
	  return (Hashtable)arr[1];
      }
      return null;
    }

    /// <summary>
    /// Turns an escaped code base URI into a local file path. Fragment is appended because Uri
    /// splits any text after '#' off LocalPath, which would otherwise cut file names containing
    /// that character.
    /// </summary>
    private static string GetLocalPath(string fileName)
    {
      Uri uri = new Uri(Uri.EscapeUriString(fileName));
      return uri.LocalPath + uri.Fragment;
    }

    [ReflectionPermission(SecurityAction.Assert, Unrestricted = true)]
    private static string InternalGetSavedLicenseKey(Type type, Assembly assembly)
    {
      if (InstallUtil.DebugLicense) {
	Trace.WriteLine("Entering CustomLicenseProvider.InternalGetSavedLicenseKey", "Licensing");
	Trace.WriteLine("Assembly : " + assembly.CodeBase, "Licensing");
      }
      try {
	// Check whether the resource file has already been loaded or not.
	Hashtable licTable = _keys[assembly] as Hashtable;
	if (licTable == null) {
	  // Example: a code base ending in App.exe gives aname "App.exe", the resource name
	  // "App.exe.licenses", and the expected header string "APP.EXE" passed to Deserialize.
	  string aname = GetLocalPath(assembly.EscapedCodeBase);
	  aname = new FileInfo(aname).Name;
	  string licName = aname + ".licenses";
	  Stream licStream = assembly.GetManifestResourceStream(licName);
	  // Lookup by the exact name failed, so this falls back to the first manifest resource whose
	  // name matches when case is ignored under the invariant culture.
	  if (licStream == null) {
	    CompareInfo ci = CultureInfo.InvariantCulture.CompareInfo;
	    string[] names = assembly.GetManifestResourceNames();
	    for (int i = 0; i < names.Length; ++i) {
	      string name = names[i];
	      if (ci.Compare(name, licName, CompareOptions.IgnoreCase) == 0) {
		licName = name;
		break; // Exit the for loop.
	      }
	    }
	    if (licName != null)
	      licStream = assembly.GetManifestResourceStream(licName);
	  }
	  if (InstallUtil.DebugLicense)
	    Trace.WriteLineIf(licStream == null, "No license resource in this assembly.", "Licensing");
	  if (licStream != null) {
	    licTable = Deserialize(licStream, aname.ToUpper(CultureInfo.InvariantCulture));
	    if (licTable != null)
	      _keys[assembly] = licTable;
	  }
	}
	// Keys in the table are assembly-qualified type names. A missing entry or table returns null
	// so the caller can go on to another assembly.
	return (licTable != null) ? licTable[type.AssemblyQualifiedName] as string : null;
      }
      finally {
	if (InstallUtil.DebugLicense)
	  Trace.WriteLine("Leaving CustomLicenseProvider.InternalGetSavedLicenseKey", "Licensing");
      }
    }

    /// <summary>
    /// Walks the current call stack from the innermost frame outward and returns the first key
    /// found in any frame's assembly license resource, so this provider's own assembly is tried
    /// first, then its callers. Each assembly is checked once, frames without a method or declaring
    /// type are skipped, and dynamic AssemblyBuilder assemblies are never searched.
    /// </summary>
    [ReflectionPermission(SecurityAction.Assert, Unrestricted = true)]
    private string GetSavedLicenseKeyInCallingAssemblies(LicenseContext context, Type type)
    {
      HashSet hash = new HashSet();
      StackTrace trace = new StackTrace();
      for (int i = 0; i < trace.FrameCount; ++i) {
        StackFrame frame = trace.GetFrame(i);
        if (frame == null ||
            frame.GetMethod() == null ||
            frame.GetMethod().DeclaringType == null)
          continue;
        Assembly a = frame.GetMethod().DeclaringType.Assembly;
        if (a is AssemblyBuilder || hash.Contains(a))
	  continue;
        hash.Add(a);
        string lic = InternalGetSavedLicenseKey(type, a);
        if (lic != null)
          return lic;
      }
      return null;
    }

    /// <summary>
    /// Searches in this order: the context's saved key and the call-stack assemblies (runtime
    /// only), the subclass's design-time key, and in design mode the call-stack assemblies again.
    /// The runtime flag passed to validation and creation stays true in runtime mode and becomes
    /// true in design mode only when the key comes from a call-stack resource.
    /// </summary>
    [FileIOPermission(SecurityAction.Assert, Unrestricted = true)]
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
    {
      if (InstallUtil.DebugLicense)
        Trace.WriteLine("Entering CustomLicenseProvider.GetLicense", "Licensing");
      try {
	bool runtime = (context.UsageMode == LicenseUsageMode.Runtime);
	if (InstallUtil.DebugLicense) {
	  Trace.WriteLine("Type : " + type.Name, "Licensing");
	  Trace.WriteLine((runtime ? "Runtime" : "Design") + " mode", "Licensing");
	}

	// First look for a runtime license
	string licenseKey = null;
	if (runtime) {
	  if (InstallUtil.DebugLicense)
	    Trace.WriteLine("Searching runtime license in executing assembly.", "Licensing");
	  // Null means the context holds no saved key for this type.
	  licenseKey = context.GetSavedLicenseKey(type, null);
	  if (licenseKey == null) {
	    if (InstallUtil.DebugLicense) {
	      Trace.WriteLine("License not found in executing assembly.", "Licensing");
	      Trace.WriteLine("Searching runtime license in calling assemblies.", "Licensing");
	    }
	    licenseKey = GetSavedLicenseKeyInCallingAssemblies(context, type);
	  }
	  else {
	    if (InstallUtil.DebugLicense)
	      Trace.WriteLine("License found in executing assembly.", "Licensing");
	  }
	}

	// If runtime license not found, look for design-time license
	if (licenseKey == null) {
	  if (InstallUtil.DebugLicense) {
	    Trace.WriteLineIf(runtime, "Runtime license not found.", "Licensing");
	    Trace.WriteLine("Searching design-time license.", "Licensing");
	  }
	  // A design-time lookup that throws is reported as a corrupted key rather than a missing one.
	  try {
	    licenseKey = GetDesignTimeLicenseKey(context, type); // May return null.
	  }
	  catch (Exception e) {
	    if (InstallUtil.DebugLicense) {
	      Trace.WriteLine("Exception occured when looking for design-time license.", "Licensing");
	      Trace.WriteLine(e.Message, "Licensing");
	    }
	    if (allowExceptions)
	      throw new LicenseException(type, instance, "A corrupted license key was located.", e);
	    return null;
	  }
	  if (InstallUtil.DebugLicense)
	    Trace.WriteLineIf(licenseKey == null, "Design-time license not found.", "Licensing");

	  // If design-time license not found, look elsewhere.
	  if (!runtime && licenseKey == null) {
	    if (InstallUtil.DebugLicense)
	      Trace.WriteLine("Searching design-time license in calling assemblies.", "Licensing");
	    licenseKey = GetSavedLicenseKeyInCallingAssemblies(context, type);
	    if (licenseKey != null)
	      runtime = true;
	  }
	  
	  if (licenseKey != null) {
	    // Design-time license has been found. Copy it to the context so that
	    // it can be used to generate the runtime license at compile time.
	    context.SetSavedLicenseKey(type, licenseKey);
	  }
	}
	
	// If licenseKey is still null, we can't go any further.
	if (licenseKey == null) {
	  if (InstallUtil.DebugLicense)
	    Trace.WriteLine("No license was found.", "Licensing");
	  // With allowExceptions false, this failure and every one below return null instead of
	  // throwing.
	  if (allowExceptions)
	    throw new LicenseException(type, instance, "No appropriate license key was located.");
	  return null;
	}

	if (InstallUtil.DebugLicense)
	  Trace.WriteLine("License found.", "Licensing");

	// Now that we have a license, validate it.
	try {
	  // Validation rejects a key only by throwing. Any exception becomes either a LicenseException
	  // with it as the inner exception or a null result.
	  ValidateLicenseKey(type, licenseKey, runtime);
	} 
	catch (Exception e) {
	  if (InstallUtil.DebugLicense) {
	    Trace.WriteLine("Exception occured when validating license.", "Licensing");
	    Trace.WriteLine(e.Message, "Licensing");
	  }
	  if (allowExceptions)
	    throw new LicenseException(type, instance, "Cannot validate license.", e);
	  return null;
	}

	// A null License from the subclass is treated as a refusal.
	License lic = CreateLicense(type, licenseKey, runtime);
	if (lic == null) {
	  if (InstallUtil.DebugLicense)
	    Trace.WriteLine("Cannot create license.", "Licensing");
	  if (allowExceptions)
	    throw new LicenseException(type, instance, "License could not be granted.");
	  return null;
	}
	return lic;
      }
      finally {
	if (InstallUtil.DebugLicense) {
	  Trace.WriteLine("Leaving CustomLicenseProvider.GetLicense", "Licensing");
	  // The flush runs on every exit, including an exit by exception, so the trace log is
	  // complete.
	  Trace.Flush();
	}
      }	
    }

    /// <summary>
    /// Returns an encrypted key for the type from a design-time source, or null. If it throws,
    /// GetLicense treats the key as corrupted.
    /// </summary>
    protected abstract string GetDesignTimeLicenseKey(LicenseContext context, Type type);
    /// <summary>
    /// Must throw to reject the key; returning normally accepts it.
    /// </summary>
    protected abstract void ValidateLicenseKey(Type type, string licenseKey, bool runtime);
    /// <summary>
    /// May return null to refuse the license.
    /// </summary>
    protected abstract License CreateLicense(Type type, string licenseKey, bool runtime);
  }

  /// <summary>
  /// License holding the encrypted key string as LicenseKey and, when that string decrypts and
  /// parses, the parsed Key whose evaluation, edition and expiry values the properties expose.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  sealed internal class ILOGLicense : License
  {
    ILOGLicenseProvider _owner;
    string _cryptedKey;
    Key _key;
    
    internal ILOGLicense(ILOGLicenseProvider owner, string key)
    {
      _owner = owner;
      _cryptedKey = key;
      // A key that cannot be decrypted or parsed leaves _key null rather than failing
      // construction.
      try {
	string decrypted = CryptUtil.DecryptKey(key);
	_key = new Key(decrypted);
      }
      catch (Exception) {
	_key = null;
      }
    }

    public bool IsEval
    {
      get { return _key.IsEvaluation; }
    }
    public bool IsEnterprise
    {
      get { return _key.IsEnterprise; }
    }

    public System.DateTime ExpirationDate
    {
      get { return _key.ExpirationDate; }
    }

    public override string LicenseKey
    {
      get { return _cryptedKey; }
    }

    /// <summary>
    /// Holds no resources, so there is nothing to release.
    /// </summary>
    public override void Dispose()
    {
    }
  }

  /// <summary>
  /// Implements the three abstract steps for keys stored encrypted and parsed into Key objects.
  /// Each key is checked against the ProductInfo that a subclass reports for the licensed type.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public abstract class ILOGLicenseProvider : CustomLicenseProvider
  {
    /// <summary>
    /// Title only appears in error messages. Name and Version select the registry entry and must
    /// match the key's product and minimum version.
    /// </summary>
    public struct ProductInfo
    {
      public string  Title;
      public string  Name;
      public float   Version;

      public ProductInfo(String title, string name, float version)
      {
	Title = title;
	Name = name;
	Version = version;
      }
    }
    
    public abstract ProductInfo GetProductInfo(Type type);

    /// <summary>
    /// Throws LicenseException to reject the key. Product names must match exactly and the key
    /// version must be at least the product version, so key 3.5 passes product 3 but key 2 fails.
    /// Evaluation keys need a duration option and must be unexpired in either mode. Other keys in
    /// design mode must be unexpired and match the host ID. At runtime they skip those checks when
    /// a deploymentEnabled option is present, and otherwise face the same two checks.
    /// </summary>
    public virtual void ValidateILMKey(Type type, object ilmkey, bool runtime)
    {
      if (InstallUtil.DebugLicense)
        Trace.WriteLine("Entering ILOGLicenseProvider.ValidateILMKey", "Licensing");
      try {
	Key key = ilmkey as Key;
	
	ProductInfo prodInfo = GetProductInfo(type);
	if (!key.Product.Equals(prodInfo.Name))
	  throw new LicenseException(type, null, prodInfo.Title + " : Key not valid for this product.");
	else if (key.ProductVersion < prodInfo.Version)
	  throw new LicenseException(type, null, prodInfo.Title + " : Key not valid for this version.");
	else if (key.IsEvaluation) {
	  int duration;
	  if (!key.HasOption("duration", out duration))
	    throw new LicenseException(type, null, prodInfo.Title + " : Not a valid key.");
	  else if (key.Expired)
	    throw new LicenseException(type, null, prodInfo.Title + " : Key has expired.");
	}
	else {
	  if (!runtime) {
	    if (key.Expired)
	      throw new LicenseException(type, null, prodInfo.Title + " : Key has expired.");
	    else if (!key.ValidHostID)
	      throw new LicenseException(type, null, prodInfo.Title + " : Hostname is not valid.");
	  }
	  else {
	    int deployment;
	    // Deployment enabled : no validation
	    if (!key.HasOption("deploymentEnabled", out deployment)) {
	      // Deployment not enabled : runtime license check
	      if (key.Expired)
		throw new LicenseException(type, null, prodInfo.Title + " : Key has expired.");
	      else if (!key.ValidHostID)
		throw new LicenseException(type, null, prodInfo.Title + " : Hostname is not valid.");
	    }
	  }
	}
      }
      finally {
	if (InstallUtil.DebugLicense)
	  Trace.WriteLine("Leaving ILOGLicenseProvider.ValidateILMKey", "Licensing");
      }
    }
    
    /// <summary>
    /// Looks in the user license store first and the machine store second. The found key is
    /// re-encrypted so it has the same form as keys saved in license resources, which
    /// ValidateLicenseKey decrypts.
    /// </summary>
    [RegistryPermission(SecurityAction.Assert, Unrestricted = true)]
    protected override string GetDesignTimeLicenseKey(LicenseContext context, Type type)
    {
      if (InstallUtil.DebugLicense)
        Trace.WriteLine("Entering ILOGLicenseProvider.GetDesignTimeLicenseKey", "Licensing");
      string licenseKey;
      LicenseDatabase database;
      
      try {
	ProductInfo prodInfo = GetProductInfo(type);
	
	if (InstallUtil.DebugLicense) {
	  Trace.WriteLine("Product : " + prodInfo.Name, "Licensing");
	  Trace.WriteLine("Version : " + prodInfo.Version.ToString(), "Licensing");
	}
	
	if (InstallUtil.DebugLicense)
	  Trace.WriteLine("Searching into user registry.");
	database = new LicenseDatabase(false);
	licenseKey = database.GetLicenseKey(prodInfo.Name, prodInfo.Version);
	if (InstallUtil.DebugLicense)
	  Trace.WriteLineIf(licenseKey != null, "License found into user registry.", "Licensing");
	if (licenseKey == null) {
	  if (InstallUtil.DebugLicense)
	    Trace.WriteLine("Searching into machine registry.");
	  LicenseDatabase machineLicenseDatabase = new LicenseDatabase(true);
	  licenseKey = machineLicenseDatabase.GetLicenseKey(prodInfo.Name, prodInfo.Version);
	  if (InstallUtil.DebugLicense)
	    Trace.WriteLineIf(licenseKey != null, "License found into machine registry.", "Licensing");
	}
	if (InstallUtil.DebugLicense)
	  Trace.WriteLineIf(licenseKey == null, "No license found in registry.", "Licensing");
	return (licenseKey == null) ? null : CryptUtil.EncryptKey(licenseKey);
      }
      finally {
	if (InstallUtil.DebugLicense)
	  Trace.WriteLine("Leaving ILOGLicenseProvider.GetDesignTimeLicenseKey", "Licensing");
      }
    }

    /// <summary>
    /// A key that does not decrypt and one that decrypts but does not parse into a Key both produce
    /// the same "Not a valid key" LicenseException, before any product checks run.
    /// </summary>
    protected override void ValidateLicenseKey(Type type, string licenseKey, bool runtime)
    {
      string key = null;
      try {
        key = CryptUtil.DecryptKey(licenseKey);
      }
      catch (Exception) {
	// The key is not a crypted key.
	}
      if (key == null) {
	ProductInfo prodInfo = GetProductInfo(type);
	throw new LicenseException(type, null, prodInfo.Title + " : Not a valid key.");
      }

      Key k = null;
      try {
	k = new Key(key);  // Raises an exception if the key is not valid.
      }
      catch (Exception) {
	ProductInfo prodInfo = GetProductInfo(type);
	throw new LicenseException(type, null, prodInfo.Title + " : Not a valid key.");
      }
      ValidateILMKey(type, k, runtime);
    }

    /// <summary>
    /// A constructor exception becomes null, which GetLicense reports as "License could not be
    /// granted".
    /// </summary>
    protected override License CreateLicense(Type type, string licenseKey, bool runtime)
    {
      try {
	return new ILOGLicense(this, licenseKey);
      }
      catch (Exception) {
	return null;
      }
    }
  }

  /// <summary>
  /// Reports the Windows Forms product identity. It differs from the web forms provider only in the
  /// product name.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class ILOGWinFormsLicenseProvider : ILOGLicenseProvider
  {
    static readonly string ProductTitle = "ILOG Gantt for .NET";
    static readonly string ProductName = "Gantt.NET";
    static readonly float  ProductVersion = 3f;

    public override ProductInfo GetProductInfo(Type type)
    {
      return new ProductInfo(ILOGWinFormsLicenseProvider.ProductTitle, 
			     ILOGWinFormsLicenseProvider.ProductName,
			     ILOGWinFormsLicenseProvider.ProductVersion);
    }
  }

  /// <summary>
  /// Web forms counterpart with the same title and version but its own product name, so a key for
  /// one provider fails the other's product check.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class ILOGWebFormsLicenseProvider : ILOGLicenseProvider
  {
    static readonly string ProductTitle = "ILOG Gantt for .NET";
    static readonly string ProductName = "Gantt.ASPNET";
    static readonly float  ProductVersion = 3f;

    public override ProductInfo GetProductInfo(Type type)
    {
      return new ProductInfo(ILOGWebFormsLicenseProvider.ProductTitle, 
			     ILOGWebFormsLicenseProvider.ProductName,
			     ILOGWebFormsLicenseProvider.ProductVersion);
    }
  }
}
