// Stand-in for the host SDK's kinds of annotation.
namespace Rhino.Geometry
{
  public enum AnnotationType
  {
    Unset = 0,
    Aligned = 1,
    Angular = 2,
    Diameter = 3,
    Radius = 4,
    Rotated = 5,
    Ordinate = 6,
    ArcLen = 7,
    CenterMark = 8,
    Text = 9,
    Leader = 10,
    Angular3pt = 11
  }
}
