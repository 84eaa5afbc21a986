/*
 * Outcomes of an offset edge check, with Unset as zero.
 */
namespace CurveComponents.Offset
{
  public enum EdgeValidity
  {
    Unset = 0,
    Valid,
    AntiParallel,
    Intersecting,
    TooClose,
  }
}
