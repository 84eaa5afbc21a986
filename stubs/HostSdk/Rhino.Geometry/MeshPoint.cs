// Stand-in for the host SDK's point on a mesh (a face and where on it); the stand-in finds none.
namespace Rhino.Geometry
{
  public class MeshPoint
  {
    internal MeshPoint() { }
  }
}
