// Stand-in for the host SDK's curve simplification options.
namespace Rhino.Geometry
{
  [System.Flags]
  public enum CurveSimplifyOptions
  {
    None = 0,
    SplitAtFullyMultipleKnots = 1,
    RebuildLines = 2,
    RebuildArcs = 4,
    RebuildRationals = 8,
    AdjustG1 = 16,
    Merge = 32,
    All = 63,
  }
}
