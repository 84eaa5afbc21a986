// Stand-in for the host SDK's named view projections.
namespace Rhino.Display
{
  public enum DefinedViewportProjection
  {
    None,
    Top,
    Bottom,
    Left,
    Right,
    Front,
    Back,
    Perspective,
    TwoPointPerspective
  }
}
