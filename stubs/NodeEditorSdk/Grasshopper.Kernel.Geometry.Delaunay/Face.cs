// Stand-in for the node editor's Delaunay triangle: three node indices, counter-clockwise.
namespace Grasshopper.Kernel.Geometry.Delaunay
{
  public class Face
  {
    public int A, B, C;

    internal Face(int a, int b, int c)
    {
      A = a; B = b; C = c;
    }
  }
}
