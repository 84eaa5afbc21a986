// Stand-in for the host SDK's knot vector of a NURBS curve, kept in memory.
using System.Collections.Generic;

namespace Rhino.Geometry.Collections
{
  public class NurbsCurveKnotList
  {
    readonly List<double> m_knots = new List<double>();

    public int Count => m_knots.Count;

    public double this[int index] { get => m_knots[index]; set => m_knots[index] = value; }
  }
}
