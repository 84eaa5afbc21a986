// Stand-in for the host SDK's mesh interference: the clash of two meshes (no search finds one here: kernel work).
namespace Rhino.Geometry.Intersect
{
  public class MeshInterference
  {
    public int Index { get; }

    public Point3d[] HitPoints { get; } = new Point3d[0];
  }
}
