// Stand-in for the host SDK's NURBS curve: a holder of its degree, control points (with weights) and knots, evaluated
// by de Boor's algorithm; making or refitting one is kernel work.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
  public class NurbsCurve : Curve
  {
    NurbsCurve() { }

    /// <summary>A curve of the degree with that many control points at the origin, weights 1.</summary>
    public NurbsCurve(int degree, int pointCount)
    {
      m_degree = degree;
      for (int i = 0; i < pointCount; i++)
        Points.Add(new ControlPoint(Point3d.Origin, 1));
      Knots.Order = degree + 1;
      Knots.PointCount = () => Points.Count;
    }

    /// <summary>The exact form of a line, polyline or arc: its control points and knots (points + degree - 1 of them).</summary>
    internal NurbsCurve(int degree, IEnumerable<ControlPoint> points, IEnumerable<double> knots) : this(degree, 0)
    {
      foreach (var point in points)
        Points.Add(point);
      foreach (var knot in knots)
        Knots.Add(knot);
    }

    readonly int m_degree;

    public override Interval Domain { get => IsValid ? new Interval(Knots[Degree - 1], Knots[Points.Count - 1]) : Interval.Unset; set { } }

    public override bool IsValid => Degree > 0 && Points.Count > Degree && Knots.Count == Points.Count + Degree - 1;

    public override Point3d PointAt(double t) => IsValid ? new Point3d(DerivativeAt(t, 0)[0]) : Point3d.Unset;

    public override Vector3d TangentAt(double t)
    {
      var d = IsValid ? DerivativeAt(t, 1)[1] : Vector3d.Zero;
      d.Unitize();
      return d;
    }

    /// <summary>
    /// The point and its derivatives: those of the homogeneous curve (w x, w y, w z, w) by de Boor's algorithm on it and
    /// its derivative curves, then divided through by the weight (C(k) = (A(k) - sum binom(k, i) w(i) C(k - i)) / w).
    /// </summary>
    public override Vector3d[] DerivativeAt(double t, int derivativeCount)
    {
      if (!IsValid)
        return null;
      var points = Points.Select(p => new[] { p.Location.X * p.Weight, p.Location.Y * p.Weight, p.Location.Z * p.Weight, p.Weight }).ToList();
      var knots = Enumerable.Range(0, Knots.Count).Select(i => Knots[i]).ToList();
      var homogeneous = new List<double[]>();
      for (int k = 0, degree = Degree; k <= derivativeCount; k++, degree--)
      {
        if (degree < 0)
        {
          homogeneous.Add(new double[4]);
          continue;
        }
        homogeneous.Add(DeBoor(degree, points, knots, t));
        if (degree == 0)
          continue;
        points = Enumerable.Range(0, points.Count - 1).Select(i =>
        {
          var span = knots[i + degree] - knots[i];
          return Enumerable.Range(0, 4).Select(c => span > 0 ? degree * (points[i + 1][c] - points[i][c]) / span : 0).ToArray();
        }).ToList();
        knots = knots.Skip(1).Take(knots.Count - 2).ToList();
      }
      var d = new Vector3d[derivativeCount + 1];
      for (int k = 0; k <= derivativeCount; k++)
      {
        var v = new Vector3d(homogeneous[k][0], homogeneous[k][1], homogeneous[k][2]);
        for (int i = 1; i <= k; i++)
          v -= d[k - i] * (Binomial(k, i) * homogeneous[i][3]);
        d[k] = v / homogeneous[0][3];
      }
      return d;
    }

    static double Binomial(int n, int k) => k == 0 ? 1 : Binomial(n - 1, k - 1) * n / k;

    /// <summary>The point at t of the curve of that degree, points and knots (points + degree - 1 of them).</summary>
    static double[] DeBoor(int degree, List<double[]> points, List<double> knots, double t)
    {
      var span = degree - 1;
      while (span < points.Count - 2 && t >= knots[span + 1])
        span++;
      var d = Enumerable.Range(0, degree + 1).Select(j => (double[])points[j + span + 1 - degree].Clone()).ToArray();
      for (int r = 1; r <= degree; r++)
        for (int j = degree; j >= r; j--)
        {
          double a0 = knots[j + span - degree], a1 = knots[j + span + 1 - r];
          var alpha = a1 > a0 ? (t - a0) / (a1 - a0) : 0;
          for (int c = 0; c < 4; c++)
            d[j][c] = (1 - alpha) * d[j - 1][c] + alpha * d[j][c];
        }
      return d[degree];
    }

    public override GeometryBase Duplicate() => new NurbsCurve(Degree, Points, Enumerable.Range(0, Knots.Count).Select(i => Knots[i]));

    public override NurbsCurve ToNurbsCurve() => (NurbsCurve)Duplicate();

    public override int Degree => m_degree;

    public int Order => Degree + 1;

    /// <summary>Fitting an end to a position, tangent and curvature is kernel work: false, as a failed call.</summary>
    public bool SetEndCondition(bool bSetEnd, NurbsCurveEndConditionType continuity, Point3d point, Vector3d tangent, Vector3d curvature) => false;

    /// <summary>How an end of a curve is held when it is changed: none, its position, its tangent or its curvature too.</summary>
    public enum NurbsCurveEndConditionType
    {
      None,
      Position,
      Tangency,
      Curvature
    }

    /// <summary>Making a NURBS curve is kernel work: null, as a failed call.</summary>
    public static NurbsCurve Create(bool periodic, int degree, System.Collections.Generic.IEnumerable<Point3d> points) => null;

    public Collections.NurbsCurvePointList Points { get; } = new Collections.NurbsCurvePointList();

    public Collections.NurbsCurveKnotList Knots { get; } = new Collections.NurbsCurveKnotList();

    public override Point3d PointAtStart => PointAt(Domain.T0);

    public override Point3d PointAtEnd => PointAt(Domain.T1);

    /// <summary>Moves the control points (right for the affine transforms).</summary>
    public override bool Transform(Transform xform)
    {
      for (int i = 0; i < Points.Count; i++)
        Points[i] = new ControlPoint(xform * Points[i].Location, Points[i].Weight);
      return true;
    }

    /// <summary>Degree elevation is kernel work: false, as a failed call.</summary>
    public bool IncreaseDegree(int desiredDegree) => false;
  }
}
