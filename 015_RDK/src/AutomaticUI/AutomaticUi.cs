/*
 * Wraps a native automatic-UI pointer so managed sections can ask whether the section with a given
 * id is hidden. Dispose, whether called directly or from the finalizer, only clears the stored
 * pointer. After that, IsSectionHidden returns false without calling native code.
 */
using System;
using Rhino.UI.Controls;

namespace RDK.AutomaticUI
{
  class AutomaticUi : IDisposable
  {
    private IntPtr m_cpp;
    public IntPtr CppPointer { get; private set; }

    public AutomaticUi(IntPtr pAutomaticUI)
    {
      m_cpp = pAutomaticUI;
    }

    ~AutomaticUi()
    {
      Dispose(false);
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    private void Dispose(bool bDisposing)
    {
      if (m_cpp != IntPtr.Zero)
      {
        m_cpp = IntPtr.Zero;
      }
    }

    public bool IsSectionHidden(int id)
    {
      if (m_cpp == IntPtr.Zero)
        return false;

      return UnsafeNativeMethods.AutomaticUi_IsSectionHidden(m_cpp, id);
    }
  }
}
