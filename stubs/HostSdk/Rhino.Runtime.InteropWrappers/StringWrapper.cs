// Stand-in for the host SDK's native string holder: native code would fill it; here it holds what was set, and
// this host has no native strings to read.
using System;
using System.Runtime.InteropServices;

namespace Rhino.Runtime.InteropWrappers
{
  public class StringWrapper : IDisposable
  {
    GCHandle m_handle;

    public StringWrapper() { m_handle = GCHandle.Alloc(this); }

    public IntPtr NonConstPointer => GCHandle.ToIntPtr(m_handle);

    internal string Value { get; set; } = "";

    public override string ToString() => Value;

    public void Dispose()
    {
      if (m_handle.IsAllocated)
        m_handle.Free();
    }

    /// <summary>The text of a native host string; null, since no native host string exists here.</summary>
    public static string GetStringFromPointer(IntPtr pConstON_wString) => null;
  }
}
