// Stand-in for the host SDK's VOID_SET_INT_INT_INT_PROC: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate void VOID_SET_INT_INT_INT_PROC(int serialNumber, int width, int height);
}
