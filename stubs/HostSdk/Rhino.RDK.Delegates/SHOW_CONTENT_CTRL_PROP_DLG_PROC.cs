// Stand-in for the host SDK's SHOW_CONTENT_CTRL_PROP_DLG_PROC: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate int SHOW_CONTENT_CTRL_PROP_DLG_PROC(int serial, int bShowOn, int bShowAmount, int bShowChannel, IntPtr pvOn, IntPtr pvAmount, IntPtr pvMode, IntPtr pvCustom, IntPtr pvStrings);
}
