// Stand-in for the host SDK's mesh vertex list.
using System.Collections.Generic;

namespace Rhino.Geometry.Collections
{
  public class MeshVertexList : List<Point3f>
  {
    public int Add(double x, double y, double z)
    {
      base.Add(new Point3f((float)x, (float)y, (float)z));
      return Count - 1;
    }

    public int Add(Point3d point) => Add(point.X, point.Y, point.Z);
  }
}
