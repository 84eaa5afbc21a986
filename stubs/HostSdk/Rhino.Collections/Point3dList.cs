// Stand-in for the host SDK's point list: a plain list of points.
using System.Collections.Generic;
using Rhino.Geometry;

namespace Rhino.Collections
{
  public class Point3dList : List<Point3d>
  {
    public Point3dList() { }

    public Point3dList(IEnumerable<Point3d> points) : base(points) { }
  }
}
