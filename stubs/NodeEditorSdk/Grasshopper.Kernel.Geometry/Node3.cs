// Stand-in for the node editor's 3-D solver node: a point with a tag.
namespace Grasshopper.Kernel.Geometry
{
  public class Node3
  {
    public double x;
    public double y;
    public double z;

    /// <summary>What the node stands for; the mapping helpers set it to the source point's index.</summary>
    public int tag;

    public Node3() { }

    public Node3(double x, double y, double z)
    {
      this.x = x;
      this.y = y;
      this.z = z;
    }

    internal double DistanceSquared(Node3 other) => (x - other.x) * (x - other.x) + (y - other.y) * (y - other.y) + (z - other.z) * (z - other.z);
  }
}
