// Stand-in for the host SDK's brep vertex: breps are kernel work, so no vertex is ever made here.
namespace Rhino.Geometry
{
  public class BrepVertex : Point
  {
    internal BrepVertex() : base(Point3d.Unset) { }

    /// <summary>The indices of the edges meeting at the vertex; topology is the kernel's, none here.</summary>
    public int[] EdgeIndices() => new int[0];
  }
}
