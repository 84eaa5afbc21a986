// Stand-in for the host SDK's SET_BOOL_PROC: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate void SET_BOOL_PROC(int sn, int bShow);
}
