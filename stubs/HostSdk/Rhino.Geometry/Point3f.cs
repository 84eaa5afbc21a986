// Stand-in for the host SDK's 3-D point (single precision), as mesh vertices hold it.
using System;

namespace Rhino.Geometry
{
  public struct Point3f
  {
    public float X, Y, Z;

    public Point3f(float x, float y, float z) { X = x; Y = y; Z = z; }

    public override string ToString() => FormattableString.Invariant($"{X},{Y},{Z}");
  }
}
