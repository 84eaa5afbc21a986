// Stand-in for the host SDK's quad-remesh symmetry axes, as flags.
using System;

namespace Rhino.Geometry
{
  [Flags]
  public enum QuadRemeshSymmetryAxis
  {
    None = 0,
    X = 1,
    Y = 2,
    Z = 4
  }
}
