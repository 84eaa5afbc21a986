// Stand-in for the host SDK's quad-remesh settings: plain values. A new one has a positive target quad count
// and an adaptive size within [0, 100].
namespace Rhino.Geometry
{
  public class QuadRemeshParameters
  {
    public int TargetQuadCount { get; set; } = 2000;

    public double TargetEdgeLength { get; set; }

    public bool AdaptiveQuadCount { get; set; } = true;

    public double AdaptiveSize { get; set; } = 50;

    public bool DetectHardEdges { get; set; } = true;

    public int GuideCurveInfluence { get; set; }

    public int PreserveMeshArrayEdgesMode { get; set; }

    public QuadRemeshSymmetryAxis SymmetryAxis { get; set; }
  }
}
