// Stand-in for the host SDK's mesh clash: one clash between two meshes. Searching for clashes is the host kernel's
// work, so the search answers null as the kernel does when it fails.
using System.Collections.Generic;

namespace Rhino.Geometry.Intersect
{
  public class MeshClash
  {
    public Mesh MeshA { get; }

    public Mesh MeshB { get; }

    public Point3d ClashPoint { get; }

    public double ClashRadius { get; }

    public static MeshClash[] Search(IEnumerable<Mesh> setA, IEnumerable<Mesh> setB, double distance, int maxEventCount) => null;

    public static MeshInterference[] Search(IEnumerable<DocObjects.MeshObject> meshesA, IEnumerable<DocObjects.MeshObject> meshesB, double distance) => null;
  }
}
