// Stand-in for the host SDK's line curve.
namespace Rhino.Geometry
{
  public class LineCurve : Curve
  {
    public LineCurve(Point3d from, Point3d to) { Line = new Line(from, to); }

    public LineCurve(Line line) { Line = line; }

    public Line Line { get; set; }

    public override Point3d PointAtStart => Line.From;

    public override Point3d PointAtEnd => Line.To;

    public override bool IsLinear(double tolerance) => true;

    public override bool Transform(Transform xform)
    {
      Line = new Line(xform * Line.From, xform * Line.To);
      return true;
    }
  }
}
