/*
 * Declares the assembly CLS-compliant and defines a sequential-layout struct matching the Win32
 * OSVERSIONINFO record, whose last string field marshals as an inline 128-character buffer.
 */
using System;
using System.Management;
using System.Runtime.InteropServices;

[assembly: CLSCompliant(true)]
namespace ModelServerTypes
{
	/// <summary>
	/// Summary description for Platform API Info.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct OSVERSIONINFO
	{
		public int dwOSVersionInfoSize;
		public int dwMajorVersion;
		public int dwMinorVersion;
		public int dwBuildNumber;
		public int dwPlatformId;
		[MarshalAs(UnmanagedType.ByValTStr,SizeConst=128)]
		public string szCSDVersion;
	}//OSVERSIONINFO
}//ModelServerTypes
