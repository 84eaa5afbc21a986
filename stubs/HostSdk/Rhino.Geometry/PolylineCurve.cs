// Stand-in for the host SDK's polyline curve: its points joined by straight segments.
using System.Linq;

namespace Rhino.Geometry
{
  public class PolylineCurve : Curve
  {
    readonly Polyline m_points;

    public PolylineCurve(System.Collections.Generic.IEnumerable<Point3d> points) { m_points = new Polyline(points); }

    public int PointCount => m_points.Count;

    public Point3d Point(int index) => m_points[index];

    public override Point3d PointAtStart => m_points[0];

    public override Point3d PointAtEnd => m_points[m_points.Count - 1];

    /// <summary>True when every point lies within the tolerance of the line through the ends.</summary>
    public override bool IsLinear(double tolerance)
    {
      var d = PointAtEnd - PointAtStart;
      if (!d.Unitize())
        return false;
      return m_points.All(p => { var v = p - PointAtStart; return (v - d * (v * d)).Length <= tolerance; });
    }

    public override GeometryBase Duplicate() => new PolylineCurve(m_points);

    public override bool Transform(Transform xform)
    {
      for (int i = 0; i < m_points.Count; i++)
        m_points[i] = xform * m_points[i];
      return true;
    }
  }
}
