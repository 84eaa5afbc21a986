// Stand-in for the host SDK's point display styles.
namespace Rhino.Display
{
  public enum PointStyle
  {
    Simple,
    ControlPoint,
    ActivePoint,
    RoundActivePoint,
    X,
  }
}
