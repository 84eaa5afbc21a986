// Stand-in for the host SDK's NURBS curve: a holder of its degree, control points (with weights) and knots. One made as
// the exact form of a line, polyline or arc (circle) keeps that curve and evaluates through it (domain, points, tangents,
// derivatives, length) while its points and knots stay as made; a degree-1 one with weights 1 and knots 0, 1, 2, … (two
// points: any rising pair) evaluates as the polyline through its control points; any other evaluation, and making or
// refitting one, is kernel work and answers as a failed call.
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

    /// <summary>The exact form of a line, polyline or arc (form): its control points and knots (points + degree - 1 of them).</summary>
    internal NurbsCurve(Curve form, int degree, IEnumerable<ControlPoint> points, IEnumerable<double> knots) : this(degree, 0)
    {
      foreach (var point in points)
        Points.Add(point);
      foreach (var knot in knots)
        Knots.Add(knot);
      if (form == null)
        return;
      m_form = (Curve)form.Duplicate();
      m_formPoints = Points.ToArray();
      m_formKnots = KnotValues.ToArray();
    }

    readonly int m_degree;

    Curve m_form;
    ControlPoint[] m_formPoints;
    double[] m_formKnots;

    IEnumerable<double> KnotValues => Enumerable.Range(0, Knots.Count).Select(i => Knots[i]);

    /// <summary>The line, polyline or arc this is the exact form of, while its control points and knots are those made from it; else a degree-1 one's control polygon (or null).</summary>
    internal Curve Form => m_form != null && Points.SequenceEqual(m_formPoints) && KnotValues.SequenceEqual(m_formKnots) ? m_form : ControlPolygon();

    /// <summary>A degree-1 curve with weights 1 is the polyline through its control points: two over their knots, more at knots 0, 1, ...; else null.</summary>
    Curve ControlPolygon()
    {
      if (Degree != 1 || !IsValid || Points.Any(p => p.Weight != 1))
        return null;
      var points = Points.Select(p => p.Location).ToArray();
      if (points.Length == 2)
        return Knots[0] < Knots[1] ? new LineCurve(points[0], points[1]) { Domain = new Interval(Knots[0], Knots[1]) } : null;
      return KnotValues.Where((k, i) => k != i).Any() ? null : new PolylineCurve(points);
    }

    public override Interval Domain { get => Form?.Domain ?? Interval.Unset; set { } }

    public override bool IsValid => Degree > 0 && Points.Count > Degree && Knots.Count == Points.Count + Degree - 1;

    public override Point3d PointAt(double t) => Form?.PointAt(t) ?? Point3d.Unset;

    public override Vector3d TangentAt(double t) => Form?.TangentAt(t) ?? Vector3d.Zero;

    public override double GetLength(Interval subdomain) => Form?.GetLength(subdomain) ?? 0;

    public override Vector3d[] DerivativeAt(double t, int derivativeCount) => Form?.DerivativeAt(t, derivativeCount);

    public override Vector3d[] DerivativeAt(double t, int derivativeCount, CurveEvaluationSide side) => Form?.DerivativeAt(t, derivativeCount, side);

    public override GeometryBase Duplicate() => new NurbsCurve(Form, Degree, Points, KnotValues);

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

    /// <summary>Moves the control points (right for the affine transforms), and the closed form with them (an arc's only by a similarity).</summary>
    public override bool Transform(Transform xform)
    {
      var form = Form;
      for (int i = 0; i < Points.Count; i++)
        Points[i] = new ControlPoint(xform * Points[i].Location, Points[i].Weight);
      m_form = form != null && (!(form is ArcCurve) || xform.SimilarityType != TransformSimilarityType.NotSimilarity) && form.Transform(xform) ? form : null;
      m_formPoints = Points.ToArray();
      m_formKnots = KnotValues.ToArray();
      return true;
    }

    /// <summary>Degree elevation is kernel work: false, as a failed call.</summary>
    public bool IncreaseDegree(int desiredDegree) => false;
  }
}
