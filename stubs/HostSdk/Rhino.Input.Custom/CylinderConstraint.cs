// Stand-in for the host SDK's ways a cylinder prompt orients the cylinder.
namespace Rhino.Input.Custom
{
  public enum CylinderConstraint
  {
    None,
    Vertical,
    AroundCurve
  }
}
