// Stand-in for the host SDK's NURBS curve: NURBS evaluation is kernel work, so it is only a holder of its degree,
// control points and knots, which evaluates nothing.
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

    readonly int m_degree;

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

    public override Point3d PointAtStart => Point3d.Unset;

    public override Point3d PointAtEnd => Point3d.Unset;

    public override bool Transform(Transform xform) => false;

    /// <summary>Degree elevation is kernel work: false, as a failed call.</summary>
    public bool IncreaseDegree(int desiredDegree) => false;
  }
}
