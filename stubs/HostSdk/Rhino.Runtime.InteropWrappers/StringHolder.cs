// Stand-in for the host SDK's native string holder: a pointer to it is what a native call would fill; here the
// caller of the pointer puts the text in (StringWrapper.SetStringOnPointer) and the holder keeps it.
using System;

namespace Rhino.Runtime.InteropWrappers
{
  public class StringHolder : IDisposable
  {
    readonly StringWrapper m_wrapper = new StringWrapper();

    public IntPtr NonConstPointer() => m_wrapper.NonConstPointer;

    public override string ToString() => m_wrapper.Value;

    /// <summary>The text a pointer of this host points to; null for a null pointer.</summary>
    public static string GetString(IntPtr pStringHolder) => StringWrapper.GetStringFromPointer(pStringHolder);

    public void Dispose() => m_wrapper.Dispose();
  }
}
