// Stand-in for the host SDK's ADD_SUBMENU_PROC: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate IntPtr ADD_SUBMENU_PROC(int serial, IntPtr wszCaption);
}
