// Stand-in for the host SDK's curvature analysis settings, kept in memory for the session. The curvatures of meshes
// are the kernel's (this host's meshes carry none), so the automatic range leaves the range as it is.
using System.Collections.Generic;

namespace Rhino.ApplicationSettings
{
  public static class CurvatureAnalysisSettings
  {
    static readonly CurvatureAnalysisSettingsState g_current = new CurvatureAnalysisSettingsState();

    /// <summary>A copy of the current settings.</summary>
    public static CurvatureAnalysisSettingsState GetCurrentState() => new CurvatureAnalysisSettingsState { GaussRange = g_current.GaussRange };

    /// <summary>Fits the range to the meshes' curvatures; the meshes here carry none, so it is left as it is.</summary>
    public static void CalculateCurvatureAutoRange(IEnumerable<Geometry.Mesh> meshes, ref CurvatureAnalysisSettingsState settings) { }
  }
}
