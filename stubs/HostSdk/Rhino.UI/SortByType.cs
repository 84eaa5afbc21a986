// Stand-in for the host SDK's SortByType: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI
{
  public enum SortByType
  {
    Layer,
    Group,
    Intensity,
    Falloff,
    LightType,
    Name,
  }
}
