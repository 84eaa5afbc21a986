// Stand-in for the host SDK's RhinoPageHooks: the host's native page made for a plug-in's options page (its pointer
// holds the page: the host's dialogs show it).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Rhino.UI
{
  public static class RhinoPageHooks
  {
    public static IntPtr NewIRhinoOptionsPagePointer(Rhino.UI.OptionsDialogPage dlg, uint doc_serial) => dlg == null ? IntPtr.Zero : GCHandle.ToIntPtr(GCHandle.Alloc(dlg));
  }
}
