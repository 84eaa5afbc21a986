// Stand-in for the host SDK's LineJoinStyle: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.DocObjects
{
  public static class LineJoinStyle
  {
    public static object Bevel { get; set; }
  }
}
