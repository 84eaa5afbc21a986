// Stand-in for the host SDK's SET_GUID_PROC: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate void SET_GUID_PROC(int serial, Guid uuidData);
}
