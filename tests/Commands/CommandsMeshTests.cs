using System.IO;
using System.Linq;
using Xunit;

namespace Tests.Commands
{
  /// <summary>Part 003's mesh tools through the host's command line, on imported meshes whose faces differ in area, shape and direction.</summary>
  public class CommandsMeshTests
  {
    /// <summary>
    /// Mesh 0 "Main": a unit square (area 1), a 2x1 rectangle (area 2, aspect 2), a thin triangle (area 0.1, sides under
    /// 0.6), a unit square standing up (normal -X) on the rectangle's far side and, apart, a right triangle (area 0.5).
    /// Mesh 1 "Second": two unit squares side by side, 10 up.
    /// </summary>
    static string[] Import()
    {
      var obj = Path.Combine(HostSession.Folder(), "faces.obj");
      File.WriteAllText(obj, "o Main\nv 0 0 0\nv 1 0 0\nv 3 0 0\nv 0 1 0\nv 1 1 0\nv 3 1 0\nv 0.5 1.2 0\nv 3 1 1\nv 3 0 1\nv 0 0 5\nv 1 0 5\nv 0 1 5\n"
        + "f 1 2 5 4\nf 2 3 6 5\nf 4 5 7\nf 3 9 8 6\nf 10 11 12\n"
        + "o Second\nv 0 0 10\nv 1 0 10\nv 2 0 10\nv 0 1 10\nv 1 1 10\nv 2 1 10\nf 13 14 17 16\nf 14 15 18 17\n");
      return new[] { "New", $"-Import \"{obj}\"", "MapYtoZ=No", "" };
    }

    static string[] Lines(params string[][] parts) => System.Linq.Enumerable.ToArray(System.Linq.Enumerable.SelectMany(parts, p => p));

    /// <summary>What the last List printed.</summary>
    static string LastList(string output) => output.Substring(output.LastIndexOf("Command: List\n") + 14).Split(new[] { "Command:" }, System.StringSplitOptions.None)[0];

    [Fact]
    public void FacesPickedByAreaAspectRatioEdgeLengthAndDirectionAreExtractedCollapsedOrOutlined()
    {
      var output = HostSession.Run(Lines(Import(), new[] {
        // Area 0.9 to 1.1: the two unit squares of Main.
        "-ExtractMeshFacesByArea 0", "SelectFacesLargerThan", "0.9", "SelectFacesSmallerThan", "1.1", "", "List",
        // Both squares of Second have aspect ratio 1: none over 1.5 to collapse.
        "-CollapseMeshFacesByAspectRatio 1", "AspectRatio", "1.5", "",
        // What is left of Main: the rectangle (a side of 2), the thin triangle and the one apart.
        "-ExtractMeshFacesByEdgeLength 0", "SelectFaces=LongerThanEdgeLength", "EdgeLength=1.5", "",
        "-CollapseMeshFacesByEdgeLength 0", "EdgeLength=0.6", "", "List",
        // Facing the top view's camera within 89 degrees: both squares of Second, outlined as one closed polyline.
        "-ExtractMeshFacesByDraftAngle 1", "StartAngleFromCameraDir=0", "EndAngleFromCameraDir=89", "BorderOnly=Yes", "", "List" }));
      Assert.Contains("Extracted 2 faces.\nCommand: List\n0: Mesh \"Main\" 9 vertices, 3 faces\n1: Mesh \"Second\" 6 vertices, 2 faces\n2: Mesh \"Main\" 8 vertices, 2 faces\n", output);
      Assert.Contains("CollapseMeshFacesByAspectRatio: Failure", output);
      Assert.Contains("Extracted 1 face.", output);
      // The thin triangle's short sides fold it into one point: the triangle apart is left.
      Assert.Contains("Collapsed 1 face.\nCommand: List\n0: Mesh \"Main\" 3 vertices, 1 faces\n", output);
      Assert.EndsWith("4: PolylineCurve \"Second\" 1,1,10 to 1,1,10, 7 points\n5 object(s).\n", LastList(output));
    }
    [Fact]
    public void DraftAngleExtractionStillExtractsOnceItsBorderToggleIsTurnedOffAgain()
    {
      // Facing the top view's camera within 89 degrees: Main's four lying faces.
      var output = HostSession.Run(Lines(Import(), new[] {
        "-ExtractMeshFacesByDraftAngle 0", "StartAngleFromCameraDir=0", "EndAngleFromCameraDir=89", "BorderOnly=Yes", "BorderOnly=No", "", "List" }));
      Assert.Contains("Extracted 4 faces.\nCommand: List\n0: Mesh \"Main\" 4 vertices, 1 faces\n1: Mesh \"Second\" 6 vertices, 2 faces\n"
        + "2: Mesh \"Main\" 10 vertices, 4 faces\n3 object(s).", output);
    }
    [Fact]
    public void ConnectedFacesMeshPartsAndEdgesAreFoundThroughTheMeshTopology()
    {
      var output = HostSession.Run(Lines(Import(), new[] {
        // From the unit square, across sides where the normals part by under 10 degrees: the flat three of Main.
        "-ExtractConnectedMeshFaces", "AngleBetween=10", "SelectFacesBy=LessThan", "0:f0", "",
        // Left in Main: the standing square (face 0) and the triangle apart (face 1), a part of its own.
        "-ExtractMeshPart", "0:f1", "", "-ExtractMeshPart", "",
        // Second's two squares meet at 0 degrees along one side.
        "-ExtractMeshEdges 1", "ExtractBy=BreakAngle", "GreaterThanAngle", "0", "LessThanAngle", "0", "JoinResults=No", "", "List" }));
      Assert.Contains("Extracted 3 faces.", output);
      Assert.Contains("Extracted 1 face.", output);
      Assert.Contains("ExtractMeshPart: Cancel", output);
      Assert.Equal("0: Mesh \"Main\" 4 vertices, 1 faces\n1: Mesh \"Second\" 6 vertices, 2 faces\n2: Mesh \"Main\" 7 vertices, 3 faces\n"
        + "3: Mesh \"Main\" 3 vertices, 1 faces\n4: LineCurve \"Second\" 1,0,10 to 1,1,10\n5 object(s).\n", LastList(output));
    }

    [Fact]
    public void TrianglesPairIntoQuadsBentQuadsSplitAndOffsetsAreSolid()
    {
      var obj = Path.Combine(HostSession.Folder(), "quads.obj");
      // "Tris": two unit squares, each split into two triangles; "Bent": two quads, one corner of the first 0.5 up, of the second 0.1 up.
      File.WriteAllText(obj, "o Tris\nv 0 0 0\nv 1 0 0\nv 2 0 0\nv 0 1 0\nv 1 1 0\nv 2 1 0\nf 1 2 5\nf 1 5 4\nf 2 3 6\nf 2 6 5\n"
        + "o Bent\nv 0 0 3\nv 1 0 3\nv 1 1 3\nv 0 1 3.5\nv 2 0 3\nv 2 1 3.1\nf 7 8 9 10\nf 8 11 12 9\n");
      var output = HostSession.Run("New", $"-Import \"{obj}\"", "MapYtoZ=No", "",
        "-QuadrangulateMesh 0,1", "Planarity=5", "Rectangularity=2", "",
        // Only the first quad of Bent leaves its plane by more than 0.1.
        "-TriangulateNonPlanarQuads 1", "SelectBy=Distance", "Distance", "0.1", "",
        "-ReduceMesh 0", "ReductionPercentage=50", "",
        "-OffsetMesh 0", "Solid=Yes", "BothSides=No", "2", "", "List");
      // A solid offset of two quads: both sides and a wall along each of the six open sides.
      Assert.Contains("0: Mesh \"Tris\" 6 vertices, 2 faces\n1: Mesh \"Bent\" 6 vertices, 3 faces\n2: Mesh \"Tris\" 12 vertices, 10 faces\n", output);
      Assert.Contains("The mesh could not be reduced.", output);
    }
    [Fact]
    public void SelToolsSelectTheMeshPartsTheirExtractFormsWouldTake()
    {
      var output = HostSession.Run(Lines(Import(), new[] {
        // The area of face 0 (1) plus and minus a tenth: the two unit squares.
        "-SelMeshFacesByArea 0", "SetRangeFromFace", "0:f0", "", "List",
        "-SelMeshEdges 1", "SelectBy=Unwelded", "", "List",
        "-SelMeshFacesByDraftAngle 0", "StartAngleFromCameraDir=80", "EndAngleFromCameraDir=100", "", "List",
        "-SelConnectedMeshFaces", "AngleBetween=10", "0:f1", "", "List",
        "-SelMeshPart", "0:f4", "", "List" }));
      var lists = output.Split(new[] { "Command: List\n" }, System.StringSplitOptions.None);
      Assert.StartsWith("0: Mesh \"Main\" 12 vertices, 5 faces (selected: MeshFace 0, MeshFace 3)\n", lists[1]);
      // Second's six open sides; the side its squares share (edge 1) is welded.
      Assert.Contains("1: Mesh \"Second\" 6 vertices, 2 faces (selected: MeshTopologyEdge 0, MeshTopologyEdge 2, MeshTopologyEdge 3, MeshTopologyEdge 4, MeshTopologyEdge 5, MeshTopologyEdge 6)\n", lists[2]);
      Assert.StartsWith("0: Mesh \"Main\" 12 vertices, 5 faces (selected: MeshFace 3)\n", lists[3]);
      Assert.StartsWith("0: Mesh \"Main\" 12 vertices, 5 faces (selected: MeshFace 0, MeshFace 1, MeshFace 2)\n", lists[4]);
      Assert.StartsWith("0: Mesh \"Main\" 12 vertices, 5 faces (selected: MeshFace 4)\n1: Mesh \"Second\" 6 vertices, 2 faces\n", lists[5]);
    }
    [Fact]
    public void EdgeLengthExtractionStillExtractsOnceItsBorderToggleIsTurnedOffAgain()
    {
      // A side over 1.5: Main's rectangle.
      var output = HostSession.Run(Lines(Import(), new[] {
        "-ExtractMeshFacesByEdgeLength 0", "SelectFaces=LongerThanEdgeLength", "EdgeLength=1.5", "BorderOnly=Yes", "BorderOnly=No", "", "List" }));
      Assert.Contains("Extracted 1 face.\nCommand: List\n0: Mesh \"Main\" 12 vertices, 4 faces\n1: Mesh \"Second\" 6 vertices, 2 faces\n"
        + "2: Mesh \"Main\" 4 vertices, 1 faces\n3 object(s).", output);
    }
    [Fact]
    public void MeshRepairOpensItsWizardPanelAndItsScriptedFormShowsHidesOrTogglesIt()
    {
      var output = HostSession.Run("New", "MeshRepair", "Look", "-MeshRepair Visible=No", "Look", "-MeshRepair Visible=Toggle", "Look", "-MeshRepair", "");
      // What each Look showed: the panel, then no such panel, then the panel again.
      var looks = output.Split(new[] { "Command: Look\n" }, System.StringSplitOptions.None).Skip(1).Select(l => l.Substring(0, l.IndexOf("Command:"))).ToList();
      Assert.Contains("[Mesh Repair]\nCheck a mesh to see what is wrong with it.\n", looks[0]);
      Assert.DoesNotContain("[Mesh Repair]", looks[1]);
      Assert.Contains("[Mesh Repair]", looks[2]);
    }
    [Fact]
    public void PointDeviationMeasuresPointsAndCurveSamplesToTheMeshAndMakesItsHairsPermanent()
    {
      var output = HostSession.Run(Lines(Import(), new[] {
        // 0.2 above the unit square, 0.5 above the rectangle (the wall is 1 away), 0.1 under the triangle at 5 up, 0.2 from
        // the wall; the last is beyond the ignore distance.
        "Point 0.5,0.5,0.2", "Point 2,0.5,0.5", "Point 0.2,0.2,4.9", "Point 2.8,0.5,0.9", "Point 50,50,50",
        "-PointDeviation 2,3,4,5,6", "0", "MakeHairPermanent=Yes", "Deviations", "Ignore=3", "", "", "List",
        // Through its panel: a point is no object to test against; a polyline 0.3 up along the rectangle's edge and on
        // the wall gives 21 samples and its 3 corners (11 at 0.3, 13 on the wall).
        "Polyline 0,0,0.3 3,0,0.3 3,1,0.3", "", "PointDeviation Visible Yes", "",
        "Press Start", "2,11", "2", "0", "Look", "Press End" }));
      Assert.Contains("Total points: 4\nClose point count: 4\nAverage distance: 0.25\nMedian distance: 0.2\nStandard deviation: 0.1732051\n"
        + "Maximum distance: 0.5\nMinimum distance: 0.1\n", output);
      // The hairs, from the mesh through each point, ten times the distance.
      Assert.Contains("7: LineCurve \"\" 0.5,0.5,0 to 0.5,0.5,2\n8: LineCurve \"\" 2,0.5,0 to 2,0.5,5\n9: LineCurve \"\" 0.2,0.2,5 to 0.2,0.2,4\n"
        + "10: LineCurve \"\" 3,0.5,0.9 to 0.99", output);
      Assert.Contains("1 object(s) not accepted.", output);
      Assert.Contains("Point count:\n25\nAverage distance:\n0.14000\n", output);
      Assert.Contains("Total points: 25\nClose point count: 25\nAverage distance: 0.14\n", output);
      Assert.Contains("Maximum distance: 0.3\nMinimum distance: 0\n", output);
    }
    [Fact]
    public void PointDeviationTakesTheIgnoreDistanceTypedOnItsCommandLine()
    {
      // 1.5 above the square lies beyond the first ignore distance (1): typed as 2, it counts.
      var output = HostSession.Run(Lines(Import(), new[] {
        "Point 0.5,0.5,0.5", "Point 0.5,0.5,1.5", "-PointDeviation 2,3", "0", "Deviations", "Ignore=2", "", "" }));
      Assert.Contains("Total points: 2\nClose point count: 2\nAverage distance: 1\n", output);
    }
  }
}
