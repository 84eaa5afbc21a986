// Stand-in for the host SDK's orientations of annotation text: in its plane, or facing the view.
namespace Rhino.DocObjects
{
  public enum TextOrientation
  {
    InPlane = 0,
    InView = 1
  }
}
