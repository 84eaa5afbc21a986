// Stand-in for the host SDK's NURBS curve control point list.
using System.Collections.Generic;

namespace Rhino.Geometry.Collections
{
  public class NurbsCurvePointList
  {
    readonly List<ControlPoint> m_points = new List<ControlPoint>();

    internal NurbsCurvePointList() { }

    public int Count => m_points.Count;

    public ControlPoint this[int index]
    {
      get => m_points[index];
      set => m_points[index] = value;
    }
  }
}
