/*
 * Imports User32 DestroyIcon, which Shell32.GetFileIcon calls to release each shell icon handle.
 */
using System;
using System.Runtime.InteropServices;

namespace Tutorials
{
  static class UnsafeNativeMethods
  {
    [DllImport("User32.dll")]
    public static extern int DestroyIcon(IntPtr hIcon);
  }
}
