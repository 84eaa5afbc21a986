// Stand-in for the host SDK's OPEN_FLOATING_CONTENT_EDITOR_DIALOG_PROC: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate int OPEN_FLOATING_CONTENT_EDITOR_DIALOG_PROC(int serial, IntPtr pContentArray, IntPtr parent);
}
