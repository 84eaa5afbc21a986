// Stand-in for the host SDK's wrapper of native host strings: this host has no native strings to read.
using System;

namespace Rhino.Runtime.InteropWrappers
{
  public class StringWrapper
  {
    /// <summary>The text of a native host string; null, since no native host string exists here.</summary>
    public static string GetStringFromPointer(IntPtr pConstON_wString) => null;
  }
}
