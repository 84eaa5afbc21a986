// Stand-in for the host SDK's SET_SELECTION_PROC: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate int SET_SELECTION_PROC(int sn, IntPtr pcec);
}
