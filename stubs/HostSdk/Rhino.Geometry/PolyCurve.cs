// Stand-in for the host SDK's poly curve: curves joined end to end; segment i spans the domain [i, i + 1].
using System.Collections.Generic;

namespace Rhino.Geometry
{
  public class PolyCurve : Curve
  {
    readonly List<Curve> m_segments = new List<Curve>();

    public int SegmentCount => m_segments.Count;

    public bool Append(Curve curve)
    {
      if (curve == null)
        return false;
      m_segments.Add(curve.DuplicateCurve());
      return true;
    }

    public bool Append(Line line) => Append(new LineCurve(line));

    public bool Append(Arc arc) => Append(new ArcCurve(arc));

    /// <summary>Appends the curve as one segment (as Append: this poly curve keeps no nesting).</summary>
    public bool AppendSegment(Curve curve) => Append(curve);

    /// <summary>The segment that holds the parameter (the last one for its end).</summary>
    public int SegmentIndex(double polycurveParameter) =>
      m_segments.Count == 0 ? -1 : System.Math.Max(0, System.Math.Min(m_segments.Count - 1, (int)System.Math.Floor(polycurveParameter)));

    /// <summary>The parameter on its segment of the poly curve's parameter.</summary>
    public double SegmentCurveParameter(double polycurveParameter)
    {
      var i = SegmentIndex(polycurveParameter);
      return i < 0 ? RhinoMath.UnsetValue : m_segments[i].Domain.ParameterAt(polycurveParameter - i);
    }

    public override Point3d PointAtStart => m_segments.Count > 0 ? m_segments[0].PointAtStart : Point3d.Unset;

    public override Point3d PointAtEnd => m_segments.Count > 0 ? m_segments[m_segments.Count - 1].PointAtEnd : Point3d.Unset;

    public override Interval Domain { get => m_segments.Count > 0 ? new Interval(0, m_segments.Count) : Interval.Unset; set { } }

    public override Point3d PointAt(double t)
    {
      if (m_segments.Count == 0)
        return Point3d.Unset;
      var i = System.Math.Max(0, System.Math.Min(m_segments.Count - 1, (int)System.Math.Floor(t)));
      var segment = m_segments[i];
      return segment.PointAt(segment.Domain.ParameterAt(t - i));
    }

    public override Vector3d TangentAt(double t)
    {
      if (m_segments.Count == 0)
        return Vector3d.Unset;
      var i = System.Math.Max(0, System.Math.Min(m_segments.Count - 1, (int)System.Math.Floor(t)));
      var segment = m_segments[i];
      return segment.TangentAt(segment.Domain.ParameterAt(t - i));
    }

    public Curve SegmentCurve(int index) => index >= 0 && index < m_segments.Count ? m_segments[index] : null;

    /// <summary>Copies of the segments.</summary>
    public Curve[] Explode() => m_segments.ConvertAll(s => s.DuplicateCurve()).ToArray();

    /// <summary>Segments here are never poly curves themselves: nothing to flatten.</summary>
    public bool RemoveNesting() => false;

    /// <summary>The sum of each segment's length over the part of subdomain it spans.</summary>
    public override double GetLength(Interval subdomain)
    {
      double t0 = System.Math.Min(subdomain.T0, subdomain.T1), t1 = System.Math.Max(subdomain.T0, subdomain.T1), length = 0;
      for (int i = 0; i < m_segments.Count; i++)
      {
        double a = System.Math.Max(t0, i), b = System.Math.Min(t1, i + 1);
        if (b > a)
        {
          var domain = m_segments[i].Domain;
          length += m_segments[i].GetLength(new Interval(domain.ParameterAt(a - i), domain.ParameterAt(b - i)));
        }
      }
      return length;
    }

    public override GeometryBase Duplicate()
    {
      var copy = new PolyCurve();
      foreach (var segment in m_segments)
        copy.Append(segment);
      return copy;
    }

    public override bool Transform(Transform xform)
    {
      var ok = true;
      foreach (var segment in m_segments)
        ok &= segment.Transform(xform);
      return ok;
    }
  }
}
