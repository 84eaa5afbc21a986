// Stand-in for the host SDK's PEP_PICK_RECTANGLE_ON_IMAGE_PROC: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate int PEP_PICK_RECTANGLE_ON_IMAGE_PROC(int serial, Guid session, ref int left, ref int top, ref int right, ref int bottom);
}
