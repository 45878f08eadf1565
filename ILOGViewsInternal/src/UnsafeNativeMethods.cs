/*
 * Declares Win32 window, GDI, volume and monitor functions and wraps a few of them in helpers. The
 * class-level Assert for unmanaged code stops the permission check at this class, so callers need
 * not hold that permission to use these calls. GetHostID returns the volume serial of the first
 * fixed drive among C, A and D, and Key.ValidHostID compares a node key's optional key with it.
 * GetWorkingArea asks for the monitor nearest a screen point and converts that monitor's work
 * rectangle into a Rectangle.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;

using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace ILOG.Views.Internal {
    [EditorBrowsable(EditorBrowsableState.Never)]
	[SecurityPermission(SecurityAction.Assert,
						Flags=SecurityPermissionFlag.UnmanagedCode)]
    internal sealed class UnsafeNativeMethods {

		/// <summary>
		/// The private constructor prevents instances; every member is static.
		/// </summary>
		private UnsafeNativeMethods() {}

		[DllImport("user32",
					EntryPoint="ScrollWindow")]
		public static extern bool ScrollWindow(
				IntPtr hWnd, int nXAmount, int nYAmount,
				ref RECT rectScrollRegion, ref RECT rectClip);

		[DllImport("user32.dll", EntryPoint="MessageBeep")]
		public static extern bool MessageBeep(int type);

		[DllImport("user32.dll",EntryPoint="MsgWaitForMultipleObjects")]
		public static extern int MsgWaitForMultipleObjects(
			int nCount, int pHandles, bool bWaitAll, int dwMilliseconds,
			int dwWakeMask);
		
		[DllImport("gdi32.dll")]
		public static extern int GetDeviceCaps(
			[In]IntPtr hDc,	[In]int nIndex);
		
		[DllImport("gdi32.dll")]
		public static extern bool DeleteObject([In]IntPtr hobject );
		
		[DllImport("gdi32.dll")]
		public static extern IntPtr CreateRectRgn(
			[In]int nLeftRect,  [In]int nTopRect,
			[In]int nRightRect, [In]int nBottomRect);
		
		[DllImport("gdi32.dll")]
		public static extern int SelectClipRgn(
			[In]IntPtr hdc, [In]IntPtr hrgn);
		
		[DllImport("gdi32.dll")]
		public static extern int SaveDC([In]IntPtr hdc);
		
		[DllImport("gdi32.dll")]
		public static extern bool RestoreDC([In]IntPtr hdc, int nSaveDC);
		
		[DllImport("gdi32.dll")]
		public static extern int SetMapMode( [In]IntPtr hdc, int fnMapMode );
		
		[DllImport("gdi32.dll")]
		public static extern int SetViewportOrgEx(
			[In]IntPtr hdc, [In]int x, [In]int y, [In]IntPtr lpPoint );
		
		[DllImport("gdi32.dll")]
		public static extern int SetViewportExtEx(
			[In]IntPtr hdc, [In]int xExtent, [In]int yExtent, [In]IntPtr lpSize );
		
		[DllImport("gdi32.dll")]
		public static extern int SetWindowOrgEx(
			[In]IntPtr hdc, [In]int x, [In]int y, [In]IntPtr lpPoint );
		
		[DllImport("gdi32.dll")]
		public static extern int SetWindowExtEx(
			[In]IntPtr hdc, [In]int xExtent, [In]int yExtent, [In]IntPtr lpSize );
		
		[DllImport("User32.dll",CharSet=CharSet.Auto)]
		public static extern int ShowWindow(IntPtr hWnd,short cmdShow);

		[DllImport("User32.dll",CharSet=CharSet.Auto)]
		public static extern bool SystemParametersInfo(
			[In]int uiAction, [In]int uiParam,
			ref IntPtr pvParam, [In]int fWinIni);

		[DllImport("kernel32.dll")]
		private static extern long GetVolumeInformation(
			string PathName, StringBuilder VolumeNameBuffer,
			uint VolumeNameSize, ref uint VolumeSerialNumber,
			ref uint MaximumComponentLength,
			ref uint FileSystemFlags,
			StringBuilder FileSystemNameBuffer,
			uint FileSystemNameSize);

		[DllImport("kernel32.dll")]
		private static extern int GetDriveType(string PathName);
		
		// MonitorFromPoint API
        [DllImport("user32", EntryPoint="MonitorFromPoint")]
		public static extern IntPtr MonitorFromPoint(POINT p, int mode);

        // GetMonitorInfo
        [DllImport("user32", EntryPoint="GetMonitorInfo")]
        private static extern IntPtr GetMonitorInfo([In] IntPtr monitor, [Out] MONITORINFO info);


		public static string GetVolumeSerial(string strDriveLetter)
		{
			uint serialNum = 0;
			uint maxCompLen = 0;
			StringBuilder VolLabel = new StringBuilder( 256); // Label
			uint VolFlags = 0;
			StringBuilder FSName = new StringBuilder( 256); // File System Name
			// A bare letter becomes a root path, e.g. "C" becomes "C:\".
			strDriveLetter += ":\\";
			long Ret = GetVolumeInformation(strDriveLetter, VolLabel, (uint)VolLabel.Capacity,
				ref serialNum, ref maxCompLen, ref VolFlags, FSName, (uint)FSName.Capacity);
			// The serial is formatted as lowercase hex without leading zeros, e.g. 0x1A2B gives
			// "1a2b".
			return serialNum.ToString("x",System.Globalization.CultureInfo.InvariantCulture);
		}
		
		static private bool IsHardDrive(char drive)
		{
			// DRIVE_FIXED (3) is the GetDriveType result for a fixed disk, so removable, network
			// and missing drives are skipped.
			return (GetDriveType(drive+":\\") == DRIVE_FIXED);
		}
		
		const int DRIVE_FIXED = 3;

		/// <summary>
		/// Passing this mode makes MonitorFromPoint return the nearest monitor even for a point
		/// outside every screen.
		/// </summary>
		const int MONITOR_DEFAULTTONEAREST = 2;

		public static string GetHostID()
		{
			// Drives are checked in the order C, A, D; when none is fixed, the constant "ffffffff"
			// is returned.
			if (IsHardDrive('C'))
				return GetVolumeSerial("C");
			else {
				if (IsHardDrive('A'))
					return GetVolumeSerial("A");
				else {
					if (IsHardDrive('D'))
						return GetVolumeSerial("D");
					else
						return "ffffffff";
				}
			}
		}

		// Expose the Working Area of the current screen.
        public static Rectangle GetWorkingArea(Point p) {
            IntPtr  monitor  = MonitorFromPoint(new POINT(p.X, p.Y), MONITOR_DEFAULTTONEAREST);
            MONITORINFO info = new MONITORINFO();
            // GetMonitorInfo fills info in place, and its rcWork is the monitor's work area, which
            // excludes the taskbar.
            GetMonitorInfo((IntPtr)new HandleRef(null, monitor), info);
            return Rectangle.FromLTRB(info.rcWork.left, info.rcWork.top, info.rcWork.right, info.rcWork.bottom);
        }
    }
}
