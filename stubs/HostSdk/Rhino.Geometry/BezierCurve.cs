// Stand-in for the host SDK's Bezier curve. Converting a curve to cubic Beziers is kernel work: this host answers as
// the kernel does when it fails, with no Beziers.
namespace Rhino.Geometry
{
  public class BezierCurve
  {
    readonly Point2d[] m_points;

    internal BezierCurve(Point2d[] controlPoints) { m_points = controlPoints; }

    public Point2d GetControlVertex2d(int index) => m_points[index];

    public static BezierCurve[] CreateCubicBeziers(Curve sourceCurve, double distanceTolerance, double kinkTolerance) => new BezierCurve[0];
  }
}
