// Stand-in for the host SDK's list of a brep face's loops: brep topology is kernel work, so it is empty here.
namespace Rhino.Geometry.Collections
{
  public class BrepLoopList
  {
    public int Count => 0;
  }
}
