/*
 * Exposes the switches and result counts of a MeshCheckParameters value as named properties. Each
 * Check... property reads and writes the matching flag on the public MeshCheckParameters field,
 * and each Total...Ct property reads the matching count from it. The field starts as
 * MeshCheckParameters.Defaults() unless the second constructor supplies one. AbbreviatedVersion
 * and DistanceToCheck are kept on this class alone and are never written into the parameters.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Collections;

namespace Commands.Commands
{
  public class CRhCheckMeshOutput
  {
    /// <summary>
    /// Plain stored flag with no link to MeshCheckParameters; it defaults to false.
    /// </summary>
    public bool AbbreviatedVersion
    {
      get;
      set;
    }

    /// <summary>
    /// Backed by CheckForBadNormals; the property name differs from the flag it sets.
    /// </summary>
    public bool CheckForBogusNormals
    {
      get { return MeshCheckParameters.CheckForBadNormals; }
      set { MeshCheckParameters.CheckForBadNormals = value; }
    }

    public bool CheckForDegenerateFaces
    {
      get { return MeshCheckParameters.CheckForDegenerateFaces; }
      set { MeshCheckParameters.CheckForDegenerateFaces = value; }
    }

    /// <summary>
    /// Backed by CheckForInvalidNgons, whose result is read through TotalInvalidNgonCt.
    /// </summary>
    public bool CheckForDegenerateNgons
    {
      get { return MeshCheckParameters.CheckForInvalidNgons; }
      set { MeshCheckParameters.CheckForInvalidNgons = value; }
    }

    public bool CheckForDisjointMeshes
    {
      get { return MeshCheckParameters.CheckForDisjointMeshes; }
      set { MeshCheckParameters.CheckForDisjointMeshes = value; }
    }

    public bool CheckForDuplicateFaces
    {
      get { return MeshCheckParameters.CheckForDuplicateFaces; }
      set { MeshCheckParameters.CheckForDuplicateFaces = value; }
    }

    public bool CheckForExtremelyShortEdges
    {
      get { return MeshCheckParameters.CheckForExtremelyShortEdges; }
      set { MeshCheckParameters.CheckForExtremelyShortEdges = value; }
    }

    public bool CheckForNakedEdges
    {
      get { return MeshCheckParameters.CheckForNakedEdges; }
      set { MeshCheckParameters.CheckForNakedEdges = value; }
    }

    public bool CheckForNonManifoldEdges
    {
      get { return MeshCheckParameters.CheckForNonManifoldEdges; }
      set { MeshCheckParameters.CheckForNonManifoldEdges = value; }
    }

    public bool CheckForRandomFaceNormals
    {
      get { return MeshCheckParameters.CheckForRandomFaceNormals; }
      set { MeshCheckParameters.CheckForRandomFaceNormals = value; }
    }

    public bool CheckForSelfIntersection
    {
      get { return MeshCheckParameters.CheckForSelfIntersection; }
      set { MeshCheckParameters.CheckForSelfIntersection = value; }
    }

    public bool CheckForUnusedVertices
    {
      get { return MeshCheckParameters.CheckForUnusedVertices; }
      set { MeshCheckParameters.CheckForUnusedVertices = value; }
    }

    /// <summary>
    /// Starts at RhinoMath.ZeroTolerance and stays only on this object; none of the parameter flags
    /// or counts depend on it here.
    /// </summary>
    public double DistanceToCheck { get; set; } = RhinoMath.ZeroTolerance;

    /// <summary>
    /// Reads SelfIntersectingPairsCount, so it counts intersecting pairs rather than faces.
    /// </summary>
    public int TotalClashingPairsCt
    {
      get { return MeshCheckParameters.SelfIntersectingPairsCount; }
    }

    public int TotalDegenerateFaceCt
    {
      get { return MeshCheckParameters.DegenerateFaceCount; }
    }

    public int TotalDisjointMeshCt
    {
      get { return MeshCheckParameters.DisjointMeshCount; }
    }

    public int TotalDuplicateFaceCt
    {
      get { return MeshCheckParameters.DuplicateFaceCount; }
    }

    public int TotalExtremelyShortEdgesCt
    {
      get { return MeshCheckParameters.ExtremelyShortEdgeCount; }
    }

    public int TotalInvalidNgonCt
    {
      get { return MeshCheckParameters.InvalidNgonCount; }
    }

    public int TotalNakedEdgeCt
    {
      get { return MeshCheckParameters.NakedEdgeCount; }
    }

    public int TotalNonManifoldEdgeCt
    {
      get { return MeshCheckParameters.NonManifoldEdgeCount; }
    }

    /// <summary>
    /// This count, like the vertex/face normal and zero-length normal counts below, has no Check...
    /// switch of its own among these properties.
    /// </summary>
    public int TotalNotUnitVectorNormalCt
    {
      get { return MeshCheckParameters.NonUnitVectorNormalCount; }
    }

    public int TotalRandomFaceNormalCt
    {
      get { return MeshCheckParameters.RandomFaceNormalCount; }
    }

    public int TotalUnusedVertexCt
    {
      get { return MeshCheckParameters.UnusedVertexCount; }
    }

    public int TotalVertexFaceNormalDifferCt
    {
      get { return MeshCheckParameters.VertexFaceNormalsDifferCount; }
    }

    public int TotalZeroLengthNormalCt
    {
      get { return MeshCheckParameters.ZeroLengthNormalCount; }
    }

    /// <summary>
    /// All flag and count properties route through this public field, so assigning a new value here
    /// changes every one of them at once.
    /// </summary>
    public MeshCheckParameters MeshCheckParameters = MeshCheckParameters.Defaults();

    public CRhCheckMeshOutput()
    {
    }

    /// <summary>
    /// The field initializer runs first, so Defaults() is built and then replaced by mcp.
    /// </summary>
    public CRhCheckMeshOutput(MeshCheckParameters mcp)
    {
      MeshCheckParameters = mcp;
    }
  } // Ends the class CRhCheckMeshOutput
} // Ends the namespace
