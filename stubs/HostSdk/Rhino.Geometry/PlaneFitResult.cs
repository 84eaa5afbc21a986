// Stand-in for the host SDK's answer of a plane fit.
namespace Rhino.Geometry
{
  public enum PlaneFitResult
  {
    Failure = -1,
    Success = 0,
    Inconclusive = 1,
  }
}
