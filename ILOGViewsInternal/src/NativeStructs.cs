using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace ILOG.Views.Internal
{
	/// <summary>
	/// Win32 RECT, as ScrollWindow and GetMonitorInfo take it.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct RECT
	{
		public int left;
		public int top;
		public int right;
		public int bottom;

		public RECT(Rectangle r)
		{
			left = r.Left;
			top = r.Top;
			right = r.Right;
			bottom = r.Bottom;
		}
	}

	/// <summary>
	/// Win32 POINT, passed by value to MonitorFromPoint.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct POINT
	{
		public int x;
		public int y;

		public POINT(int x, int y)
		{
			this.x = x;
			this.y = y;
		}
	}

	/// <summary>
	/// Win32 MONITORINFO. A class, so that GetMonitorInfo fills the instance it is handed.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal class MONITORINFO
	{
		public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));
		public RECT rcMonitor = new RECT();
		public RECT rcWork = new RECT();
		public int dwFlags = 0;
	}
}

// Imported by Drawing/DrawUtil.cs; the Win32 declarations it uses live in ILOG.Views.Internal.
namespace ILOG.Views.Internal.Windows
{
}
