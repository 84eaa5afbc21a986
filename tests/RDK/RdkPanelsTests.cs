using System;
using System.IO;
using Xunit;

namespace Tests.RDK
{
  /// <summary>Part 015's panels, opened from the host's menu of panels.</summary>
  public class RdkPanelsTests
  {
    [Fact]
    public void LightsPanelListsTheDocumentsLightsAndTurnsOneOff()
    {
      var output = HostSession.Run("New", "PointLight", "0,0,10", "SpotLight", "5,0,10", "5,0,0", "SpotLight", "1,1,1", "1,1,1",
        "Panels Lights", "Look", "Select <Spot>", "Press \"Selected light(s) on/off\"", "Select \"Inverse Squared\"", "Select Sun", "Press \"Sun on/off.\"",
        "Type Unnamed Key", "Type Key \"\"", "ClosePanel Lights", "Panels Lights", "Look", "List");
      Assert.Contains("The light shines nowhere: its target is where it stands.", output);
      Assert.Contains("  <Off> | Sun | <Sun> | 1\n  <On> | Unnamed | [ ]  | <Point> | 1 | Default | <Constant>\n  <On> | Unnamed | [ ]  | <Spot> | 1 | Default | <Constant>\n  3 row(s)", output);
      // Opened again, the panel reads the lights and the sun as the document now has them: one renamed in place (an empty name refused).
      Assert.Contains("  <On> | Key | [ ]  | <Point> | 1 | Default | <Constant>\n  <On> | Sun | <Sun> | 1\n  <Off> | Unnamed | [ ]  | <Spot> | 1 | Default | <Inverse Squared>\n  3 row(s)", output.Substring(output.LastIndexOf("Command: Look")));
      Assert.Contains("0: Light \"Key\" WorldPoint", output);
    }

    [Fact]
    public void PanelsListsTheRegisteredPanelsAndOpensThemEmptyWhereTheHostsNativeSideHoldsTheirData()
    {
      var output = HostSession.Run("New", "Panels", "", "Panels Materials", "Panels Rendering", "Panels Nowhere", "Panels", "", "Look");
      Assert.Contains("  Named Views\n", output);
      Assert.Contains("  Ground Plane\n", output);
      Assert.Contains("No panel \"Nowhere\".", output);
      Assert.Contains("  Materials (open)\n", output);
      Assert.Contains("[Materials]\n[Add material]\n", output);
      Assert.Contains("[ ] Render curves\n", output);
    }

    [Fact]
    public void LibrariesOptionsPageKeepsWhatItsCheckBoxesSay()
    {
      var output = HostSession.Run("New", "Pages", "", "Pages Libraries", "Look", "Press \"Show custom folders\"", "Press OK", "Pages Libraries", "Look", "Press Cancel");
      Assert.Contains("  Libraries\n  Block Content\n  File Explorer\n", output);
      // Opened again, the page reads its settings back: the check box shows the other state.
      var looks = output.Split(new[] { ": Look\n" }, System.StringSplitOptions.None);
      Assert.Equal(3, looks.Length);
      var before = looks[1].Contains("[x] Show custom folders\n");
      Assert.NotEqual(before, looks[2].Contains("[x] Show custom folders\n"));
      Assert.Contains(before ? "[ ] Show custom folders\n" : "[x] Show custom folders\n", looks[2]);
    }

    [Fact]
    public void BlockDefinitionsPanelListsTheDocumentsBlocks()
    {
      var output = HostSession.Run("New", "Point 0,0,0", "Point 1,0,0", "Block", "0 1", "0,0,0", "Wheel", "Line 0,0,0 1,1,0", "Block", "1", "0,0,0", "Axle",
        "Panels", "Block Definitions", "Look", "Type Search ax", "Look");
      Assert.Contains("  Wheel\n  Axle\n  2 row(s)\n2 block definitions in document | 0 selected\n", output);
      // The search text filters the rows (ignoring case).
      Assert.Contains("Search: ax\n  Axle\n  1 row(s)\n", output);
    }

    [Fact]
    public void BlockDefinitionsPanelListsABlockMadeWhileItShows()
    {
      var output = HostSession.Run("New", "Point 0,0,0", "Panels", "Block Definitions", "Block", "0", "0,0,0", "Seat", "Look");
      // The block table tells of the block added, so the panel reads the document again once the host is idle.
      Assert.Contains("  Seat\n  1 row(s)\n1 block definitions in document | 0 selected\n", output);
    }

    [Fact]
    public void BlockDefinitionsPanelCreatesABlockFromObjectsTheUserPicks()
    {
      // The panel's script pauses for the objects and the base point; the name prompt's Enter gives an unused name.
      var output = HostSession.Run("New", "Point 0,0,0", "Point 1,0,0", "Panels", "Block Definitions", "Press \"Create Block Definition\"",
        "Press \"From selected objects\"", "0 1", "0,0,0", "Type \"Block 01\" Pair", "Blocks");
      Assert.Contains("Block \"Block 01\" made of 2 object(s).", output);
      Assert.Contains("Block \"Pair\": 2 object(s), 1 instance(s)\n  Point \"\" 0,0,0\n  Point \"\" 1,0,0\n", output);
    }

    [Fact]
    public void BlockDefinitionsPanelRenamesInPlaceAndDeletesAnUnusedBlock()
    {
      var output = HostSession.Run("New", "Point 0,0,0", "Block", "0", "0,0,0", "Wheel", "Line 0,0,0 1,1,0", "Block", "1", "0,0,0", "Axle",
        "-DuplicateBlockDefinition Wheel Spare", "Panels", "Block Definitions", "Type Wheel Axle", "Type Wheel Rim",
        "Select Axle", "Key Delete", "Select Spare", "Key Delete", "Key Delete", "Look", "Blocks");
      // A used name and a block in use are refused; the second Delete, with nothing selected, deletes nothing.
      Assert.Contains("The block name \"Axle\" is already used.", output);
      Assert.Contains("Block \"Axle\" is in use and is not deleted.", output);
      Assert.Contains("  Rim\n  Axle\n  2 row(s)\n2 block definitions in document | 0 selected\n", output);
      Assert.Contains("Block \"Rim\": 1 object(s), 1 instance(s)\n  Point \"\" 0,0,0\nBlock \"Axle\"", output);
    }

    [Fact]
    public void BlockDefinitionsRowsRightClickedOpenTheirContextMenu()
    {
      // Rows lie 20 pixels apart under the header: y 30 is Wheel's, 50 Spare's.
      var output = HostSession.Run("New", "Point 0,0,0", "Block", "0", "0,0,0", "Wheel", "-DuplicateBlockDefinition Wheel Spare", "Panels", "Block Definitions",
        "Click TreeGridView 10,30 Right", "Look", "Press Delete", "Click TreeGridView 10,50 Right", "Press Delete", "Blocks");
      Assert.Contains("[Context menu]\n  Rename\n  Delete (disabled)\n[Block Definitions]", output);
      Assert.Contains("\"Delete\" is disabled.", output);
      Assert.Contains("Command: Blocks\nBlock \"Wheel\": 1 object(s), 1 instance(s)\n  Point \"\" 0,0,0\nCommand:", output);
    }

    [Fact]
    public void NamedViewsPanelListsAddsRenamesRestoresAndDeletesTheDocumentsNamedViews()
    {
      var output = HostSession.Run("New", "NamedView", "Save", "Front", "NamedView", "Save", "Side", "Panels", "Named Views", "Look",
        "Press Restore", "Select Front", "Press Restore", "Press Rename", "Type", "Item name", "Side", "Press OK", "Press Rename", "Type", "Item name", "", "Press OK",
        "Press Rename", "Type", "Item name", "Back", "Press OK", "Press Add", "Press Cancel", "Select Side", "Press Delete", "Look", "NamedView", "Restore", "Back");
      Assert.Contains("  Front\n  Side\n  2 row(s)", output);
      Assert.Contains("\"Restore\" is disabled.", output);
      Assert.Contains("Named View \"Front\" restored in the Top view.", output);
      Assert.Contains("The name \"Side\" is already used.", output);
      Assert.Contains("A name can't be empty.", output);
      // Renamed, one added under a free name, one deleted: the document's table as the panel and NamedView see it.
      Assert.Contains("  Back\n  Named View 1\n  2 row(s)\nCommand: NamedView\nNamed view ( Save Restore ): Restore\nName of view to restore: Back\nCommand:", output);
    }

    [Fact]
    public void NamedCPlanesPanelAddsRenamesRestoresAndDeletesTheDocumentsNamedCPlanes()
    {
      var output = HostSession.Run("New", "Panels \"Named CPlanes\"", "Press Add", "Type \"Item name\" Ground", "Press OK", "Press Add", "Press OK",
        "Select Ground", "Press Rename", "Type \"Item name\" \"Named CPlane 1\"", "Press OK", "Press Rename", "Type \"Item name\" Floor", "Press OK",
        "Press Restore", "Select \"Named CPlane 1\"", "Press Delete", "ClosePanel \"Named CPlanes\"", "Panels \"Named CPlanes\"", "Look");
      Assert.Contains("The name \"Named CPlane 1\" is already used.", output);
      Assert.Contains("Named CPlane \"Floor\" restored in the Top view.", output);
      Assert.Contains("  Floor\n  1 row(s)", output.Substring(output.LastIndexOf("Command: Look")));
    }

    [Fact]
    public void SnapshotsPanelAddsRenamesRestoresAndDeletesTheDocumentsSnapshots()
    {
      var output = HostSession.Run("New", "Layer New Walls", "Panels Snapshots", "Press Add", "Type \"Item name\" Before", "Press OK",
        "Layer Off Walls", "Press Add", "Press Cancel", "Look", "Select Before", "Press Rename", "Type \"Item name\" \"\"", "Press OK",
        "Press Rename", "Type \"Item name\" \"Snapshot 1\"", "Press OK", "Press Restore", "Layer List", "Select \"Snapshot 1\"", "Press Delete", "Look");
      Assert.Contains("  Before\n  Snapshot 1\n  2 row(s)", output);
      Assert.Contains("A name can't be empty.", output);
      Assert.Contains("The name \"Snapshot 1\" is already used.", output);
      // Restored, the snapshot taken before the layer was turned off turns it on again.
      Assert.Contains("Snapshot \"Before\" restored in the Top view.", output);
      Assert.Contains("Walls: on, unlocked", output);
      Assert.Contains("  Before\n  1 row(s)", output);
    }

    [Fact]
    public void NamedPositionsPanelSavesAndRestoresWhereTheSelectedObjectsAre()
    {
      var output = HostSession.Run("New", "Point 0,0,0", "Point 5,0,0", "Panels \"Named Positions\"", "Press Add", "Invert", "Press Add",
        "Type \"Item name\" Start", "Press OK", "Press Add", "Press OK", "Look", "ClosePanel \"Named Positions\"", "BoxEdit", "Type #10 3", "Press Apply",
        "ClosePanel BoxEdit", "Panels \"Named Positions\"", "Select Start", "Press Restore", "List", "Press Delete", "Look");
      Assert.Contains("Select the objects whose position to save.", output);
      Assert.Contains("  Start\n  Named Position 1\n  2 row(s)", output);
      // Moved up 3 by BoxEdit, the points go back where the position saved them.
      Assert.Contains("Named Position \"Start\" restored: 2 object(s) moved back.", output);
      Assert.Contains("0: Point \"\" 0,0,0\n1: Point \"\" 5,0,0\n", output);
      Assert.Contains("  Named Position 1\n  1 row(s)", output);
    }

    [Fact]
    public void RenderingPanelKeepsWhatIsSetInTheDocumentsRenderSettings()
    {
      var output = HostSession.Run("New", "Panels Rendering", "Type Size 800", "Select \"1920 x 1080 [16:9] Full HD\"", "Press \"Render curves\"",
        "ClosePanel Rendering", "Panels Rendering", "Look");
      // The size follows the viewport's until another resolution is picked.
      Assert.Contains("\"Size\" is disabled.", output);
      // Opened again, the panel reads the document's render settings.
      var look = output.Substring(output.LastIndexOf("Command: Look"));
      Assert.Contains("Dimensions:\n(1920 x 1080 [16:9] Full HD) of 14\n[ ] Lock to viewport aspect ratio\nSize: \n1920\nx\n1080\n", look);
      Assert.Contains("[x] Render curves\n", look);
    }

    [Fact]
    public void GroundPlanePanelsSwitchTurnsTheDocumentsGroundPlaneOnAndItsFieldsLandInIt()
    {
      var output = HostSession.Run("New", "Panels \"Ground Plane\"", "Type \"Height above world XY\" 2", "Press \"Show Ground Plane\"",
        "ClosePanel \"Ground Plane\"", "Panels \"Ground Plane\"", "Press \"Show underside\"", "Type \"Height above world XY\" 2",
        "ClosePanel \"Ground Plane\"", "Panels \"Ground Plane\"", "Look");
      // Off, its fields are disabled; once on (the drawn switch pressed), they take what is set, the document's ground plane's.
      Assert.Single(System.Text.RegularExpressions.Regex.Matches(output, "\"Height above world XY\" is disabled."));
      Assert.Contains("[Show Ground Plane] (on)\n[x] Show underside\nHeight above world XY\n( ) Automatic\n(o) \n2\n", output);
    }

    [Fact]
    public void SunPanelKeepsThePlaceTypedInTheDocumentsSun()
    {
      var output = HostSession.Run("New", "Panels Sun", "Press \"Toggle the sun on and off\"", "Look", "Type Lat 52.5", "Type", "Long", "13.4", "ClosePanel Sun", "Panels Sun", "Look");
      // The document's sun: north 90 degrees, its position at noon on 21 June 2000 at latitude 0 (the sun 66.56 degrees high).
      Assert.Contains("North\n90\nAzimuth\n1.053522376\nAltitude\n66.5575104\n", HostSession.Rounded(output));
      // Opened again, the panel reads the document's sun: on (its own switch turned it on), its place, and the time zone it falls in.
      Assert.Contains("[Toggle the sun on and off] (on)\n", output.Substring(output.LastIndexOf("Command: Look")));
      Assert.Contains("Lat \n52.5\nLong \n13.4\nTime zone\n(UTC+1:00) of 36\n", output.Substring(output.LastIndexOf("Command: Look")));
    }

    [Fact]
    public void SunPanelShowsWhereTheSunStandsAtTheDateTimeAndPlaceTyped()
    {
      var output = HostSession.Run("New", "Panels Lights", "Select Sun", "Press \"Sun on/off.\"", "Panels Sun", "Type Lat 40.7", "Type Long -74", "Press \"Daylight saving\"", "Type Time \"2021-07-04 15:00\"",
        "Type Time \"1960-01-01 10:00\"", "Look");
      // 15:00 daylight saving time at 40.7 N 74 W (UTC-5:00) is 19:00 UTC: NOAA's formulas give azimuth 243.638, altitude 59.180.
      Assert.Contains("Azimuth\n243.6342236\nAltitude\n59.17916659\n", HostSession.Rounded(output));
      Assert.Contains("2021-07-04 15:00\n[x] Daylight saving\n60\nmins\n[Local: 3:00 PM]\n[UTC: 7:00 PM]\n", output);
      Assert.Contains("Lat \n40.7\nLong \n-74\nTime zone\n(UTC-5:00) of 36\n", output);
      // The picker's earliest date is 1971's first day (the section's own limit).
      Assert.Contains("The picker shows no 1960-01-01 10:00.", output);
    }

    [Fact]
    public void LibrariesPanelShowsTheFilesUnderItsFolderThatMatchTheSearch()
    {
      var token = Guid.NewGuid().ToString("N").Substring(0, 8);
      var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HostData", "Libraries", "Blocks", "Test" + token);
      Directory.CreateDirectory(Path.Combine(folder, "Metals"));
      foreach (var file in new[] { $"Steel{token}.rmtl", $"Metals/Gold{token}.rmtl", $"Sky{token}.renv" })
        File.WriteAllText(Path.Combine(folder, file), "");
      var output = HostSession.Run("New", "Panels Libraries", "LibrariesBlocks", "Type Search " + token, "Look",
        $"Type Search gold{token}", "Look", $"Type Search silver{token}", "Look");
      // The blocks folder's files, those in its subfolders too, whose names hold the search text.
      Assert.Contains($"  Gold{token}.rmtl\n  Sky{token}.renv\n  Steel{token}.rmtl\n  3 item(s)\n", output);
      Assert.Contains($"  Gold{token}.rmtl\n  1 item(s)\n", output);
      Assert.Contains("There are no items to display that match the search text.", output);
    }

    [Fact]
    public void LibrariesBlocksOpensTheLibrariesPanelOnTheBlocksFolder()
    {
      var token = Guid.NewGuid().ToString("N").Substring(0, 8);
      var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HostData", "Libraries", "Blocks", "Opened" + token);
      Directory.CreateDirectory(folder);
      File.WriteAllText(Path.Combine(folder, $"Chair{token}.3dm"), "");
      // The panel was not open before: the command opens it, and it shows its data.
      var output = HostSession.Run("New", "LibrariesBlocks", "Type Search " + token, "Look");
      Assert.Contains("  Libraries\n    Blocks\n", output);
      Assert.Contains($"  Chair{token}.3dm\n  1 item(s)\n", output);
    }

    [Fact]
    public void BlockContentPanelShowsTheModelFilesOfTheFolderPicked()
    {
      var token = Guid.NewGuid().ToString("N").Substring(0, 8);
      var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HostData", "Libraries", "Blocks", "Blocks" + token);
      Directory.CreateDirectory(Path.Combine(folder, "Chairs"));
      foreach (var file in new[] { $"House{token}.3dm", $"Chairs/Chair{token}.3dm", $"Chairs/Stool{token}.3dm", $"Steel{token}.rmtl" })
        File.WriteAllText(Path.Combine(folder, file), "");
      var output = HostSession.Run("New", "Panels \"Block Content\"", "Look", "Select Blocks" + token, "Look");
      // The blocks folder is the root of its tree; the folder picked in it shows its models, those of its subfolders too.
      Assert.Contains("  Blocks\n", output);
      Assert.Contains($"    Blocks{token}\n", output);
      Assert.Contains($"  Chair{token}.3dm\n  Stool{token}.3dm\n  House{token}.3dm\n  3 item(s)\n", output);
    }

    [Fact]
    public void BlockContentPanelShowsTheModelsOfAFolderInAFolderOpenedInItsTree()
    {
      var token = Guid.NewGuid().ToString("N").Substring(0, 8);
      var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HostData", "Libraries", "Blocks", "Nest" + token);
      Directory.CreateDirectory(Path.Combine(folder, "Chairs" + token));
      foreach (var file in new[] { $"House{token}.3dm", $"Chairs{token}/Stool{token}.3dm" })
        File.WriteAllText(Path.Combine(folder, file), "");
      var output = HostSession.Run("New", "Panels \"Block Content\"", "Select Chairs" + token, "Expand Nest" + token, "Select Chairs" + token, "Look");
      // The subfolder shows once its folder is opened in the tree; picked, it shows its own models.
      Assert.Contains($"No open dialog or panel shows \"Chairs{token}\" in a list.", output);
      Assert.Contains($"    Nest{token}\n      Chairs{token}\n", output);
      Assert.Contains($"  Stool{token}.3dm\n  1 item(s)\n", output);
    }

    [Fact]
    public void LibrariesOptionsPageSetsTheFolderTheLibrariesPanelOpensOn()
    {
      var folder = HostSession.Folder();
      Directory.CreateDirectory(Path.Combine(folder, "Metals"));
      foreach (var file in new[] { "Steel.rmtl", "Metals/Gold.rmtl", "Sky.renv" })
        File.WriteAllText(Path.Combine(folder, file), "");
      Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HostData", "Libraries"));
      var output = HostSession.RunInOwnProcess("New", "Pages Libraries", "Press \"Custom folder\"", "Type #2 " + folder, "Press OK", "Panels Libraries", "Look",
        "ClosePanel Libraries", "Pages Libraries", "Type #2 " + folder + "Missing", "Press OK", "Panels Libraries", "Look");
      // The custom initial folder is the panel's root: its subfolders in the tree, its files and theirs as thumbnails.
      Assert.Contains($"  {Path.GetFileName(folder)}\n    Metals\n  2 row(s)\n  Gold.rmtl\n  Sky.renv\n  Steel.rmtl\n  3 item(s)\n", output);
      // A folder that isn't there: the panel opens on the libraries folder.
      Assert.Contains("  Libraries\n", output.Substring(output.LastIndexOf("Command: Look")));
    }

    [Fact]
    public void LibrariesPanelsGoBackAndGoForwardButtonsShowTheFoldersBrowsed()
    {
      var folder = HostSession.Folder();
      Directory.CreateDirectory(Path.Combine(folder, "Metals"));
      foreach (var file in new[] { "Steel.rmtl", "Metals/Gold.rmtl" })
        File.WriteAllText(Path.Combine(folder, file), "");
      Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HostData", "Libraries"));
      var output = HostSession.RunInOwnProcess("New", "Pages Libraries", "Press \"Custom folder\"", "Type #2 " + folder, "Press OK", "Panels Libraries",
        "Select Metals", "Look", "Press \"Go back\"", "Look", "Press \"Go forward\"", "Look");
      // The subfolder browsed into, the folder before it, then the subfolder again.
      var looks = output.Split(new[] { "Command: Look" }, StringSplitOptions.None);
      Assert.Contains("  Gold.rmtl\n  1 item(s)\n", looks[1]);
      Assert.Contains("[Go back] (disabled)\n[Go forward]\n", looks[2]);
      Assert.Contains("  Gold.rmtl\n  Steel.rmtl\n  2 item(s)\n", looks[2]);
      Assert.Contains("  Gold.rmtl\n  1 item(s)\n", looks[3]);
    }

    [Fact]
    public void FileExplorerPanelOpensOnTheFolderItsOptionsPageSets()
    {
      var folder = HostSession.Folder();
      Directory.CreateDirectory(Path.Combine(folder, "Metals"));
      foreach (var file in new[] { "Steel.rmtl", "Metals/Gold.rmtl", "Sky.renv" })
        File.WriteAllText(Path.Combine(folder, file), "");
      Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HostData", "Libraries", "Blocks"));
      // The panel is registered where its environment switch turns it on.
      Environment.SetEnvironmentVariable("RHINO_ETO_FILE_EXPLORER", "1");
      string output;
      try
      {
        output = HostSession.RunInOwnProcess("New", "Pages \"File Explorer\"", "Press \"Custom folder\"", "Type #2 " + folder, "Press OK", "Panels \"File Explorer\"", "Look",
          "ClosePanel \"File Explorer\"", "Pages \"File Explorer\"", "Type #2 \"\"", "Press OK", "Panels \"File Explorer\"", "Look");
      }
      finally
      {
        Environment.SetEnvironmentVariable("RHINO_ETO_FILE_EXPLORER", null);
      }
      // The folder's own folders and files, by their names.
      Assert.Contains("  Metals\n  Sky\n  Steel\n  3 item(s)\n", output);
      // No folder given: the panel opens on the libraries folder.
      Assert.Contains("  Blocks\n", output.Substring(output.LastIndexOf("Command: Look")));
    }

    [Fact]
    public void FileExplorerOpensTheSubfolderDoubleClickedInItsThumbnails()
    {
      var folder = HostSession.Folder();
      Directory.CreateDirectory(Path.Combine(folder, "Metals", "Precious"));
      foreach (var file in new[] { "Steel.rmtl", "Metals/Iron.rmtl" })
        File.WriteAllText(Path.Combine(folder, file), "");
      Environment.SetEnvironmentVariable("RHINO_ETO_FILE_EXPLORER", "1");
      string output;
      try
      {
        output = HostSession.RunInOwnProcess("New", "Pages \"File Explorer\"", "Press \"Custom folder\"", "Type #2 " + folder, "Press OK",
          "Panels \"File Explorer\"", "DoubleClick Metals", "Look");
      }
      finally
      {
        Environment.SetEnvironmentVariable("RHINO_ETO_FILE_EXPLORER", null);
      }
      // The subfolder's own folders and files.
      Assert.Contains("  Iron\n  Precious\n  2 item(s)\n", output);
    }

    [Fact]
    public void FileExplorerOpensOnAFolderTwoLevelsBelowTheRoot()
    {
      // A folder in the temp folder's top folder, e.g. /tmp/<name>: its path climbs to the root.
      var temp = Path.GetTempPath();
      var folder = Path.Combine(Path.GetPathRoot(temp), temp.Split(Path.DirectorySeparatorChar)[1], Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(folder);
      File.WriteAllText(Path.Combine(folder, "Steel.rmtl"), "");
      Environment.SetEnvironmentVariable("RHINO_ETO_FILE_EXPLORER", "1");
      string output;
      try
      {
        output = HostSession.RunInOwnProcess("New", "Pages \"File Explorer\"", "Press \"Custom folder\"", "Type #2 " + folder, "Press OK",
          "Panels \"File Explorer\"", "Look");
      }
      finally
      {
        Environment.SetEnvironmentVariable("RHINO_ETO_FILE_EXPLORER", null);
        Directory.Delete(folder, true);
      }
      Assert.DoesNotContain("Panels: Failure", output);
      Assert.Contains("  Steel\n  1 item(s)\n", output);
    }

    [Fact]
    public void ContentEditorsListTheDocumentsContentsAndAddOneOfATypeOfTheirKind()
    {
      var output = HostSession.Run("New", "RenderContents New PhysicallyBasedMaterial Gold", "RenderContents New PhysicallyBasedMaterial Silver",
        "RenderContents New WoodTexture Oak", "RenderContents New BasicEnvironment Sky", "Panels Materials", "Look", "Press \"Add material\"", "Look",
        "Press \"Physically Based\"", "Press \"Add material\"", "Press \"Physically Based\"", "Look", "Panels Textures", "Look",
        "Panels Environments", "Look", "RenderContents List");
      Assert.Contains("[Help]\n  Gold\n  Silver\n  2 row(s)\n", output);
      // The add button's menu offers each public type once (the part's own private type not at all).
      Assert.Contains("[Context menu]\n  Physically Based\n  BasicMaterial\n", output);
      Assert.DoesNotContain("PBRTextureIODeferredContent", output);
      // The add button's menu: the types of the editor's kind; the new material is named after its type, unused.
      Assert.Contains("[Help]\n  Gold\n  Silver\n  Physically Based\n  Physically Based (1)\n  4 row(s)\n", output);
      Assert.Contains("Material \"Physically Based (1)\" (Physically Based)", output);
      Assert.Contains("[ ] Group similar textures\n  Oak\n  1 row(s)\n", output);
      Assert.Contains("[Environment menu]\n[Help]\n  Sky\n  1 row(s)\n", output);
    }

    [Fact]
    public void MaterialsEditorsSearchListsTheMaterialsWhoseNamesHoldTheText()
    {
      var output = HostSession.Run("New", "RenderContents New PhysicallyBasedMaterial Gold", "RenderContents New PlasterMaterial Chalk",
        "RenderContents New PlasterMaterial Clay", "Panels Materials", "Press Search", "Type \"\" cl", "Look", "Press Search", "Look");
      // The search button opens the breadcrumb's search box (it threw: the box's text was none); the text typed filters the list, a second press ends the search.
      Assert.DoesNotContain("failed", output);
      Assert.Contains("[Help]\n  Clay\n  1 row(s)\n", output);
      Assert.Contains("[Help]\n  Gold\n  Chalk\n  Clay\n  3 row(s)\n", output.Substring(output.LastIndexOf("Command: Look")));
    }

    [Fact]
    public void EnvironmentsEditorKeepsTheProjectionPickedForTheSelectedEnvironment()
    {
      var output = HostSession.Run("New", "RenderContents New BasicEnvironment Sky", "Panels Environments", "Select Sky",
        "Select \"Light probe\"", "RenderContents List", "ClosePanel Environments", "Panels Environments", "Select Sky", "Look");
      Assert.Contains("Environment \"Sky\" (BasicEnvironment)\n  background-projection = lightprobe\n", output);
      Assert.Contains("Projection:\n(Light probe) of 10\n", output);
    }

    [Fact]
    public void EnvironmentsEditorEditsTheBackgroundTextureAddedInItsSlot()
    {
      var output = HostSession.Run("New", "RenderContents New BasicEnvironment Sky", "Panels Environments", "Select Sky", "Look",
        "Press \"Add a new texture.\"", "Press HDRTexture", "Type Rotation 90", "Type Intensity 2.5", "RenderContents List",
        "ClosePanel Environments", "Panels Environments", "Select Sky", "Look");
      Assert.Contains("Environment \"Sky\" (BasicEnvironment)\n  background-projection = planar\n  [texture] HDRTexture\n", output);
      // With no texture the rotation and intensity sections hide; with it they read back from the texture's azimuth and multiplier.
      Assert.Contains("(Planar) of 10\nCommand: Press", output);
      Assert.Contains("Rotation\n90\nIntensity\n2.5\n", output);
    }

    [Fact]
    public void TexturesEditorEditsRenamesAndDeletesTheSelectedTexture()
    {
      var output = HostSession.Run("New", "RenderContents New WoodTexture Oak", "RenderContents New WoodTexture Pine", "Panels Textures",
        "Select Pine", "Look", "Type \"Grain thickness\" 0.3", "Type Multiplier: 2", "Type Oak Pine", "Press \"Add texture\"", "Press \"Speckle Bump Texture\"", "Look",
        "Press \"Texture menu\"", "Press Delete", "RenderContents List");
      // The new texture, of a type no content UI agent has sections for, is selected: the wood's section is gone.
      Assert.Contains("  Pine (1)\n  Pine\n  Speckle Bump Texture\n  3 row(s)\n50\n[Grid view] [List view] [Tree view] (on)\nCommand:", output);
      // The host's texture has its adjustment section too, at the parameters' defaults; its multiplier typed lands.
      Assert.Contains("Min:\n0\nMax:\n1\n", output);
      Assert.Contains("Multiplier:\nGain:\n1\n0.5\nSaturation:\nGamma:\n1\n1\n", output);
      Assert.Contains("  rdk-texture-adjust-multiplier = 2\n  rdk-texture-adjust-gain = 0.5\n", output);
      // (The list less each host texture's adjustment parameters.)
      Assert.Contains("Texture \"Pine (1)\" (WoodTexture)\nTexture \"Pine\" (WoodTexture)\n  grain-thickness = 0.3\nCommand:",
        System.Text.RegularExpressions.Regex.Replace(output, "  rdk-texture-adjust-.*\n", ""));
    }

    [Fact]
    public void MaterialsEditorEditsRenamesAndDeletesTheSelectedMaterial()
    {
      var output = HostSession.Run("New", "RenderContents New PhysicallyBasedMaterial Gold", "RenderContents New PhysicallyBasedMaterial Silver",
        "RenderContents Set Silver pbr-show-ui-basic-metalrough=true", "", "Panels Materials", "Press \"Material menu\"", "Press Delete", "Select Silver", "Type #1 0.9", "Type Gold Silver", "Look",
        "RenderContents List", "Press \"Material menu\"", "Press Delete", "Look", "RenderContents List");
      // Nothing selected: the menu's Delete is disabled.
      Assert.Contains("\"Delete\" is disabled.", output);
      // The selected material's section: its metallic value typed lands in the material.
      Assert.Contains("Material \"Silver\" (Physically Based)\n  BaseColor = 0.98,0.98,0.98,1\n  Subsurface = 0\n  SubsurfaceScatteringRadius = 0\n  Metallic = 0.9\n", output);
      // Renamed in the list to a name in use: the host makes it unique.
      Assert.Contains("[Help]\n  Silver (1)\n  Silver\n  2 row(s)\n", output);
      Assert.Contains("Material \"Silver (1)\" (Physically Based)\n  BaseColor", output);
      // The renamed material is selected now: Delete takes it out of the document.
      Assert.Contains("No Selection\n[Search]\n[Material menu]\n[Help]\n  Silver\n  1 row(s)\n", output);
      Assert.DoesNotContain("Silver (1)", output.Substring(output.LastIndexOf("Command: RenderContents List")));
    }
  }
}
