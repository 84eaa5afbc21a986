using System.IO;
using Xunit;

namespace Tests.Commands
{
  /// <summary>Part 003's developer and test commands through the host's command line.</summary>
  public class DeveloperCommandsTests
  {
    /// <summary>The Eto example dialog and its twin built from XAML markup: Pick Point sets the point, OK adds it, Cancel adds none.</summary>
    [Fact]
    public void EtoExamplesAddThePointPickedInTheirDialog()
    {
      var output = HostSession.Run("New", "TestExampleEto", "Press \"Pick Point >>\"", "1,2,3", "Press OK",
        "TestXamlEto", "Press \"Pick Point >>\"", "4,5,6", "Look", "Press OK", "TestXamlEto", "Press Cancel", "List");
      Assert.Contains("[Eto XAML Example]\nX:\n4\nY:\n5\nZ:\n6\n", output);
      Assert.Contains("TestXamlEto: Cancel", output);
      Assert.Contains("0: Point \"\" 1,2,3\n1: Point \"\" 4,5,6\n2 object(s).", output);
    }

    /// <summary>The render content tests: the user's render content folder is restored; a rename of the default material's
    /// render material reads back through its top-level content; a basic material is made from a display material.</summary>
    [Fact]
    public void RenderContentTestsRestoreTheFolderAndKeepTheName()
    {
      var output = HostSession.Run("New", "TestRestoreRenderContent", "TestDotNetContentSafety", "TestPelmeVex", "", "RenderContents", "",
        "TestRH48140", "");
      var folder = Path.Combine(Rhino.ApplicationSettings.FileSettings.LocalProfileDataFolder, "Render Content");
      Assert.Contains("Content restored to " + folder + "\n", output);
      Assert.True(Directory.Exists(folder));
      Assert.Contains("Default content name =Renamed\n", output);
      Assert.Contains("Material \"Burly\" (BasicMaterial)\n  diffuse = 0.871,0.722,0.529,1\n", output);
      Assert.Contains("RH-48140 not tested\n", output);
    }

    /// <summary>Mapping channels: a mesh without a mapping has no channel; a box mapping (part 004's Test Crash sets one on the
    /// last mesh) has no custom mapping mesh. A material by object is added and assigned.</summary>
    [Fact]
    public void MappingTestsReadTheObjectsChannels()
    {
      var output = HostSession.Run("New", "MeshPlane 0,0,0 1,1,0", "TestRHCTryGetMappingMesh 0", "TestOnMaterialByObject 0",
        "Solve \"Test Crash\" C=true", "TestRHCTryGetMappingMesh 0");
      Assert.Contains("Object does not have mapping channel 1\n", output);
      Assert.DoesNotContain("TestOnMaterialByObject:", output);
      Assert.Contains("There is no custom mapping mesh on texture mapping channel 1\n", output);
    }

    /// <summary>Render mesh coordinates from Test Crash's box mapping: u runs the mapping's x side (10 long) on an upward quad, v
    /// its y side (whose length the crash test's race leaves); the custom mapping baked from them keeps them; a custom mapping
    /// can't be evaluated here, and the unwrapper fails: a mesh without coordinates, and none.</summary>
    [Fact]
    public void RenderMeshMappingSetsTheBoxMappingsCoordinates()
    {
      var obj = Path.Combine(HostSession.Folder(), "quad.obj");
      File.WriteAllText(obj, "o quad\nv 0 0 0\nv 5 0 0\nv 5 4 0\nv 0 4 0\nf 1 2 3 4\n");
      var output = HostSession.Run("New", "-Import " + obj, "", "Solve \"Test Crash\" C=true", "TestRHCSetRenderMeshTCs 0",
        "TestRenderMeshMapping 0", "TestRHCTryGetMappingMesh 0", "TestRHCSetRenderMeshTCs 0", "TestRHCUnwrapMesh 0", "List");
      var coordinates = @"4 vertices, 1 faces, texture coordinates \(0,0\) \(0\.5,0\) \(0\.5,(0\.\d+)\) \(0,\1\)\n";
      Assert.Matches("1: Mesh \"\" " + coordinates + "2: Mesh \"\" " + coordinates + "3: Mesh \"\" 4 vertices, 1 faces\n4 object", output);
    }

    /// <summary>The arc blend joins the picked ends of two curves with two arcs on Enter; the realtime viewport toggles find
    /// no view running a realtime display mode.</summary>
    [Fact]
    public void ArcBlendJoinsTheCurvesAndRealtimeTogglesNeedARealtimeView()
    {
      var output = HostSession.Run("New", "Line 0,0,0 10,0,0", "Line 10,5,0 20,5,0", "TestMArcBlend", "0", "1", "", "List",
        "ToggleLockedActiveRealtimeViewport");
      Assert.Contains("2: PolyCurve \"\" 0,0,0 to 10,5,0\n3 object(s).", output);
      Assert.Contains("Active view isn't in a realtime display mode\n", output);
    }

    /// <summary>The crash test's buttons throw, one in a thread of its own; the host (its own process, as `./run` starts it)
    /// reports each and goes on.</summary>
    [Fact]
    public void CrashTestsAreReportedAndTheHostGoesOn()
    {
      var output = HostSession.RunInOwnProcess("TestDotNetCrash", "Press \"Crash with NRE\"", "Press \"Crash with Arithmetic Overflow\"",
        "Press \"Crash inside thread\"", "TestDotNetGC", "Point 1,2,3", "List");
      Assert.Contains("Unhandled exception in a thread: System.InvalidOperationException: RhinoDotNetCrash in thread\n", output);
      Assert.Contains("0: Point \"\" 1,2,3\n", output);
      Assert.Contains("Command Press failed: System.NullReferenceException", output);
      Assert.Contains("Command Press failed: System.OverflowException", output);
      // The thread's report may land between the command's own lines.
      Assert.Contains("Waiting for pending finalizers ...\n", output);
      Assert.Contains("... finished.\n", output);
    }
  
    /// <summary>A strip whose middle triangle runs its shared edge the same way as its neighbour's: one face is turned.</summary>
    [Fact]
    public void UnifyNormalsTurnsTheFacesAgainstTheirNeighbours()
    {
      var obj = Path.Combine(HostSession.Folder(), "strip.obj");
      File.WriteAllText(obj, "o strip\nv 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\nv 2 0 0\nv 2 1 0\nf 1 2 3\nf 1 4 3\nf 2 5 6\n");
      var output = HostSession.Run("New", "-Import " + obj, "", "TestTalveto_UMN 0", "TestTalveto_UMN 0", "TestTalveto_UMN", "");
      Assert.Contains("Reversed the orientation of 1 faces.", output);
      Assert.Contains("All face normals are already oriented in the same direction.", output);
      Assert.Contains("TestTalveto_UMN: Cancel", output);
    }

    /// <summary>The text tests: text and an aligned dimension added, bold and italic set as RTF, RTF typed in, its first character read back.</summary>
    [Fact]
    public void TextTestsAddTextAndDimensionsAndFormatTheirRichText()
    {
      var output = HostSession.Run("New", "TestAddText", "TestRndAc", "List", "TestFirstChar", "0",
        "TestBold", "0", "TestBold", "FormatType=Italic", "0", "TestFirstChar", "0",
        "TestTextString", "0", "Type \"\" \"{\\rtf1{\\fonttbl{\\f0 Serif;}}\\f0\\ul Hello\\par World}\"", "Press Update", "Look", "Press Close", "TestFirstChar", "0");
      // (1,1) to (110,120): the square root of 109² + 119².
      Assert.Contains("2: LinearDimension \"\" \"161.38\" at 1,1,0", output);
      // Plain text has no RTF: the style's defaults are printed and the command fails.
      Assert.Contains("Facename: DejaVu Sans\nTestFirstChar: Failure", output);
      Assert.Contains("Bold: yes\nItalic: yes\nUnderline: no\nFacename: Arial\n", output);
      Assert.Contains("Plain text\nHello\nWorld\n", output);
      Assert.Contains("Bold: no\nItalic: no\nUnderline: yes\nFacename: Serif\n", output);
    }

    /// <summary>The number box that reads lengths: a length typed in inches becomes millimetres; an expression it cannot read leaves the value.</summary>
    [Fact]
    public void NumberBoxReadsLengthsWithUnits()
    {
      var output = HostSession.Run("New", "TestNumericUpDownWithText", "Type #7 \"2 apples\"", "Look", "Type #7 3in", "Look", "Press OK");
      Assert.Contains("Text=\n(varies)\n  Value=\n0.123456789012346\n", output);
      Assert.Contains("Text=\n76.2000\n  Value=\n76.2\n", output);
      Assert.Contains("Value changed(True)", output);
    }

    /// <summary>The block attributes picked are written as CSV, one row per block; a block with no attributes is not accepted.</summary>
    [Fact]
    public void BlockAttributesAreExportedAsCsv()
    {
      var csv = Path.Combine(HostSession.Folder(), "attributes");
      var output = HostSession.Run("New", "-Text", "Height=1", "%<UserText(\"block\",\"Part\",\"Part number?\",\"P-1\")>%", "0,1,0", "Block 0 0,0,0 Tag",
        "-Insert Tag 10,0,0 1", "-Insert Tag 20,0,0 2", "AddMissingBlockAttributeKeys", "0 1",
        "TestExportBlockAttributes", "0 1", "", csv, "TestExportBlockAttributes", "2", "");
      Assert.Contains("1 object(s) not accepted.", output);
      Assert.Equal("\"BlockName\",\"Part\"\n\"Tag\",\"P-1\"\n\"Tag\",\"P-1\"\n", File.ReadAllText(csv + ".csv").Replace("\r", ""));
    }

    /// <summary>The UI settings panel opens from its command; all settings are set to be reset; the macOS crash test says it
    /// runs there only.</summary>
    [Fact]
    public void SettingsPanelOpensSettingsResetAndMacOnlyTestSaysSo()
    {
      var output = HostSession.Run("TestRhinoUiSettings", "Look", "-TestResetSettings All", "TestXamarinMacCrash");
      Assert.Contains(" ( All WindowPositions ): All\nYou must restart Rhino for this change to take effect\n", output);
      Assert.Contains("[Rhino UI Settings]\nStep update delay:\n", output);
      Assert.Contains("TestXamarinMacCrash tests a macOS crash: it runs on macOS only.", output);
    }

    /// <summary>Per-face colours are for brep and SubD faces, which the kernel makes none of here: a mesh is not accepted.</summary>
    [Fact]
    public void PerFaceColorsTakeNoMesh()
    {
      var output = HostSession.Run("New", "MeshPlane 0,0,0 1,1,0", "TestSetPerFaceColor", "0", "");
      Assert.Contains("Select faces: 0\n1 object(s) not accepted.", output);
      Assert.Contains("TestSetPerFaceColor: Cancel", output);
    }

    /// <summary>Squishing a mesh is the kernel's flattening: nothing is added, the options are kept; nothing is a squished pattern to squish back.</summary>
    [Fact]
    public void SquishAddsNothingAndKeepsItsOptions()
    {
      var output = HostSession.Run("New", "MeshPlane 0,0,0 1,1,0", "TestSquishCS", "Decorate=Yes", "0", "", "List", "TestSquishCS", "", "TestSquishBackCS", "0", "");
      Assert.Contains("1 object(s).", output);
      Assert.Contains("Outside=Up Decorate=Yes ): \nTestSquishCS: Cancel", output);
      Assert.Contains("Select 2-D pattern surface or mesh: 0\n1 object(s) not accepted.", output);
    }

    /// <summary>The modeless edit mode: one window per document, ended by its buttons or by the document closing.</summary>
    [Fact]
    public void ModelessEditModeEndsWithItsWindowOrItsDocument()
    {
      var output = HostSession.Run("New", "TestModelessEditCommand", "TestModelessEditCommand", "Press Cancel", "TestModelessEditCommand", "New");
      Assert.Contains("Already in TestModelessEditCommand mode", output);
      Assert.Contains("TestModelessEditCommand ended with Result: Cancel", output);
      Assert.Contains("Command: New\nDocument closed while still in TestModelessEditCommand", output);
    }
  }
}
