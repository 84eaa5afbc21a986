// Stand-in for the host SDK's GET_TAGS_WINDOW_PROC: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate int GET_TAGS_WINDOW_PROC(int serial, IntPtr pController, IntPtr pContentArray);
}
