// Stand-in for the host SDK's polyline value: its points in order.
using System.Collections.Generic;

namespace Rhino.Geometry
{
  public class Polyline : List<Point3d>
  {
    public Polyline() { }

    public Polyline(IEnumerable<Point3d> points) : base(points) { }
  }
}
