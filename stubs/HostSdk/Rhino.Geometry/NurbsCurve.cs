// Stand-in for the host SDK's NURBS curve: NURBS evaluation is kernel work, so nothing here makes one.
namespace Rhino.Geometry
{
  public class NurbsCurve : Curve
  {
    NurbsCurve() { }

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
