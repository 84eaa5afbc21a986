// Stand-in for the host SDK's ResolutionUnitSystem: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public enum ResolutionUnitSystem
  {
    Millimeters,
    Centimeters,
    Inches,
  }
}
