// Stand-in for the host SDK's PEP_PICK_POINT_ON_IMAGE_PROC: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate int PEP_PICK_POINT_ON_IMAGE_PROC(int serial, Guid session, int type, ref int x, ref int y);
}
