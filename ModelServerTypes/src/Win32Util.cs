/*
 * Exposes kernel32's GetTempFileName as a managed call that returns the generated path, or throws
 * with the Win32 error code.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace ModelServerTypes
{ 
  public class Win32Util
  {
    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError=true)]
    private static extern uint GetTempFileName(string lpPathName, string lpPrefixString, uint uUnique,
      [Out] StringBuilder lpTempFileName);

    public static string GetTempFileName(string basePath, string prefix)
    {
      StringBuilder sb = new StringBuilder(260);
      // Passing zero for uUnique makes Windows choose the number and create the empty file.
      if (GetTempFileName(basePath, prefix, (uint)0, sb) == 0)
      {
        throw new Exception("Win32 Error: " + Marshal.GetLastWin32Error());
      }
      return sb.ToString();
    }
  }
}
