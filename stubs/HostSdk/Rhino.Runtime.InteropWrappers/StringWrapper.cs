// Stand-in for the host SDK's native string holder: native code would fill it; here it holds what was set.
using System;
using System.Runtime.InteropServices;

namespace Rhino.Runtime.InteropWrappers
{
  public class StringWrapper : IDisposable
  {
    GCHandle m_handle;

    public StringWrapper() { m_handle = GCHandle.Alloc(this); }

    public StringWrapper(string s) : this() { Value = s ?? ""; }

    public IntPtr NonConstPointer => GCHandle.ToIntPtr(m_handle);

    internal string Value { get; set; } = "";

    public override string ToString() => Value;

    /// <summary>The text of the holder a pointer of this host points to; null for a null pointer.</summary>
    public static string GetStringFromPointer(IntPtr pConstON_wString) => pConstON_wString == IntPtr.Zero ? null : (GCHandle.FromIntPtr(pConstON_wString).Target as StringWrapper)?.Value;

    /// <summary>Puts the text into the holder a pointer of this host points to; a null pointer is passed over.</summary>
    public static void SetStringOnPointer(IntPtr pString, string s)
    {
      if (pString != IntPtr.Zero && GCHandle.FromIntPtr(pString).Target is StringWrapper wrapper)
        wrapper.Value = s ?? "";
    }

    public void Dispose()
    {
      if (m_handle.IsAllocated)
        m_handle.Free();
    }

    public IntPtr ConstPointer => NonConstPointer;

    public static void SetStringOnPointer(IntPtr sFilenameInOut, object value) { }
  }
}
