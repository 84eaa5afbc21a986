// Stand-in for the host SDK's copy of the curvature analysis settings: the Gaussian curvature range its colours span.
namespace Rhino.ApplicationSettings
{
  public class CurvatureAnalysisSettingsState
  {
    public Geometry.Interval GaussRange { get; set; } = new Geometry.Interval(-1, 1);
  }
}
