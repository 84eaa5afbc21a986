// Stand-in for the host SDK's ResolutionUnitSystem: the members the rendering-kit UI part calls. The unset value (0) is
// none of them: a render size in pixels, as the render settings show it until a unit is picked.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public enum ResolutionUnitSystem
  {
    Millimeters = 1,
    Centimeters,
    Inches,
  }
}
