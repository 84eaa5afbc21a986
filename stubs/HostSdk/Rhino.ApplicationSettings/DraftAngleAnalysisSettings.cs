// Stand-in for the host SDK's draft angle analysis settings: the angle range (degrees), whether iso curves show and the
// up direction, kept in memory for the session.
using Rhino.Geometry;

namespace Rhino.ApplicationSettings
{
  public static class DraftAngleAnalysisSettings
  {
    public static Interval AngleRange { get; set; } = new Interval(0, 10);

    public static bool ShowIsoCurves { get; set; }

    public static Vector3d UpDirection { get; set; } = Vector3d.ZAxis;
  }
}
