using System;
using System.Reflection;
using System.Runtime.InteropServices;

[assembly: Guid("D4C660F9-0A08-46d7-AA90-2E157736258A")]

[assembly: AssemblyTitle("Bribevia.Windows.Forms.DynamicHelp.v2")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyCompany("Bribevia")]
[assembly: AssemblyProduct("Bribevia.Windows.Forms.DynamicHelp.v2")]
[assembly: AssemblyCopyright("Copyright © Bribevia Inc 2011")]
[assembly: AssemblyTrademark("")]
[assembly: CLSCompliant(true)]
[assembly: AssemblyVersion("2.0.0.0")]
