// Stand-in for the host SDK's control points of a NURBS curve, kept in memory.
using System.Collections;
using System.Collections.Generic;

namespace Rhino.Geometry.Collections
{
  public class NurbsCurvePointList : IEnumerable<ControlPoint>
  {
    readonly List<ControlPoint> m_points = new List<ControlPoint>();

    public int Count => m_points.Count;

    public ControlPoint this[int index] { get => m_points[index]; set => m_points[index] = value; }

    internal void Add(ControlPoint point) => m_points.Add(point);

    public bool SetPoint(int index, Point3d point)
    {
      if (index < 0 || index >= m_points.Count)
        return false;
      m_points[index] = new ControlPoint(point, m_points[index].Weight);
      return true;
    }

    public IEnumerator<ControlPoint> GetEnumerator() => m_points.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    /// <summary>The control points' locations in order.</summary>
    public Polyline ControlPolygon() => new Polyline(m_points.ConvertAll(p => p.Location));
  }
}
