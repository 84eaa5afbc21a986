/*
 * Checks the node editor's loader plug-in through host sessions: that it loads and registers its
 * commands and file type, and how each command reports when a definition cannot be opened or a
 * tool is lacking. Definition writes a minimal XML archive to a fresh folder for the commands that
 * take a file. Assertions read only the host's printed output and the marker or JSON files left on
 * disk.
 */
using System.IO;
using Xunit;

namespace Tests.GrasshopperPlugin
{
  /// <summary>Part 017, the node editor's loader plug-in: its load, file type and commands, through the host.</summary>
  public class GrasshopperPluginTests
  {
    static string Definition(string name)
    {
      var path = Path.Combine(HostSession.Folder(), name);
      // The file holds only an XML declaration and an empty root Archive element.
      File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<Archive name=\"Root\" />\n");
      return path;
    }

    [Fact]
    public void PlugInLoadsAndOpensDefinitionsThroughItsReadFile()
    {
      var ghx = Definition("a.ghx");
      // Import and Open both reach the plug-in's read file, and the listing of its command shows
      // that the plug-in loaded.
      var output = HostSession.Run("Commands", $"Import \"{ghx}\"", $"Open \"{ghx}\"");
      Assert.Contains("GrasshopperPluginList (GrasshopperPlugin)", output);
      Assert.DoesNotContain("Unable to load", output);
      Assert.Contains($"{ghx} could not be opened: the node editor stand-in cannot read Grasshopper definition files.\nGrasshopper (*.gh, *.ghx): {ghx} was not read.", output);
      Assert.Contains("Open: Failure", output);
    }

    [Fact]
    public void GrasshopperShowsTheEditorAndScriptedLoadsIt()
    {
      // Both forms of the command run; the output carries the load and the show messages, and
      // neither form reports Failure.
      var output = HostSession.Run("-Grasshopper", "Grasshopper", "GrasshopperLoadOneByOne");
      Assert.Contains("Grasshopper editor loaded, window ", output);
      Assert.Contains("Grasshopper editor shown: ", output);
      Assert.Contains("none is loaded one by one here", output);
      Assert.DoesNotContain("Grasshopper: Failure", output);
    }

    [Fact]
    public void PluginListDescribesTheDocumentOnTheCanvas()
    {
      var output = HostSession.Run("Grasshopper", "GrasshopperPluginList", "-GrasshopperPluginList");
      Assert.Contains("[Grasshopper Plug-in List]\nThe current document contains no objects, and does not depend on any plug-ins.", output);
      // The dashed form prints the same text directly after the command echo, without the
      // bracketed heading.
      Assert.Contains("Command: -GrasshopperPluginList\nThe current document contains no objects", output);
    }

    [Fact]
    public void IgnorePluginWritesAMarkerBesideEachGhaOnce()
    {
      var folder = HostSession.Folder();
      File.WriteAllText(Path.Combine(folder, "one.gha"), "");
      // Only the .gha file gets a marker; the .txt in the same list is passed over.
      var files = $"\"{Path.Combine(folder, "one.gha")};{Path.Combine(folder, "two.txt")}\"";
      // A bare name is the working folder's file: the dialog hands back its full path.
      var bare = "bare" + System.Guid.NewGuid().ToString("N");
      // A random name keeps each run from meeting an earlier file in the shared working folder.
      File.WriteAllText(bare + ".gha", "");
      // The list runs twice so the second pass finds the marker already there. The last call gets
      // no file and an empty answer, so it ends in Cancel.
      var output = HostSession.Run($"GrasshopperIgnorePlugin {files}", $"GrasshopperIgnorePlugin {files}", $"GrasshopperIgnorePlugin {bare}.gha", "GrasshopperIgnorePlugin", "");
      // The result is captured and both files are deleted before any assertion, so a failing check
      // leaves nothing behind in the working folder.
      var bareMarked = File.Exists(bare + ".no6");
      File.Delete(bare + ".gha");
      File.Delete(bare + ".no6");
      Assert.True(bareMarked);
      Assert.True(File.Exists(Path.Combine(folder, "one.no6")));
      Assert.False(File.Exists(Path.Combine(folder, "two.no6")));
      Assert.Contains("Plug-in 'one..gha' will be ignored from now on.", output);
      Assert.Contains("File 'one..gha' is already ignored.", output);
      Assert.Contains("GrasshopperIgnorePlugin: Cancel", output);
    }

    [Fact]
    public void OpenAndPlayerReportTheDefinitionCouldNotBeOpened()
    {
      var gh = Definition("b.gh");
      // A path that does not exist gives a load message instead of the could-not-open one.
      var output = HostSession.Run($"GrasshopperOpen \"{gh}\"", $"GrasshopperPlayer \"{gh}\"", $"-GrasshopperPlayer \"{gh}\"", "-GrasshopperPlayer ~/missing.gh");
      Assert.Contains($"Grasshopper file to open: {gh}\n{gh} could not be opened", output);
      Assert.Contains("GrasshopperOpen: Cancel", output);
      Assert.Contains($"Path of *.gh file to play: {gh}\n{gh} could not be opened", output);
      Assert.Contains("Unable to load document: ~/missing.gh", output);
      Assert.Contains("GrasshopperPlayer: Cancel", output);
    }

    [Fact]
    public void HarvestAndComputeJsonStopWhereTheDefinitionCannotBeOpened()
    {
      var gh = Definition("c.gh");
      var output = HostSession.Run($"GrasshopperHarvest \"{gh}\" Curve,Points", $"TestCreateComputeJson \"{gh}\"", $"GrasshopperHarvest \"{gh}.missing\"");
      Assert.Contains("Comma separated list of object names to bake: Curve,Points\n", output);
      Assert.Contains("GrasshopperHarvest: Failure", output);
      Assert.Contains("TestCreateComputeJson: Cancel", output);
      // TestCreateComputeJson stops before writing its JSON file beside the definition.
      Assert.False(File.Exists(Path.ChangeExtension(gh, ".json")));
    }

    [Fact]
    public void FoldersAndSettingsShowWhatTheEditorHolds()
    {
      // TestClusterCache runs on both sides of the settings listing, which shows the cache on, so
      // its enabled and its disabled messages both appear.
      var output = HostSession.Run("GrasshopperFolders", "TestClusterCache", "GrasshopperDeveloperSettings", "TestClusterCache");
      Assert.Contains("VectorComponents: ", output);
      Assert.Contains("Cluster cache enabled", output);
      Assert.Contains("ClusterCache=True", output);
      Assert.Contains("Cluster cache disabled", output);
    }

    [Fact]
    public void EditorToolsTheStandInLacksReportSo()
    {
      var output = HostSession.Run("Grasshopper", "GrasshopperBake", "GrasshopperReloadAssemblies", "GrasshopperExportHelp", "GrasshopperGetSDKDocumentation", "GrasshopperUnloadPlugin");
      Assert.Contains("0 object(s) baked.\nGrasshopperBake: Failure", output);
      Assert.Contains("No component library was reloaded", output);
      Assert.Contains("GrasshopperExportHelp: Failure", output);
      Assert.Contains("GrasshopperGetSDKDocumentation: Failure", output);
      // Each tool that is lacking reports in its own way: a baked count, a reload message, a
      // command Failure or a deactivation notice.
      Assert.Contains("the _GrasshopperUnloadPlugin command has been deactivated", output);
    }

    [Fact]
    public void WindowStyleKeepsTheSettingButItsWindowsCallCannotRunHere()
    {
      var output = HostSession.Run("Grasshopper", "TestGrasshopperWindowStyle");
      Assert.Contains("Show grasshopper window as separate app window = ", output);
      // The setting is printed before the platform call, which throws EntryPointNotFoundException,
      // and the host reports the command as failed.
      Assert.Contains("Command TestGrasshopperWindowStyle failed: System.EntryPointNotFoundException", output);
    }
  }
}
