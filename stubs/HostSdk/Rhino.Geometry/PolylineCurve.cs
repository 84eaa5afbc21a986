// Stand-in for the host SDK's polyline curve: its points joined by straight segments.
using System.Collections.Generic;

namespace Rhino.Geometry
{
  public class PolylineCurve : Curve
  {
    readonly List<Point3d> m_points;

    public PolylineCurve(IEnumerable<Point3d> points) { m_points = new List<Point3d>(points); }

    public int PointCount => m_points.Count;

    public Point3d Point(int index) => m_points[index];

    public override Point3d PointAtStart => m_points.Count > 0 ? m_points[0] : Point3d.Unset;

    public override Point3d PointAtEnd => m_points.Count > 0 ? m_points[m_points.Count - 1] : Point3d.Unset;

    public override bool Transform(Transform xform)
    {
      for (int i = 0; i < m_points.Count; i++)
        m_points[i] = xform * m_points[i];
      return true;
    }
  }
}
