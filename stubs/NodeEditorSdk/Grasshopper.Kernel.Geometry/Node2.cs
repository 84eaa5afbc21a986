// Stand-in for the node editor's 2-D solver node: a point in plane coordinates with a tag.
namespace Grasshopper.Kernel.Geometry
{
  public class Node2
  {
    public double x;
    public double y;

    /// <summary>What the node stands for; the mapping helpers set it to the source point's index.</summary>
    public int tag;

    public Node2() { }

    public Node2(double x, double y)
    {
      this.x = x;
      this.y = y;
    }

    internal double DistanceSquared(Node2 other) => (x - other.x) * (x - other.x) + (y - other.y) * (y - other.y);
  }
}
