using System.Linq;
using Xunit;

namespace Tests.Commands
{
  /// <summary>Part 003 (the command set) through the host's command line, on objects made with its own and the host's commands.</summary>
  public class CommandsTests
  {
    [Fact]
    public void PrimitivesLandWithTheSizesTypedAndKernelShapesFail()
    {
      var output = HostSession.Run("New",
        "Points", "0,0,0", "1,0,0", "Undo", "2,0,0", "",
        "Polygon", "NumSides=4", "0,0,0", "0,2,0",
        "MeshPlane", "XCount=4", "YCount=3", "0,0,0", "4,3,0",
        "MeshBox", "XCount=2", "YCount=1", "0,0,0", "2,1,0", "ZCount=1", "1",
        "MeshPlane", "0,0,0", "4,0,0", "Cancel",
        "Cylinder", "0,0,0", "2", "5",
        "SubDBox", "0,0,0", "1,1,0", "1",
        "SubDSphere Style=Uv 0,0,0 2", "SubDSphere 0,0,0 Cancel", "SubDEllipsoid 1,1,1 2 3 4",
        "List");
      // Undo took back the second point.
      Assert.Contains("0: Point \"\" 0,0,0\n1: Point \"\" 2,0,0\n", output);
      // A square inscribed in a circle of radius 2, its first corner towards 0,2,0, closed.
      Assert.Contains("2: PolylineCurve \"\" 0,2,0 to 0,2,0, 5 points\n", output);
      Assert.Contains("3: Mesh \"\" 20 vertices, 12 faces\n", output);
      // A 2x1x1 box of quads: 2(2*1 + 1*1 + 1*2) faces, its lattice points on the surface.
      Assert.Contains("4: Mesh \"\" 12 vertices, 10 faces\n5 object(s).", output);
      Assert.Contains("The corners make no rectangle.", output);
      Assert.Contains("Cylinder: Failure", output);
      Assert.Contains("SubDBox: Failure", output);
      // The sphere's mesh is the kernel's: the command takes its centre and radius and adds nothing.
      Assert.Contains("Radius of SubD sphere ( Style=Uv VerticalFaces=10 AroundFaces=10 ): Cancel\nSubDSphere: Cancel", output);
      // So is the ellipsoid's: the prompt answers Failure, the command Cancel.
      Assert.Contains("Third axis radius <1>: 4\nSubDEllipsoid: Cancel", output);
    }

    [Fact]
    public void IsolateHidesTheRestAndBlocksGetUniformScaleAndTheirAttributeKeys()
    {
      var output = HostSession.Run("New", "Point 0,0,0", "Point 1,0,0", "Point 2,0,0",
        "Isolate", "0", "List", "Unisolate", "IsolateLock", "1 2", "List", "UnisolateLock", "Isolate", "all",
        "New", "Point 0,0,0", "-Text", "Height=1", "%<UserText(\"block\",\"Part\",\"Part number?\",\"P-1\")>%", "0,1,0", "Block 0,1 0,0,0 Tag",
        "-Insert Tag 10,0,0 1,2,1", "-Insert Tag 20,0,0 2",
        "BlockResetScale", "1 2", "BlockResetScale", "0 1 2",
        "AddMissingBlockAttributeKeys", "0 1", "AddMissingBlockAttributeKeys", "0 1 2",
        "SelKeyValue", "Part", "P-1", "SelKey", "Nothing");
      Assert.Contains("0: Point \"\" 0,0,0\n1: Point \"\" 1,0,0 (hidden)\n2: Point \"\" 2,0,0 (hidden)\n", output);
      Assert.Contains("0: Point \"\" 0,0,0 (locked)\n1: Point \"\" 1,0,0\n2: Point \"\" 2,0,0\n", output);
      Assert.Contains("Unable to isolate, all objects were selected.", output);
      // The stretched and the doubled instance go back to scale one; then all three are at one.
      Assert.Contains("2 Blocks rescaled to one", output);
      Assert.Contains("3 Blocks already scaled to one and not changed", output);
      // The block's text field gives the key Part, with its default as the value.
      Assert.Contains("2 Field keys added", output);
      Assert.Contains("One field key added", output);
      Assert.Contains("Enter text value: P-1\n3 objects added to selection.", output);
      Assert.Contains("Enter text key: Nothing\n0 objects added to selection.", output);
    }
    [Fact]
    public void PolylinesLoseTheirInlinePointsAndSurfaceToolsFindNoSurfaceToWorkOn()
    {
      var output = HostSession.Run("New", "Polyline 0,0,0 1,0.01,0 2,0,0 3,0,0 3,2,0", "", "Polyline 0,0,1 1,1,1", "",
        "ReducePolyline 0,1 0.1", "List",
        "ClearDrawOrder 0,1", "ClearDrawOrder", "",
        "MeshBox 0,0,0 2,2,0 1", "Silhouette 2", "",
        "PlanarUnion 0,1", "", "PlanarDifference 2", "", "List");
      // Within 0.1 of the line through its neighbours: 1,0.01,0 and 2,0,0 go.
      Assert.Contains("0: PolylineCurve \"\" 0,0,0 to 3,2,0, 3 points\n1: PolylineCurve \"\" 0,0,1 to 1,1,1, 2 points\n", output);
      Assert.Contains("ClearDrawOrder: Cancel", output);
      // Silhouettes and planar booleans are kernel work: no curve is made, and no surface can be picked.
      Assert.Contains("Select coplanar surfaces to union: 0,1\n2 object(s) not accepted.", output);
      Assert.Contains("Creating silhouettes\n", output);
      Assert.EndsWith("faces\n3 object(s).\nCommand: ", output);
    }
    [Fact]
    public void InsertPlacesTheBlockAsTypedOrThroughItsDialogAndRefusesWhatItCannotPlace()
    {
      var output = HostSession.Run("New", "Point 0,0,0", "-Text", "Height=1", "%<UserText(\"block\",\"Part\",\"Part number?\",\"P-1\")>%", "0,1,0", "Block 0,1 0,0,0 Tag",
        "-Insert Tag 10,0,0 1,2,1",
        // The dialog (the last block inserted is chosen), then the block's attribute dialog, then the prompts the dialog leaves on.
        "Insert", "Press OK", "Press OK", "40,0,0", "3",
        "-Insert Nothing Cancel",
        "-Insert InsertAs=Objects Tag 30,0,0 1",
        "-Insert InsertAs=Block Tag 0,0,0 0",
        "InsertBlock Nope",
        "List", "SelKeyValue Part P-1");
      Assert.Contains("0: Instance \"\" block \"Tag\" at 0,0,0\n1: Instance \"\" block \"Tag\" at 10,0,0\n2: Instance \"\" block \"Tag\" at 40,0,0\n"
        + "3: Point \"\" 30,0,0\n4: TextEntity", output);
      Assert.Contains("Block \"Nothing\" not found.", output);
      Assert.Contains("A scale of zero makes no instance.\nInsert: Failure", output);
      Assert.Contains("Unable to insert block Nope, it does not exist in the current model", output);
      // Only the instance placed through the dialogs took the attribute's value.
      Assert.Contains("Enter text value: P-1\n1 object added to selection.", output);
    }
    [Fact]
    public void InsertPlacesABlockWithNoAttributesAndFilesReadAsBlocks()
    {
      var folder = HostSession.Folder();
      System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "quad.obj"), "v 0 0 0\nv 2 0 0\nv 2 1 0\nv 0 1 0\nf 1 2 3 4\n");
      var output = HostSession.Run("New", "Point 1,2,3", "Line 0,0,0 4,0,0", $"SaveAs \"{folder}/pts.hostdoc\"",
        "New", "Point 0,0,0", "Block 0 0,0,0 Plain", "InsertBlock Plain", "Press OK", "5,0,0", "2",
        // A file: its block options, the Insert dialog, (an OBJ: its import options), then the prompts.
        "InsertFile", $"{folder}/pts.hostdoc", "Press OK", "Press \"Individual Objects\"", "Press OK", "0,10,0", "1,1,2",
        // The OBJ with its point and scale on the command line; then again, as the block "quad" it already is.
        $"InsertFile \"{folder}/quad.obj\" 10,0,0 2", "Press OK", "Press \"Block instance\"", "Press OK", "Press OK",
        $"InsertFile \"{folder}/quad.obj\" 0,5,0 1", "Press OK", "Press \"Block instance\"", "Press OK", "List", "Blocks");
      // The point 1,2,3 and the line, scaled 1,1,2 and moved 0,10,0; then the OBJ's quad as the block "quad".
      Assert.Contains("1: Instance \"\" block \"Plain\" at 5,0,0\n2: Point \"\" 1,12,6\n3: LineCurve \"\" 0,10,0 to 4,10,0\n"
        + "4: Instance \"\" block \"quad\" at 10,0,0\n5: Instance \"\" block \"quad\" at 0,5,0\n6 object(s).", output);
      Assert.Contains("Block \"pts\": 2 object(s), 0 instance(s)\n  Point \"\" 1,2,3\n", output);
      Assert.Contains("Block \"quad\": 1 object(s), 2 instance(s)\n  Mesh \"\" 4 vertices, 1 faces\n", output);
    }
    [Fact]
    public void DotsTakeTheirTextHeightAndSecondaryTextAtThePointPicked()
    {
      var output = HostSession.Run("New", "-Dot Height 20 Hello 1,2,3", "-Dot SecondaryText More DisplayText World 4,5,6",
        "-Dot", "", "Dot", "Press OK", "7,7,7", "-Dot Cancel", "List");
      Assert.Contains("0: TextDot \"\" \"Hello\" at 1,2,3, 20 pixels high\n1: TextDot \"\" \"World\" at 4,5,6, 14 pixels high\n"
        + "2: TextDot \"\" \"\" at 7,7,7, 14 pixels high\n3 object(s).", output);
      Assert.Contains("Text string ( Font Height SecondaryText ): Cancel\nDot: Cancel", output);
    }
    [Fact]
    public void TextTurnsIntoBlockAttributesThatBlocksThenCarryAsKeys()
    {
      var output = HostSession.Run("New", "-Text Height=1 Part 0,0,0", "-Text Height=1 Color 0,2,0", "Point 5,5,5",
        "ConvertTextToBlockAttribute 0,1,2", "Press OK", "List",
        "Block 0,1 0,0,0 Tag", "-Insert Tag 10,0,0 1", "AddMissingBlockAttributeKeys 1", "SelKey Part",
        "ConvertTextToBlockAttribute 0", "");
      Assert.Contains("1 object(s) not accepted.\n", output);
      Assert.Contains("0: TextEntity \"\" \"%<UserText(\"block\", \"Part\", \"\", \"\")>%\" at 0,0,0\n"
        + "1: TextEntity \"\" \"%<UserText(\"block\", \"Color\", \"\", \"\")>%\" at 0,2,0\n2: Point \"\" 5,5,5\n3 object(s).", output);
      Assert.Contains("2 Field keys added\nCommand: SelKey Part\nEnter text key: Part\n1 object added to selection.", output);
      // A point is no text: nothing to convert.
      Assert.EndsWith("Pick at least 1 object(s).\nSelect text objects to convert to block attributes: \nConvertTextToBlockAttribute: Cancel\nCommand: ", output);
    }
    [Fact]
    public void TheKeyPromptAndDefaultTypedInTheDialogMakeTheAttribute()
    {
      var output = HostSession.Run("New", "-Text Height=1 Part 0,0,0", "ConvertTextToBlockAttribute 0",
        "Type #1 Name", "Type #2 Which", "Type #3 Bolt", "Press OK", "List");
      Assert.Contains("0: TextEntity \"\" \"%<UserText(\"block\", \"Name\", \"Which\", \"Bolt\")>%\" at 0,0,0\n1 object(s).", output);
    }
    [Fact]
    public void BoxEditSizesMovesAndTurnsTheSelectionThroughItsPanel()
    {
      // The box of the four: 0,0,0 to 2,3,4. Fields: #1-#3 size, #5-#7 scale, #9-#11 position, #13-#15 rotation.
      var output = HostSession.Run("New", "Point 0,0,0", "Point 2,1,0", "Point 1,3,4", "Polyline 1,1,1 2,2,2", "",
        "-BoxEdit Visible Yes", "Invert", "Look", "Type #1 4", "Press Apply", "List",
        // No length: the size stays.
        "Type #9 10", "Type #2 abc", "Press Apply", "List",
        "Press \"Copy objects\"", "Type #13 90", "Press Apply", "List",
        "-BoxEdit Visible Maybe", "-BoxEdit Visible Toggle", "Look");
      Assert.Contains("[BoxEdit]\n4 objects selected\n[Apply]\n[Reset]\nX:\n2\n[ ] Uniform\nY:\n3\nIncrement:\nZ:\n4\n", output);
      // Twice as wide from its left side, then its left side moved to 10.
      Assert.Contains("0: Point \"\" 0,0,0\n1: Point \"\" 4,1,0\n2: Point \"\" 2,3,4\n3: PolylineCurve \"\" 2,1,1 to 4,2,2, 2 points\n4 object(s).", output);
      Assert.Contains("0: Point \"\" 10,0,0\n1: Point \"\" 14,1,0\n2: Point \"\" 12,3,4\n3: PolylineCurve \"\" 12,1,1 to 14,2,2, 2 points\n4 object(s).", output);
      // Copies turned a quarter round X about the box's corner.
      Assert.Contains("6: Point \"\" 12,-4,3\n7: PolylineCurve \"\" 12,-1,1 to 14,-2,2, 2 points\n8 object(s).", output);
      Assert.Contains("Visible: \"Maybe\" is not a valid value.", output);
      Assert.EndsWith("Command: Look\nNo dialog or panel is open.\nCommand: ", output);
    }
    [Fact]
    public void BoxEditBoxesABlockInstanceByItsObjectsPlaced()
    {
      // The block's points 0,0,0 and 2,1,3, placed at 10,0,0 twice as large: a box 4 x 2 x 6 from 10,0,0.
      var output = HostSession.Run("New", "Point 0,0,0", "Point 2,1,3", "Block 0,1 0,0,0 Two", "-Insert Two 10,0,0 2",
        "-BoxEdit Visible Yes", "Pick 1", "Look", "Type #9 20", "Press Apply", "List", "-BoxEdit Visible No");
      Assert.Contains("1 object selected\n[Apply]\n[Reset]\nX:\n4\n[ ] Uniform\nY:\n2\nIncrement:\nZ:\n6\n", output);
      // Moved (or copied: "Copy objects" is a kept setting) so that its box, from x = 10, starts at x = 20.
      Assert.Contains("Instance \"\" block \"Two\" at 20,0,0\n", output);
    }
    [Fact]
    public void BoxEditTurnsTheSelectionAboutItsPivotThenMovesIt()
    {
      // The box of the three: 0,0,0 to 2,3,4, its pivot the corner 0,0,0: moved to y = 10 and turned a quarter round X.
      var output = HostSession.Run("New", "Point 0,0,0", "Point 2,1,0", "Point 1,3,4", "-BoxEdit Visible Yes", "Invert",
        "Type #10 10", "Type #13 90", "Press Apply", "List", "-BoxEdit Visible No");
      // Turned about the corner where it stands, then moved (or copied: "Copy objects" is a kept setting) with it to y = 10.
      Assert.Matches("\\d: Point \"\" 0,10,0\n\\d: Point \"\" 2,10,1\n\\d: Point \"\" 1,6,3\n", output);
    }
    [Fact]
    public void BoxEditWorksInASecondDocumentOfTheSession()
    {
      // The first document's panel, still open when New closes the document, closes with it.
      var output = HostSession.Run("New", "Point 0,0,0", "BoxEdit", "New", "Point 1,1,1", "Point 2,2,2", "BoxEdit", "Invert",
        "Type #10 3", "Press Apply", "List");
      // Moved up 3 in Y (or copied: "Copy objects", which an earlier test may turn on, is a kept setting).
      Assert.Matches("\\d: Point \"\" 1,3,1\n\\d: Point \"\" 2,4,2\n", output);
    }
    [Fact]
    public void MatchCrvRibbonOffsetAndDevLoftWorkOnTheCurvesNurbsFormsAndStopAtTheKernelsWork()
    {
      var output = HostSession.Run("New", "Line 0,0,0 5,0,0", "Polyline 5,0,0 6,1,0 8,1,0", "", "Point 1,1,1",
        "MatchCrv", "2", "0", "1", "", "Polyline 0,0,0 4,0,0 4,3,0 0,0,0", "", "RibbonOffset", "0", "3", "2,-1,0", "Press OK",
        "-RibbonOffset", "3", "2,-1,0", "", "DevLoft", "2", "0,1", "", "TestDevLoft", "0,1", "List");
      // A point is no curve; the end condition is the kernel's, so the line becomes its unchanged NURBS form.
      Assert.Contains("Select first curve near end to change: 2\n1 object(s) not accepted.", output);
      Assert.Contains("Pick second curve near end to match: 1\nChoose point to edit: \nDialog closed\n", output);
      // An open line is no closed curve to offset; the ribbon offset is the kernel's: nothing is added.
      Assert.Contains("Select closed curve to offset: 0\n1 object(s) not accepted.\nPick at least 1 object(s).\nSelect closed curve to offset: 3\n"
        + "Side to offset: 2,-1,0\nRibbon offset options: Press OK\nButton: OK\n", output);
      Assert.Contains("RibbonOffset options ( OffsetDistance=1 BlendRadius=1 RebuildResult=Off RefitResult=Off CreateSurface=Off ): \nCommand: DevLoft", output);
      // The developable loft's preview waits for Enter; its sweep is the kernel's.
      Assert.Contains("Select two curves: 2\n1 object(s) not accepted.\nPick at least 2 object(s).\nSelect two curves: 0,1\n"
        + "Press Enter to accept. ( Density=4 Untwist AddRuling CurvatureDisplay=No ): \nSurface creation failed\nDevLoft: Failure", output);
      Assert.Contains("Pick 2 curves: 0,1\nCommand: List\n0: NurbsCurve \"\" 0,0,0 to 5,0,0\n1: PolylineCurve", output);
      Assert.EndsWith("4 object(s).\nCommand: ", output);
    }
    [Fact]
    public void MoveUvnAndAlignMoveTheGripsPickedAndTheirObjectsFollow()
    {
      var output = HostSession.Run("New", "MoveUVN", "Press 10", "Look", "-MoveUVN", "Maybe", "Hide", "Look", "-MoveUVN Toggle", "Look",
        "Point 1,1,0", "TestAlignControlPoints", "0", "", "Polyline 0,0,0 4,0,0 4,3,0", "",
        "Polyline 0,0,0 4,0,0 4,3,0 0,0,0", "", "PointsOn 0,1,2", "Pick 1:g2",
        // Along the tangent (the last side, +Y) by the step 10, then back along the control polygon by 1.
        "Press >", "Press \"Along control polygon\"", "Press 1", "Press <", "List",
        "TestAlignControlPoints", "0:g0,1:g0,2:g0", "Align=Line", "", "0,5,0", "10,5,0", "List", "-MoveUVN Hide");
      var looks = output.Split(new[] { "Command: Look\n" }, System.StringSplitOptions.None).Skip(1).Select(l => l.Substring(0, l.IndexOf("Command:"))).ToList();
      Assert.Contains("[Move UVN]\nU\n[<]\n[>]\nV\n[<]\n[>]\nN\n[<]\n[>]\nScale:\n10\n", looks[0]);
      Assert.Equal("No dialog or panel is open.\n", looks[1]);
      Assert.Contains("[Move UVN]", looks[2]);
      Assert.Contains("MoveUVN window is visible. New value ( Show Hide Toggle ): Maybe\nUnknown command option.", output);
      // A point is no control point; its grip is.
      Assert.Contains("Select control points to align: 0\n1 object(s) not accepted.", output);
      Assert.Contains("TestAlignControlPoints: Cancel\n", output);
      // The closed polyline's start and end are one grip.
      Assert.Contains("7 grip(s) on.", output);
      Assert.Contains("0: Point \"\" 1,1,0\n1: PolylineCurve \"\" 0,0,0 to 4,12,0, 3 points\n", output);
      // The point and the polylines' first corners onto the line y = 5 (the closed one's end with its start).
      Assert.Contains("0: Point \"\" 1,5,0\n1: PolylineCurve \"\" 0,5,0 to 4,12,0, 3 points\n2: PolylineCurve \"\" 0,5,0 to 0,5,0, 4 points\n", output);
    }
    [Fact]
    public void AGripMovedOnALineMadeNurbsMovesItsEndAndItsBox()
    {
      var output = HostSession.Run("New", "Line 1,2,0 4,2,0", "Line 4,2,0 4,6,0", "MatchCrv", "0", "1", "", "PointsOn 0", "Pick 0:g1",
        "MoveUVN", "Press 1", "Press \"Along tangent\"", "Press >", "Press >", "List", "-MoveUVN Hide", "-BoxEdit Visible Yes", "Pick 0", "Look",
        "-BoxEdit Visible No");
      // The end grip twice by 1 along the line; the degree-1 NURBS curve is the line through its control points.
      Assert.Contains("0: NurbsCurve \"\" 1,2,0 to 6,2,0\n", output);
      // Its box: 5 x 0 x 0 (size fields), at 1,2,0 (position fields).
      Assert.Contains("1 object selected\n[Apply]\n[Reset]\nX:\n5\n[ ] Uniform\nY:\n0\nIncrement:\nZ:\n0\n", output);
      Assert.Contains("Scale:\nX:\n1\n[ ] Uniform\nY:\n2\nIncrement:\nZ:\n0\n", output);
    }
    [Fact]
    public void OneViewKeepsItsOptionsAndDraftAngleAnalysisTakesMeshesOnly()
    {
      var output = HostSession.Run("New", "OneView", "Angle=15", "UpdateCPlane=No", "", "OneView", "Angle=abc", "Cancel",
        "MeshPlane", "0,0,0", "4,3,0", "Point 1,1,1", "DraftAngleAnalysis", "1", "0", "DraftAngleAnalysis", "");
      Assert.Contains("UpdateCPlane=No ViewLabel=Yes MaximizePerspective=Yes ): \nOneView command is now enabled.", output);
      Assert.Contains("Set options for OneView ( Enabled=Yes Angle=15 UpdateCPlane=No ViewLabel=Yes MaximizePerspective=Yes ): Angle=abc\n"
        + "Angle: \"abc\" is not a valid value.", output);
      Assert.Contains("OneView: Cancel", output);
      Assert.Contains("Select objects for draft angle analysis: 1\n1 object(s) not accepted.", output);
      Assert.EndsWith("Select objects for draft angle analysis: \nDraftAngleAnalysis: Cancel\nCommand: ", output);
    }
  }
}
