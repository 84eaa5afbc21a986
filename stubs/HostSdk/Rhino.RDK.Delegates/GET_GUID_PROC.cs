// Stand-in for the host SDK's GET_GUID_PROC: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate Guid GET_GUID_PROC(int sn);
}
