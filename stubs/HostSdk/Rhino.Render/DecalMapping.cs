// Stand-in for the host SDK's DecalMapping: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public enum DecalMapping
  {
    Spherical,
    Cylindrical,
    Planar,
    UV,
  }
}
