/*
 * Two node kinds, Offset being the zero default, then Cross.
 */
namespace CurveComponents.Offset
{
  public enum NodeType
  {
    Offset = 0,
    Cross,
  }
}
