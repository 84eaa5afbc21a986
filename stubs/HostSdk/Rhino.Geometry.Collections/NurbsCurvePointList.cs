// Stand-in for the host SDK's control points of a NURBS curve, kept in memory.
using System.Collections.Generic;

namespace Rhino.Geometry.Collections
{
  public class NurbsCurvePointList
  {
    readonly List<ControlPoint> m_points = new List<ControlPoint>();

    public int Count => m_points.Count;

    public ControlPoint this[int index] { get => m_points[index]; set => m_points[index] = value; }

    /// <summary>The control points' locations in order.</summary>
    public Polyline ControlPolygon() => new Polyline(m_points.ConvertAll(p => p.Location));
  }
}
