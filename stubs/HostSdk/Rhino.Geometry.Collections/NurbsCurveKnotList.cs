// Stand-in for the host SDK's knot vector of a NURBS curve, kept in memory.
using System.Collections.Generic;

namespace Rhino.Geometry.Collections
{
  public class NurbsCurveKnotList
  {
    readonly List<double> m_knots = new List<double>();

    public int Count => m_knots.Count;

    public double this[int index] { get => m_knots[index]; set => m_knots[index] = value; }

    internal void Add(double knot) => m_knots.Add(knot);

    /// <summary>The curve's order (degree + 1), which with its point count sets how many knots it has.</summary>
    internal int Order { get; set; }

    internal System.Func<int> PointCount;

    /// <summary>Evenly spaced knots, as many as the curve's points and order take (points + order - 2).</summary>
    public bool CreateUniformKnots(double knotSpacing)
    {
      var count = (PointCount?.Invoke() ?? 0) + Order - 2;
      if (knotSpacing <= 0 || count < 1)
        return false;
      m_knots.Clear();
      for (int i = 0; i < count; i++)
        m_knots.Add(i * knotSpacing);
      return true;
    }
  }
}
