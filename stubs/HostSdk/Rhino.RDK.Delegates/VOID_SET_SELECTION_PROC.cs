// Stand-in for the host SDK's VOID_SET_SELECTION_PROC: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate void VOID_SET_SELECTION_PROC(int serial, IntPtr uuidData);
}
