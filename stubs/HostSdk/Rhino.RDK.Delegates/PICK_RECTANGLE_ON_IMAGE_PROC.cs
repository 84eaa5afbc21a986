// Stand-in for the host SDK's PICK_RECTANGLE_ON_IMAGE_PROC: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate int PICK_RECTANGLE_ON_IMAGE_PROC(int serialNumber, ref int left, ref int top, ref int right, ref int bottom);
}
