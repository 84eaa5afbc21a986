// Stand-in for the host SDK's NURBS surface control point grid: the stand-in computes no control points (kernel
// work), so the grid is empty.
using System;

namespace Rhino.Geometry.Collections
{
  public class NurbsSurfacePointList
  {
    internal NurbsSurfacePointList() { }

    public int CountU => 0;

    public int CountV => 0;

    public ControlPoint GetControlPoint(int u, int v) => throw new ArgumentOutOfRangeException(nameof(u));

    public bool SetControlPoint(int u, int v, ControlPoint cp) => false;
  }
}
