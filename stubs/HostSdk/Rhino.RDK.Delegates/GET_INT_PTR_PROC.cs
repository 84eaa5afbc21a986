// Stand-in for the host SDK's GET_INT_PTR_PROC: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate IntPtr GET_INT_PTR_PROC(int sn);
}
