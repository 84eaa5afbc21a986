// Stand-in for the host SDK's arguments of a conduit's bounding-box pass: the boxes included are unioned.
namespace Rhino.Display
{
  public class CalculateBoundingBoxEventArgs : DrawEventArgs
  {
    Geometry.BoundingBox m_box = Geometry.BoundingBox.Empty;

    public Geometry.BoundingBox BoundingBox => m_box;

    public void IncludeBoundingBox(Geometry.BoundingBox box) => m_box.Union(box);
  }
}
