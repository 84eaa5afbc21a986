/*
 * Wraps a native content editor pointer, which Find looks up by uuid. Find returns null when the
 * native lookup gives a zero pointer. Dispose and the finalizer only reset the stored pointer to
 * zero, so CppPointer reads IntPtr.Zero afterwards, and calling Dispose again does nothing.
 */
namespace RDK.Panels.ContentEditor
{
  using Rhino;
  using Rhino.DocObjects;
  using Rhino.Render;
  using Rhino.Render.DataSources;
  using System;
  using System.Collections.Concurrent;
  using System.Runtime.InteropServices;

  sealed class RdkContentEditor: IDisposable
  {
    IntPtr m_cpp = IntPtr.Zero;

    public IntPtr CppPointer
    {
      get { return m_cpp; }
    }

    public RdkContentEditor(IntPtr pContentEditor)
    {
      m_cpp = pContentEditor;
    }

    ~RdkContentEditor()
    {
        Dispose(false);
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    void Dispose(bool bDisposing)
    {
      if(m_cpp!=IntPtr.Zero)
      {
        m_cpp = IntPtr.Zero;
      }
    }

    public static RdkContentEditor Find(Guid uuid)
    {
      // Create a .NET wrapper around the CRhRdkContentEditorBase.
      IntPtr pCppEditor = UnsafeNativeMethods.IRhRdkContentEditor_Find(uuid);

      if (pCppEditor != IntPtr.Zero)
        return new RdkContentEditor(pCppEditor);

      return null;
    }
  }
}
