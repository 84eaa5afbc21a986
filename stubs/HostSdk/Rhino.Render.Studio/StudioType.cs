// Stand-in for the host SDK's StudioType: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render.Studio
{
  public enum StudioType
  {
    Automotive,
    Jewelry,
    IndustrialDesignColors,
    IndustrialDesignNeutral,
  }
}
