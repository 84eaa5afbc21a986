// Stand-in for the host SDK's source object of a hidden line drawing: the tag its geometry was added with.
namespace Rhino.Geometry
{
  public class HiddenLineDrawingObject
  {
    HiddenLineDrawingObject() { }

    public object Tag { get; private set; }
  }
}
