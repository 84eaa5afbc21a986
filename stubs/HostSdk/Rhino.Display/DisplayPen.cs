// Stand-in for the host SDK's DisplayPen: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Display
{
  public class DisplayPen
  {
    public object JoinStyle { get; set; }
    public object CapStyle { get; set; }
    public int Thickness { get; set; }
    public object Color { get; set; }
  }
}
