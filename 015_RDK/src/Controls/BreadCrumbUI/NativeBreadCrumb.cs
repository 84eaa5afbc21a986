/*
 * Wraps a native bread crumb pointer from BreadCrumbImpl.NewNativeWrapper as an IBreadCrumb window
 * control, and deletes the native object on explicit disposal.
 */
using Rhino.UI.Controls;
using System;

namespace RDK.Controls.BreadCrumbUI
{
  class NativeBreadCrumb : WindowControl, IBreadCrumb
  {
    public IntPtr CppPointer { get; private set; }

    public NativeBreadCrumb(IntPtr cppPointer)
    {
      CppPointer = cppPointer;
    }

    private bool _isDisposed;
    protected override void Dispose(bool disposing)
    {
      if (!_isDisposed)
      {
        // Only an explicit Dispose deletes the native object; the finalizer path just marks the
        // wrapper disposed.
        if (disposing)
        {
          if (CppPointer != IntPtr.Zero)
          {
            UnsafeNativeMethods.CRdkCmnBreadCrumb_Delete(CppPointer);
          }
          CppPointer = IntPtr.Zero;
        }
      }
      _isDisposed = true;
    }

    public event System.EventHandler<Rhino.UI.Controls.DataSource.EventArgs> DataChanged;

    #region public methods
    /// <summary>
    /// The name of this Bread crumb class.
    /// </summary>
    public override string ToString()
    {
      // Shows the pointer in hex, or "null" when it is zero.
      return string.Format("RdkBreadCrumb = {0}",
                           (System.IntPtr.Zero == this.CppPointer) ? "null" : this.CppPointer.ToString("X"));
    }

    #endregion
  }
}
