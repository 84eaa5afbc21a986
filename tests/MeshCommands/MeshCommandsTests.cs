/*
 * Each test builds a list of command-line answers, usually prefixed by TwoMeshes, and runs them as
 * one session through HostSession.Run. Option prompts and object listings are then matched in the
 * returned text. Object indices follow creation order: the square and triangle are 0 and 1, and
 * lines drawn afterwards take 2 onward. Several tests run a command twice to show which options
 * persist between runs.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Tests.MeshCommands
{
  /// <summary>Part 019 (mesh commands) through the host's command line, on meshes read from OBJ and lines drawn with Line.</summary>
  public class MeshCommandsTests
  {
    /// <summary>Opens a new document with two meshes: 0 is a square, 1 a triangle.</summary>
    static string[] TwoMeshes()
    {
      // The OBJ goes in the session's folder; the file's o lines give the two meshes their names.
      var path = Path.Combine(HostSession.Folder(), "two.obj");
      File.WriteAllText(path, "v 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\no square\nf 1 2 3 4\nv 0 0 1\nv 1 0 1\nv 0 1 1\no triangle\nf 5 6 7\n");
      // The open command is followed by an empty answer.
      return new[] { $"-Open \"{path}\"", "" };
    }

    /// <summary>The twelve edges of the unit cube, as objects 2 to 13.</summary>
    static readonly string[] CubeLines =
    {
      "Line 0,0,0 1,0,0", "Line 1,0,0 1,1,0", "Line 1,1,0 0,1,0", "Line 0,1,0 0,0,0",
      "Line 0,0,1 1,0,1", "Line 1,0,1 1,1,1", "Line 1,1,1 0,1,1", "Line 0,1,1 0,0,1",
      "Line 0,0,0 0,0,1", "Line 1,0,0 1,0,1", "Line 1,1,0 1,1,1", "Line 0,1,0 0,1,1",
    };

    /// <summary>
    /// Flattens the groups of answers in order into a single session.
    /// </summary>
    static string Run(params string[][] parts) => HostSession.Run(parts.SelectMany(p => p).ToArray());

    [Fact]
    public void MeshIntersectTakesItsOptionsAndFindsNothingOnTwoMeshes()
    {
      var output = Run(TwoMeshes(), new[] { "MeshIntersect", "Tolerance", "Literal", "CoplanarFaces=Mesh", "0 1", "MeshIntersect", "" });
      // Options typed at the prompt are echoed back in its bracket before the picked objects.
      Assert.Contains("( Tolerance=Literal CoplanarFaces=Mesh ): 0 1", output);
      Assert.Contains("A total of 0 intersections were computed.", output);
      // The coplanar choice is kept in the application's settings for the next run.
      Assert.Contains("( Tolerance=Auto CoplanarFaces=Mesh ): \n", output);
    }

    [Fact]
    public void MeshIntersectAsksAgainForTooFewMeshes()
    {
      var output = Run(TwoMeshes(), new[] { "MeshIntersect", "1", "" });
      // A single mesh is refused, and the empty answer that follows cancels.
      Assert.Contains("Pick at least 2 object(s).", output);
      Assert.Contains("MeshIntersect: Cancel", output);
    }

    [Fact]
    public void MeshSelfIntersectChecksEachMesh()
    {
      var output = Run(TwoMeshes(), new[] { "MeshSelfIntersect", "CoplanarFaces=Polylines", "0 1", "MeshSelfIntersect", "" });
      Assert.Contains("A total of 0 intersections were computed.", output);
      Assert.Contains("MeshSelfIntersect: Cancel", output);
    }

    [Fact]
    public void MeshSplitKeepsTheOptionsOfBothPromptsAndReportsNoSplit()
    {
      var output = Run(TwoMeshes(), new[] { "MeshSplit", "CoplanarFaces=Keep", "DiscardUnsplitMeshes=Yes", "0", "CoplanarFaces=Drop", "1",
        "MeshSplit", "", "List" });
      Assert.Contains("Select cutting objects ( CoplanarFaces=Drop CreateNgons=Yes DiscardUnsplitMeshes=Yes ): 1", output);
      Assert.Contains("No meshes were split. Try setting DiscardUnsplitMeshes=No", output);
      // The choice made at the cutters' prompt is the one kept, not taken for the tolerance.
      Assert.Contains("Select objects to split ( Tolerance=Auto CoplanarFaces=Drop", output);
      // Nothing is added: the document still holds only the two meshes.
      Assert.Contains("2 object(s).", output);
    }

    [Fact]
    public void MeshSplitOffersSplittingInputsWithEachOtherForTwoObjects()
    {
      var output = Run(TwoMeshes(), new[] { "MeshSplit", "0 1", "PermitSplittingInputsWithEachOther", "Cancel" });
      Assert.Contains("DiscardUnsplitMeshes=Yes PermitSplittingInputsWithEachOther ): PermitSplittingInputsWithEachOther", output);
      Assert.Contains("MeshSplit: Cancel", output);
    }

    [Fact]
    public void MeshFromLinesMakesTheCubeAndDeletesItsLines()
    {
      var output = Run(TwoMeshes(), CubeLines, new[] { "MeshFromLines", "MaxSidesPerFace=4", "DeleteInput=Yes", "all", "List", "MeshFromLines", "Cancel" });
      // All is answered, so the two meshes are among the picks and are refused.
      Assert.Contains("2 object(s) not accepted.", output);
      // Six quads; at 90 degrees every corner is unwelded into one vertex per face.
      Assert.Contains("Added a mesh with 6 polygons and 24 vertices.", output);
      // With DeleteInput=Yes the twelve lines are gone, so the new mesh is object 2 of three.
      Assert.Contains("2: Mesh \"\" 24 vertices, 6 faces\n3 object(s).", output);
      Assert.Contains("( MaxSidesPerFace=4 DeleteInput=Yes", output);
    }

    [Fact]
    public void MeshFromLinesLeavesOutCyclesAroundOtherFaces()
    {
      // For each i from 0 to 2, one horizontal and one vertical pair of unit lines: twelve lines
      // on a 3 by 3 grid of points.
      var grid = new[] { 0, 1, 2 }.SelectMany(i => new[] { $"Line 0,{i},0 1,{i},0", $"Line 1,{i},0 2,{i},0", $"Line {i},0,0 {i},1,0", $"Line {i},1,0 {i},2,0" });
      // MaxSidesPerFace=12 lets the eight-sided outline and the six-sided pairs be considered at
      // all.
      var output = Run(TwoMeshes(), grid.ToArray(), new[] { "MeshFromLines", "MaxSidesPerFace=12", "DeleteInput=No", "all" });
      // Four squares; neither the outline (a vertex inside) nor two squares together (a line across) is a face.
      Assert.Contains("Added a mesh with 4 polygons and 9 vertices.", output);
    }

    [Fact]
    public void MeshFromLinesRefusesTooFewLinesAndTooManySides()
    {
      var output = Run(TwoMeshes(), CubeLines, new[] { "MeshFromLines", "MaxSidesPerFace=20", "MaxSidesPerFace=3", "DeleteInput=No", "2 3", "all" });
      // 20 is rejected and the prompt then takes 3.
      Assert.Contains("MaxSidesPerFace: \"20\" is not a valid value.", output);
      // Two lines are too few, so the prompt asks again and all is answered.
      Assert.Contains("Pick at least 3 object(s).", output);
      // The cube's faces are quads, so with at most three sides no polygon is found.
      Assert.Contains("Lines did not form any polygon.", output);
    }

    [Fact]
    public void MeshCleanUpKeepsItsToleranceForTheNextRun()
    {
      var output = Run(TwoMeshes(), new[] { "TestNewMeshCleanUp", "Tolerance=0.5", "0 1", "TestNewMeshCleanUp", "" });
      // The tolerance is printed in exponent form.
      Assert.Contains("Tolerance 5.000000e-001. \nAll meshes are OK.", output);
      // The second run shows Tolerance=0.5 already set at its prompt.
      Assert.Contains("Select meshes to clean up: ( Tolerance=0.5 ): \n", output);
    }

    [Fact]
    public void SplitWithCurveAndPullCurveFindNothingToAdd()
    {
      // Of several meshes picked, the first is used.
      var output = Run(TwoMeshes(), new[] { "Line 0,0,0 1,1,0", "NewMeshSplitWithCurve", "0 1", "1", "2", "TestPullCurveToMesh", "Tolerance=Literal", "0", "2", "List" });
      Assert.DoesNotContain("Pick at most", output);
      Assert.Contains("1 object(s) not accepted.", output);
      Assert.Contains("Select mesh to pull curves to and then use to split: ( Tolerance=Literal ): 0", output);
      // The two meshes and the line are all that remain, so neither command added anything.
      Assert.Contains("3 object(s).", output);
    }

    [Fact]
    public void ExplodeMeshAnomalyKeepsFacesInsideTheBox()
    {
      var output = Run(TwoMeshes(), new[] { "TestExplodeMeshAnomaly", "FilterFarAway=0.5", "0", "List", "TestExplodeMeshAnomaly", "0", "List" });
      Assert.Contains("0: Mesh \"square\" 4 vertices, 1 faces", output);
      // On the second run the square is replaced by an unnamed copy of its face at the end, which
      // moves the triangle to index 0.
      Assert.Contains("0: Mesh \"triangle\" 3 vertices, 1 faces\n1: Mesh \"\" 4 vertices, 1 faces\n2 object(s).", output);
    }

    [Fact]
    public void ExplodeMeshAnomalyDropsLongThinFacesOnlyWhenAskedTo()
    {
      var path = Path.Combine(HostSession.Folder(), "thin.obj");
      File.WriteAllText(path, "v 0 0 0\nv 20 0 0\nv 0 1 0\no thin\nf 1 2 3\n");
      var output = HostSession.Run($"-Open \"{path}\"", "", "TestExplodeMeshAnomaly", "FilterLongTiny=Yes", "0", "List", "TestExplodeMeshAnomaly", "0", "List");
      // Turned on, the face (longest edge 20 times the shortest) is dropped and the mesh left in place.
      Assert.Contains("FilterLongTiny=Yes ): 0\nCommand: List\n0: Mesh \"thin\" 3 vertices, 1 faces\n1 object(s).", output);
      // Left at No, the face is copied out and the mesh replaced.
      Assert.Contains("FilterLongTiny=No ): 0\nCommand: List\n0: Mesh \"\" 3 vertices, 1 faces\n1 object(s).", output);
    }

    [Fact]
    public void DebugOptionsAndErrorPrintingAreKeptBetweenRuns()
    {
      var output = HostSession.Run("TestMXDebug 7 True", "TestMXDebug 7 False", "TestPrintMeshIntersectionErrors", "TestPrintMeshIntersectionErrors");
      Assert.Contains("Debug option 7 was False and is now set to True.", output);
      Assert.Contains("Debug option 7 was True and is now set to False.", output);
      // The two runs toggle printing: on first, then silenced.
      Assert.Contains("errors are getting printed.\nCommand: TestPrintMeshIntersectionErrors\nMesh intersection errors are silenced.", output);
    }

    [Fact]
    public void HashingCommandFindsTheHashesAlike()
    {
      var output = HostSession.Run("TestBrabedorDotNetHashing");
      Assert.Contains(".Net hash bytes and OpenNURBS hasher bytes coincide.", output);
      Assert.Contains("NameHash bytes and ContentHash.NameHash bytes coincide.", output);
    }

    [Fact]
    public void NativeMeshSpeedAddsItsCopiesWithoutNativeArrays()
    {
      var output = Run(TwoMeshes(), new[] { "TestNativeMeshSpeed", "1", "List" });
      Assert.Contains("Double precision: array method:", output);
      Assert.Contains("Testing other operations succeeded.", output);
      // The document grows from two objects to seven; the last is an unnamed three-vertex mesh.
      Assert.Contains("6: Mesh \"\" 3 vertices, 1 faces\n7 object(s).", output);
    }

    [Fact]
    public void SelectionOnlyCommandsAndReportNeedAMesh()
    {
      var output = Run(TwoMeshes(), new[] { "TestBlastBadMesh", "0 1", "TestRemoveJustBeforeMeshSplit", "1", "TestMeshSplitReport", "" });
      // The selection-only commands print no line of their own.
      Assert.DoesNotContain("TestBlastBadMesh:", output);
      Assert.DoesNotContain("TestRemoveJustBeforeMeshSplit:", output);
      // The report command cancels on the empty answer.
      Assert.Contains("TestMeshSplitReport: Cancel", output);
    }
  }
}
