// Stand-in for the host SDK's intersections: mesh-mesh intersection is the host kernel's work, so it
// answers as the kernel does when it finds nothing. Its settings are kept in memory.
using System.Collections.Generic;
using System.Threading;

namespace Rhino.Geometry.Intersect
{
  public static class Intersection
  {
    static readonly Dictionary<int, bool> g_debugOptions = new Dictionary<int, bool>();

    /// <summary>The factor the Auto tolerance of mesh intersections applies to the document tolerance.</summary>
    public static double MeshIntersectionsTolerancesCoefficient { get; set; } = 10;

    public static bool PrintMeshIntersectionErrors { get; set; }

    public static bool MeshMesh(IEnumerable<Mesh> meshes, double tolerance, out Polyline[] intersections, bool overlapsPolylines,
      out Polyline[] overlapsPolylinesResult, bool overlapsMesh, out Mesh overlapsMeshResult, FileIO.TextLog textLog,
      CancellationToken cancel, System.IProgress<double> progress)
    {
      intersections = null;
      overlapsPolylinesResult = null;
      overlapsMeshResult = null;
      return false;
    }

    /// <summary>Reads (<paramref name="get"/>) or sets a numbered debug flag; answers its value.</summary>
    public static bool GetSet_MX_DebugOptions(int number, bool get, bool value)
    {
      if (get)
        return g_debugOptions.TryGetValue(number, out var current) && current;
      g_debugOptions[number] = value;
      return value;
    }
  }
}
