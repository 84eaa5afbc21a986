// Stand-in for the host SDK's mesh check settings and results: which problems Mesh.Check looks for, and how many it found.
namespace Rhino.Geometry
{
  public struct MeshCheckParameters
  {
    public bool CheckForBadNormals, CheckForDegenerateFaces, CheckForDisjointMeshes, CheckForDuplicateFaces, CheckForExtremelyShortEdges,
      CheckForInvalidNgons, CheckForNakedEdges, CheckForNonManifoldEdges, CheckForRandomFaceNormals, CheckForSelfIntersection, CheckForUnusedVertices;

    public int DegenerateFaceCount, DisjointMeshCount, DuplicateFaceCount, ExtremelyShortEdgeCount, InvalidNgonCount, NakedEdgeCount,
      NonManifoldEdgeCount, NonUnitVectorNormalCount, RandomFaceNormalCount, SelfIntersectingPairsCount, UnusedVertexCount,
      VertexFaceNormalsDifferCount, ZeroLengthNormalCount;

    /// <summary>Every check on but self-intersection (the kernel's).</summary>
    public static MeshCheckParameters Defaults() => new MeshCheckParameters
    {
      CheckForBadNormals = true, CheckForDegenerateFaces = true, CheckForDisjointMeshes = true, CheckForDuplicateFaces = true,
      CheckForExtremelyShortEdges = true, CheckForInvalidNgons = true, CheckForNakedEdges = true, CheckForNonManifoldEdges = true,
      CheckForRandomFaceNormals = true, CheckForUnusedVertices = true,
    };
  }
}
