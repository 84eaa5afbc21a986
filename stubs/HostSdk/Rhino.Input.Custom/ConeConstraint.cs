// Stand-in for the host SDK's ways a cone prompt orients the cone.
namespace Rhino.Input.Custom
{
  public enum ConeConstraint
  {
    None,
    Vertical,
    AroundCurve
  }
}
