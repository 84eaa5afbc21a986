// Stand-in for the host SDK's BOOL_INT_PROC: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate int BOOL_INT_PROC(int serialNumber);
}
