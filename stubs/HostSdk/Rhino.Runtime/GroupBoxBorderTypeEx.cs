// Stand-in for the host SDK's GroupBoxBorderTypeEx: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Runtime
{
  public enum GroupBoxBorderTypeEx
  {
    Left,
    Right,
    Bottom,
    Top,
  }
}
