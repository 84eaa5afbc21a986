// Stand-in for the host SDK's native window wrapper: a window handle a dialog can be owned by.
using System;

namespace RhinoWindows.Forms.WindowsInterop
{
  public class ProxyParentWindow : System.Windows.Forms.IWin32Window
  {
    public ProxyParentWindow(IntPtr handle) { Handle = handle; }

    public IntPtr Handle { get; }
  }
}
