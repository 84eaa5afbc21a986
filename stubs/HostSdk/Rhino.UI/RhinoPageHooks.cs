// Stand-in for the host SDK's RhinoPageHooks: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI
{
  public static class RhinoPageHooks
  {
    public static IntPtr NewIRhinoOptionsPagePointer(Rhino.UI.OptionsDialogPage dlg, uint doc_serial) => default;
  }
}
