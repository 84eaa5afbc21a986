// Stand-in for the host SDK's polyline curve: segment i spans the parameters [i, i + 1].
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
  public class PolylineCurve : Curve
  {
    readonly Polyline m_points;

    public PolylineCurve(IEnumerable<Point3d> points) { m_points = new Polyline(points); }

    public int PointCount => m_points.Count;

    public Point3d Point(int index) => m_points[index];

    public new bool TryGetPolyline(out Polyline polyline)
    {
      polyline = new Polyline(m_points);
      return true;
    }

    public Polyline ToPolyline() => new Polyline(m_points);

    public override Point3d PointAtStart => m_points.Count > 0 ? m_points[0] : Point3d.Unset;

    public override Point3d PointAtEnd => m_points.Count > 0 ? m_points[m_points.Count - 1] : Point3d.Unset;

    /// <summary>
    /// Assigning to Domain does nothing in this stub, so the parameters always stay 0 to the
    /// segment count; in RhinoCommon, setting a curve's domain reparameterizes the curve.
    /// </summary>
    public override Interval Domain { get => m_points.Count > 1 ? new Interval(0, m_points.SegmentCount) : Interval.Unset; set { } }

    public override bool IsClosed => m_points.IsClosed;

    public override Point3d PointAt(double t) => m_points.PointAt(t);

    /// <summary>The segment a parameter lies on; at a vertex, the segment that starts there (the last one at the end).</summary>
    int Segment(double t) => Math.Max(0, Math.Min(m_points.SegmentCount - 1, (int)Math.Floor(t)));

    public override Vector3d TangentAt(double t)
    {
      if (m_points.Count < 2)
        return Vector3d.Zero;
      var i = Segment(t);
      var direction = m_points[i + 1] - m_points[i];
      direction.Unitize();
      return direction;
    }

    public override double GetLength(Interval subdomain)
    {
      var a = Math.Max(Domain.T0, subdomain.Min);
      var b = Math.Min(Domain.T1, subdomain.Max);
      double length = 0;
      for (int i = 0; i < m_points.SegmentCount; i++)
      {
        var s0 = Math.Max(a, i);
        var s1 = Math.Min(b, i + 1);
        if (s1 > s0)
          length += (s1 - s0) * m_points[i].DistanceTo(m_points[i + 1]);
      }
      return length;
    }

    public override bool LengthParameter(double segmentLength, out double t)
    {
      t = RhinoMath.UnsetValue;
      if (m_points.Count < 2 || segmentLength < 0)
        return false;
      double walked = 0;
      for (int i = 0; i < m_points.SegmentCount; i++)
      {
        var length = m_points[i].DistanceTo(m_points[i + 1]);
        if (walked + length >= segmentLength || i == m_points.SegmentCount - 1)
        {
          t = i + (length > 0 ? Math.Min(1, (segmentLength - walked) / length) : 0);
          return true;
        }
        walked += length;
      }
      return false;
    }

    /// <summary>The next vertex in (t0, t1) where the direction turns; a polyline has no C0 break.</summary>
    public override bool GetNextDiscontinuity(Continuity continuityType, double t0, double t1, out double t)
    {
      t = RhinoMath.UnsetValue;
      if (continuityType == Continuity.C0_continuous || continuityType == Continuity.None)
        return false;
      for (int i = (int)Math.Floor(t0) + 1; i < t1 && i < m_points.SegmentCount; i++)
        if (i > t0 && (TangentAt(i - 1) - TangentAt(i)).Length > 1e-9)
        {
          t = i;
          return true;
        }
      return false;
    }

    public override bool ClosestPoint(Point3d testPoint, out double t)
    {
      t = RhinoMath.UnsetValue;
      var best = double.MaxValue;
      for (int i = 0; i < m_points.SegmentCount; i++)
      {
        new LineCurve(m_points[i], m_points[i + 1]).ClosestPoint(testPoint, out var s);
        var line = new Line(m_points[i], m_points[i + 1]);
        var u = line.Length > 0 ? s / line.Length : 0;
        var d = line.PointAt(u).DistanceTo(testPoint);
        if (d < best)
        {
          best = d;
          t = i + u;
        }
      }
      return m_points.Count > 1;
    }

    /// <summary>True when every point lies within the tolerance of the line through the ends.</summary>
    public override bool IsLinear(double tolerance)
    {
      var d = PointAtEnd - PointAtStart;
      if (!d.Unitize())
        return false;
      return m_points.All(p => { var v = p - PointAtStart; return (v - d * (v * d)).Length <= tolerance; });
    }

    public override GeometryBase Duplicate() => new PolylineCurve(m_points);

    public override int Degree => 1;

    /// <summary>Degree 1 through the points, knot i at point i.</summary>
    public override NurbsCurve ToNurbsCurve() => m_points.Count < 2 ? null : new NurbsCurve(this, 1, m_points.Select(p => (ControlPoint)p), Enumerable.Range(0, m_points.Count).Select(i => (double)i));

    /// <summary>Segment i spans [i, i + 1]: the first derivative is the segment itself (at an inner vertex the one starting there).</summary>
    public override Vector3d[] DerivativeAt(double t, int derivativeCount)
    {
      if (m_points.Count < 2)
        return null;
      var i = Math.Max(0, Math.Min(m_points.SegmentCount - 1, (int)Math.Floor(t)));
      var d = new Vector3d[derivativeCount + 1];
      d[0] = new Vector3d(PointAt(t));
      if (derivativeCount > 0)
        d[1] = m_points[i + 1] - m_points[i];
      return d;
    }

    /// <summary>Below an inner vertex the derivatives are the segment's that ends there.</summary>
    public override Vector3d[] DerivativeAt(double t, int derivativeCount, CurveEvaluationSide side)
    {
      var d = DerivativeAt(t, derivativeCount);
      if (d != null && derivativeCount > 0 && side == CurveEvaluationSide.Below && t > 0 && t < m_points.SegmentCount && t == Math.Floor(t))
        d[1] = m_points[(int)t] - m_points[(int)t - 1];
      return d;
    }

    public override int SpanCount => m_points.SegmentCount;

    public override bool Transform(Transform xform)
    {
      for (int i = 0; i < m_points.Count; i++)
        m_points[i] = xform * m_points[i];
      return true;
    }
  }
}
