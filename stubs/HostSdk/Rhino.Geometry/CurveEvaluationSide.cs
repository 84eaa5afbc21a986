// Stand-in for the host SDK's side of a parameter to evaluate from (at a kink).
namespace Rhino.Geometry
{
  public enum CurveEvaluationSide
  {
    Default = 0,
    Below = -1,
    Above = 1,
  }
}
