// Stand-in for the host SDK's point cloud: its points.
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
  public class PointCloud : GeometryBase
  {
    readonly List<Point3d> m_points;

    public PointCloud(IEnumerable<Point3d> points) { m_points = points.ToList(); }

    public int Count => m_points.Count;

    public Point3d[] GetPoints() => m_points.ToArray();

    public override DocObjects.ObjectType ObjectType => DocObjects.ObjectType.PointSet;

    public override GeometryBase Duplicate() => new PointCloud(m_points);

    public override bool Transform(Transform xform)
    {
      for (int i = 0; i < m_points.Count; i++)
        m_points[i] = xform * m_points[i];
      return true;
    }
  }
}
