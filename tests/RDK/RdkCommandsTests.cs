/*
 * Each command's prompts are answered by the strings that follow it in the Run call. "Press" and
 * "Type" act on an open dialog, and "Look" prints its contents. "Panels" lists panels, marking
 * open ones "(open)". Tests that empty the shared Libraries folder, or that register panels again,
 * run in a process of their own.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests.RDK
{
  /// <summary>Part 015's commands, run from the host's command line.</summary>
  public class RdkCommandsTests
  {
    [Fact]
    public void ChangeLightTypeTurnsLightsIntoSpotAndLinearLights()
    {
      // Object 0 becomes a spot aimed at the origin with a 30° cone. Object 1 is aimed at its own
      // position, which is the cancelled case. Read from the expected lines, the linear step keeps
      // each light's position and points it at the answer given for it: 5,0,5 minus 0,0,5 is
      // 5,0,0. Its width is one twentieth of that length, 0.25 for 5 and 0.5 for 10.
      var output = HostSession.Run("New", "PointLight", "0,0,5", "PointLight", "10,0,5",
        "ChangeLightType", "0", "Spot", "0,0,0", "30",
        "ChangeLightType", "1", "Directional", "10,0,5",
        "Invert", "ChangeLightType", "Linear", "5,0,5", "20,0,5", "List");
      Assert.Contains("Spotlight radius. Type a number for the cone angle in degrees: 30\nCommand: ", output);
      // A target on the light itself gives no direction: the light is left as it was.
      Assert.Contains("Light direction target: 10,0,5\nChangeLightType: Cancel", output);
      Assert.Contains("0: Light \"\" WorldLinear at 0,0,5, direction 5,0,0, length 5,0,0, width 0,-0.25,0\n", output);
      Assert.Contains("1: Light \"\" WorldLinear at 10,0,5, direction 10,0,0, length 10,0,0, width 0,-0.5,0\n", output);
    }
  
    [Fact]
    public void DuplicateBlockDefinitionCopiesABlockUnderANewName()
    {
      // The first duplicate makes Wheel2. The second asks for the same name and is refused. The
      // interactive run accepts the dialog's proposed name with Press OK.
      var output = HostSession.Run("New", "Point 0,0,0", "Point 1,0,0", "Block", "0 1", "0,0,0", "Wheel",
        "-DuplicateBlockDefinition", "Wheel", "Wheel2", "-DuplicateBlockDefinition", "Wheel", "Wheel2",
        "DuplicateBlockDefinition", "Wheel", "Press OK", "Blocks");
      Assert.Contains("Invalid name. A block definition with that name already exists.", output);
      Assert.Contains("Block \"Wheel2\": 2 object(s), 0 instance(s)\n  Point \"\" 0,0,0\n  Point \"\" 1,0,0\n", output);
      // Interactively its dialog offers a free name.
      Assert.Contains("Block \"Wheel copy\": 2 object(s), 0 instance(s)", output);
    }
  
    [Fact]
    public void DownloadLibraryTexturesWalksTheLibraryFolderAndLibrariesBlocksOpensTheLibrariesPanel()
    {
      // A fresh name per run keeps these files apart from folders that earlier runs left in the
      // shared Libraries folder.
      var library = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HostData", "Libraries", "Test" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(Path.Combine(library, "Metals"));
      // readme.txt is the file the walk should not count.
      foreach (var file in new[] { "Steel.rmtl", "Metals/Gold.rmtl", "Sky.renv", "readme.txt" })
        File.WriteAllText(Path.Combine(library, file), "");
      var output = HostSession.Run("New", "DownloadLibraryTextures", "xyz", "LibrariesBlocks", "Panels", "");
      // A typed word starts the walk; each material, environment and texture file found is counted (the other files are passed over).
      var count = int.Parse(Regex.Match(output, @"Unpacked textures for (\d+) render content files").Groups[1].Value);
      // The count is a lower bound, because material files left by earlier runs under Libraries
      // are counted too.
      Assert.True(count >= 3);
      Assert.Contains("  Libraries (open)\n", output);
    }

    [Fact]
    public void DownloadLibraryTexturesOnAFreshStartWalksTheLibraryFolderTheHostMakes()
    {
      var libraries = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HostData", "Libraries");
      // With Libraries removed, the count must be 0 and the host itself must create the folder
      // again.
      if (Directory.Exists(libraries))
        Directory.Delete(libraries, true);
      var output = HostSession.RunInOwnProcess("DownloadLibraryTextures", "");
      Assert.Contains("Unpacked textures for 0 render content files\n", output);
      Assert.True(Directory.Exists(libraries));
    }
  
    [Fact]
    public void TheHiddenTestCommandsRunAndTheirFlagsTurnOver()
    {
      // The empty strings answer or close the prompt or dialog a command leaves open.
      // TestSnapshotsShowIcon runs twice to turn its flag on and then off. Each Yes/No command
      // runs three times so that its third prompt shows the answer given before.
      var output = HostSession.Run("New", "TestRdkShowEtoUiMaterialEditor", "TestRdkShowEtoUiEnvironmentEditor", "TestRdkShowEtoUiTextureEditor",
        "TestRdkShowEtoUiSun", "TestRdkShowEtoUiGroundPlane", "TestRdkShowEtoUiRenderSettings", "TestRdkShowEtoUiTestPanel",
        "TestRdkEtoUiObjectManager", "TestRdkPreview", "TestRdkDotNetSelectContents", "TestRenderPanel", "TestBlurrySvgs", "",
        "TestEtoDialog", "", "TestTextAreaOnCollapsibleSection", "",
        "TestHeart3D", "1,2,3", "10,0,0", "0,5,0", "TestRdkUnpackEmbeddedFilesDlg", "Look", "Press Cancel",
        "TestRdkShowEtoUiLights", "Panels", "",
        "TestSnapshotsShowIcon", "TestSnapshotsShowIcon",
        "TestRdkPrintDragDropData", "Yes", "TestRdkPrintDragDropData", "No", "TestRdkPrintDragDropData", "",
        "TestRdkShowEtoUiPropertiesPages", "Yes", "TestRdkShowEtoUiPropertiesPages", "No", "TestRdkShowEtoUiPropertiesPages", "");
      Assert.DoesNotContain(" failed: ", output);
      Assert.Contains("  Lights (open)\n", output);
      // The editors' and render panels' commands open the panels the plug-in registered; nothing registers the test panel.
      Assert.Contains("  Materials (open)\n  Environments (open)\n  Textures (open)\n  Rendering (open)\n  Sun (open)\n  Ground Plane (open)\n", output);
      Assert.Contains("Command: TestRdkShowEtoUiTestPanel\nNo panel has the id fbad1699-e886-48a8-98a7-dc41e8582c27.\n", output);
      Assert.Contains("Interactive rounded mesh heart created!\n", output);
      Assert.Contains("[ ] Remember my choice\n", output);
      Assert.Contains("[TestSnapshotsShowIcon] On\nCommand: TestSnapshotsShowIcon\n[TestSnapshotsShowIcon] Off\n", output);
      Assert.Contains("Turn on/off rdk drag and drop print data <Yes> ( No Yes ): No\n", output);
      Assert.Contains("Show the RDK Eto pages in object properties <Yes> ( No Yes ): No\n", output);
      // The third prompt offers <No>, the answer from the previous run, and the empty reply keeps
      // it.
      Assert.Contains("Show the RDK Eto pages in object properties <No> ( No Yes ): \n", output);
    }
  
    [Fact]
    public void TestRdkEtoDialogsRegistersItsThreePanelsInAHostOfItsOwn()
    {
      // Its panel types (Rendering, Sun, Ground Plane) are registered again under other captions: a host process of its
      // own keeps them from the shared host's panels.
      var output = HostSession.RunInOwnProcess("New", "TestRdkEtoDialogs", "Panels", "", "Panels \"Eto Sun\"", "Look", "Exit");
      // Only this process's Panels list shows the three extra captions. The "Eto Sun" panel's Look
      // shows its unchecked box.
      Assert.Contains("  Eto RenderSettings\n  Eto Sun\n  Eto Ground Plane\n", output);
      Assert.Contains("[ ] Manual control\n", output);
    }

    [Fact]
    public void ApplyDisplacementEditsThePickedObjectsDisplacementInItsDialog()
    {
      // Object 2 is the point. Both boxes get black point 0.25, and the 0.5 edit on object 0 is
      // cancelled. Only object 1 gets white point 0.8. The last Look on both boxes therefore shows
      // a shared 0.25 and a varying white point.
      var output = HostSession.Run("New", "MeshBox", "0,0,0", "10,10,0", "5", "MeshBox", "20,0,0", "30,10,0", "5", "Point 0,0,0",
        "ApplyDisplacement", "2", "0 1", "Type \"Black point\" 0.25", "Press Apply",
        "ApplyDisplacement", "0", "Type \"Black point\" 0.5", "Press Cancel",
        "ApplyDisplacement", "1", "Type \"White point\" 0.8", "Press Apply",
        "ApplyDisplacement", "0 1", "Look", "Press Cancel");
      // A point is no object the host meshes.
      Assert.Contains("Select objects for displacement: 2\n1 object(s) not accepted.\n", output);
      // Cancel puts back the values the dialog opened with; values the two objects don't share show as varying.
      Assert.Contains("Black point:\n0.25\nWhite point:\nVaries\n", output);
    }
  }
}
