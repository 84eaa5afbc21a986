// Stand-in for the host SDK's SHOW_CONTENT_NEW_EXISTING_BROWSER_PROC: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate int SHOW_CONTENT_NEW_EXISTING_BROWSER_PROC(int serial, IntPtr parms);
}
