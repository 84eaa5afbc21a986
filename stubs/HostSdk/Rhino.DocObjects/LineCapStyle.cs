// Stand-in for the host SDK's LineCapStyle: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.DocObjects
{
  public static class LineCapStyle
  {
    public static object Flat { get; set; }
  }
}
