// Stand-in for the host SDK's SHOW_UNPACK_EMBEDDED_FILES_DIALOG_PROC: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate int SHOW_UNPACK_EMBEDDED_FILES_DIALOG_PROC(int serial, IntPtr sFolderOut);
}
