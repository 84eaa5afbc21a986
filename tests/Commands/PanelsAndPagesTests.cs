using Xunit;

namespace Tests.Commands
{
  /// <summary>Part 003's panels and the pages its plug-in hands the host (issue 14) through the host's command line.</summary>
  public class PanelsAndPagesTests
  {
    [Fact]
    public void NamedSelectionsAreSavedSelectedRenamedAndDeleted()
    {
      var output = HostSession.Run("New", "Point 0,0,0", "Point 1,0,0", "Point 2,0,0",
        "-NamedSelections", "Save",
        "Invert", "-NamedSelections", "Save", "All three", "Invert",
        "-NamedSelections", "Select", "All three",
        "-NamedSelections", "Rename", "All three", "Trio",
        "-NamedSelections", "Rename", "Nope", "X",
        "-NamedSelections", "List",
        "-NamedSelections", "Delete", "Trio",
        "-NamedSelections", "List");
      Assert.Contains("No selected objects found", output);
      Assert.Contains("3 objects added to selection.", output);
      Assert.Contains("(1) named selections were renamed", output);
      Assert.Contains("(0) named selections were renamed", output);
      Assert.Contains("( List Save Select Delete Rename TabVisibility Replace=On ): List\nTrio\n", output);
      Assert.Contains("(1) selections were removed", output);
      Assert.EndsWith("( List Save Select Delete Rename TabVisibility Replace=On ): List\nCommand: ", output);
    }

    [Fact]
    public void LayerStatesPutTheLayersBackAsTheyWereSaved()
    {
      var output = HostSession.Run("New", "Layer New Walls", "Layer New Doors", "Layer Color Walls 255,0,0", "Layer Off Doors",
        "-LayerStateManager", "Save", "First", "",
        "Layer On Doors", "Layer Lock Walls", "Layer Current Doors", "Layer Color Walls 0,0,255", "Layer List",
        "-LayerStateManager", "Restore", "First", "", "Layer List",
        "-LayerStateManager", "Restore", "Nope", "");
      Assert.Contains("Default: on, unlocked, 0,0,0\nWalls: on, locked, 0,0,255\nDoors (current): on, unlocked, 0,0,0\n", output);
      Assert.Contains("Default (current): on, unlocked, 0,0,0\nWalls: on, unlocked, 255,0,0\nDoors: off, unlocked, 0,0,0\n", output);
      Assert.Contains("The layer state name you specified does not exist.", output);
    }

    [Fact]
    public void ThePlugInsPagesAreListedAndRunScripted()
    {
      var output = HostSession.Run("New", "Pages", "",
        "-Pages", "Location", "Latitude", "47.5", "Longitude", "8.25", "", "-Pages", "Location", "",
        "TestAddDimStyle", "TestAddDimStyle",
        "-Pages", "Annotation Styles", "ModelSpaceScaling", "CurrentStyle", "Default01", "",
        "-Pages", "Annotation Styles", "",
        "-Pages", "Nope",
        "Pages", "Attribute User Text");
      Assert.Contains("Options:\n  Licenses\n  Plug-ins\nDocument Properties:\n  Location\n  Annotation Styles\n  Document User Text\nObject Properties: no object is selected\n", output);
      Assert.Contains("Location ( North=90 Latitude=47.5 Longitude=8.25 Here ): \n", output);
      Assert.Contains("Annotation options ( CurrentStyle=Default 01 ModelSpaceScaling=Disabled LayoutSpaceScaling=Enabled ): \nCommand: ", output);
      Assert.Contains("No page \"Nope\".", output);
      Assert.Contains("No object is selected: object properties pages show for the selected objects.", output);
    }
  }
}
