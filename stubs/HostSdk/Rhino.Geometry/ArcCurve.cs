// Stand-in for the host SDK's arc curve: an arc over the domain [0, angle].
namespace Rhino.Geometry
{
  public class ArcCurve : Curve
  {
    public ArcCurve(Arc arc) { Arc = arc; }

    public Arc Arc { get; private set; }

    public override Point3d PointAtStart => Arc.StartPoint;

    public override Point3d PointAtEnd => Arc.EndPoint;

    public override Interval Domain { get => Arc.IsValid ? new Interval(0, Arc.Angle) : Interval.Unset; set { } }

    public override Point3d PointAt(double t) => Arc.PointAt(t);

    /// <summary>Moves the start, middle and end points (right for moves, turns and uniform scales).</summary>
    public override bool Transform(Transform xform)
    {
      Arc = new Arc(xform * Arc.StartPoint, xform * Arc.MidPoint, xform * Arc.EndPoint);
      return Arc.IsValid;
    }
  }
}
