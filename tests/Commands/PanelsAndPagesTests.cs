/*
 * Each test scripts the host through HostSession.Run, which takes one session's command-line
 * entries and returns its transcript. The entries are commands, prompt answers and dialog steps
 * such as Press, Select, Type, Look, DoubleClick and ClosePanel. The assertions then match pieces
 * of that transcript. Tests that write into the shared HostData folders give their packages
 * GUID-suffixed names and delete them in finally. Import files are written to
 * HostSession.Folder().
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests.Commands
{
  /// <summary>Part 003's panels and the pages its plug-in hands the host through the host's command line.</summary>
  public class PanelsAndPagesTests
  {
    [Fact]
    public void NamedSelectionsAreSavedSelectedRenamedAndDeleted()
    {
      // The first Save has no selection. Invert then selects the three points for "All three", and
      // the second Invert clears them again, so Select has something to add.
      var output = HostSession.Run("New", "Point 0,0,0", "Point 1,0,0", "Point 2,0,0",
        "-NamedSelections", "Save",
        "Invert", "-NamedSelections", "Save", "All three", "Invert",
        "-NamedSelections", "Select", "All three",
        "-NamedSelections", "Rename", "All three", "Trio",
        "-NamedSelections", "Rename", "Nope", "X",
        "-NamedSelections", "List",
        "-NamedSelections", "Delete", "Trio",
        "-NamedSelections", "List");
      // From the first Save, made with nothing selected.
      Assert.Contains("No selected objects found", output);
      Assert.Contains("3 objects added to selection.", output);
      Assert.Contains("(1) named selections were renamed", output);
      // Renaming "Nope", which was never saved, renames nothing rather than failing.
      Assert.Contains("(0) named selections were renamed", output);
      Assert.Contains("( List Save Select Delete Rename TabVisibility Replace=On ): List\nTrio\n", output);
      Assert.Contains("(1) selections were removed", output);
      // After Trio is deleted, the last List prints no names, so the transcript ends with the
      // prompt straight after "List".
      Assert.EndsWith("( List Save Select Delete Rename TabVisibility Replace=On ): List\nCommand: ", output);
    }

    [Fact]
    public void LayerStatesPutTheLayersBackAsTheyWereSaved()
    {
      // State First holds Walls red and Doors off, with Default current. Every change made after
      // it is undone by the restore, which the two Layer List outputs compare.
      var output = HostSession.Run("New", "Layer New Walls", "Layer New Doors", "Layer Color Walls 255,0,0", "Layer Off Doors",
        "-LayerStateManager", "Save", "First", "",
        "Layer On Doors", "Layer Lock Walls", "Layer Current Doors", "Layer Color Walls 0,0,255", "Layer List",
        "-LayerStateManager", "Restore", "First", "", "Layer List",
        "-LayerStateManager", "Restore", "Nope", "");
      // The listing before the restore: Walls locked and blue, Doors on and current.
      Assert.Contains("Default: on, unlocked, 0,0,0\nWalls: on, locked, 0,0,255\nDoors (current): on, unlocked, 0,0,0\n", output);
      // After the restore, Default is current again, Walls is unlocked and red, and Doors is off,
      // as when First was saved.
      Assert.Contains("Default (current): on, unlocked, 0,0,0\nWalls: on, unlocked, 255,0,0\nDoors: off, unlocked, 0,0,0\n", output);
      Assert.Contains("The layer state name you specified does not exist.", output);
    }

    [Fact]
    public void TheLayerStatesPanelSavesAStateAndRestoresItOnADoubleClick()
    {
      // Press + saves the state with Walls off under a generated name. Walls is turned on before
      // the double-click, so only the restore can turn it off again.
      var output = HostSession.Run("New", "Layer New Walls", "Layer Off Walls", "LayerStateManager", "Press +", "Look",
        "Layer On Walls", "DoubleClick \"Layer State 01\"", "Layer List", "ClosePanel \"Layer States\"");
      // The saved state is listed at once (the document's properties changed).
      Assert.Contains("Search: \n  Layer State 01\n  1 row(s)\n", output);
      Assert.Contains("Layer state \"Layer State 01\" restored.", output);
      // Only the listing after the last Layer List is checked, so Walls being off there comes from
      // the restore.
      Assert.Contains("Walls: off, unlocked, 0,0,0\n", output.Substring(output.LastIndexOf("Layer List")));
    }

    [Fact]
    public void ThePlugInsPagesAreListedAndRunScripted()
    {
      // The -Pages Location run with only an empty entry prints the values left by the scripted
      // run before it. The style typed as Default01 comes back current as "Default 01".
      var output = HostSession.Run("New", "Pages", "",
        "-Pages", "Location", "Latitude", "47.5", "Longitude", "8.25", "", "-Pages", "Location", "",
        "TestAddDimStyle", "TestAddDimStyle",
        "-Pages", "Annotation Styles", "ModelSpaceScaling", "CurrentStyle", "Default01", "",
        "-Pages", "Annotation Styles", "",
        "-Pages", "Nope",
        "Pages", "Attribute User Text");
      Assert.Contains("Options:\n  Licenses\n  Plug-ins\n", output);
      // Pages with an empty answer lists every page by group; nothing is selected, so the object
      // pages are the active view's.
      Assert.Contains("Document Properties:\n  Location\n  Linetypes\n  Hatch\n  Annotation Styles\n  Document User Text\nObject Properties (nothing selected: the active view's):\n", output);
      Assert.Contains("Location ( North=90 Latitude=47.5 Longitude=8.25 Here ): \n", output);
      Assert.Contains("Annotation options ( CurrentStyle=Default 01 ModelSpaceScaling=Disabled LayoutSpaceScaling=Enabled ): \nCommand: ", output);
      Assert.Contains("No page \"Nope\".", output);
      // Attribute User Text is an object page, so with nothing selected it is refused, not opened.
      Assert.Contains("The \"Attribute User Text\" page is not shown for the active view (nothing is selected).", output);
    }

    [Fact]
    public void ThePanelsRunAMacroActivateALayoutAndSaveASelection()
    {
      // The two points and the macro's line make the three objects Invert selects for Pair. The
      // first Save Selection runs with nothing selected.
      var output = HostSession.Run("New", "Point 0,0,0", "Point 1,0,0",
        "MacroEditor", "Type \"\" \"Line 0,0,0 5,5,0\"", "Press Run", "Press Delete", "Look", "Press Run",
        "Layout", "A", "", "", "Layout", "B", "", "", "Layouts", "DoubleClick A", "Views",
        "NamedSelections", "Press \"Save Selection\"", "Invert", "Press \"Save Selection\"", "Type \"\" Pair", "Press OK", "Look",
        "ClosePanel \"Macro Editor\"", "ClosePanel Layouts", "Select Pair", "Press Delete", "Look", "ClosePanel \"Named Selections\"", "List", "New");
      // The final List shows the line the macro drew, after the two points.
      Assert.Contains("2: LineCurve \"\" 0,0,0 to 5,5,0\n", output);
      // The text deleted, Run is disabled.
      Assert.Contains("[Run] (disabled)\n[Delete] (disabled)\n", output);
      Assert.Contains("\"Run\" is disabled.", output);
      // From Views: double-clicking A in the Layouts panel makes it the active view.
      Assert.Contains("Top\nA (layout) (active)\nB (layout)\n", output);
      Assert.Contains("No selected objects found", output);
      Assert.Contains("[Save Selection]\n[Delete]\n  Pair | 3\n  1 row(s)\n", output);
      // The row selected reaches the panel: its objects are selected, and Delete deletes it.
      Assert.Contains("3 objects added to selection.", output);
      Assert.Contains("[Save Selection]\n[Delete]\n  0 row(s)\n", output);
    }

    [Fact]
    public void ThePagesShowThePlugInsNoLicenceUserTextAndTheLocation()
    {
      // Only the first two points are selected when the user text is added. Invert then selects
      // the third, and SelKey Part clears that selection before selecting by the key.
      var output = HostSession.Run("New", "Point 0,0,0", "Point 1,0,0", "Invert", "Point 5,5,5",
        "Pages Licenses", "Look", "Press OK",
        "Pages Plug-ins", "Look", "Press Cancel",
        "Pages", "Attribute User Text", "Type #1 Part", "Type #2 P-7", "Press Add", "Look", "Press OK",
        "Invert", "SelKey", "Part",
        "Pages Location", "Type Latitude 47.5", "Press OK", "-Pages Location", "",
        "Pages Location", "Type Latitude 12", "Press Cancel", "-Pages Location", "",
        "-Pages Location", "Longitude", "-8.25", "", "Pages Location", "Look", "Press OK",
        "Pages Location", "Click MapControl 70,35", "Press OK", "-Pages Location", "");
      // The host's licence calls refuse here: no licence is listed as held.
      Assert.Contains("[Options - Licenses]\n  0 row(s)\n", output);
      // Plug-ins page row for the Commands plug-in.
      Assert.Contains("  Commands | Yes | [x]\n", output);
      // The two typed boxes become one key/value row.
      Assert.Contains("  Part | P-7\n  1 row(s)\n", output);
      // The two selected points got the key; the third did not.
      Assert.Contains("Enter text key: Part\n2 objects added to selection.", output);
      Assert.Contains("Location ( North=90 Latitude=47.5 Longitude=0 Here ): \nCommand: Pages Location", output);
      // The Latitude 12 typed before Cancel is dropped: the next listing still shows 47.5.
      Assert.Contains("Location ( North=90 Latitude=47.5 Longitude=0 Here ): \nCommand: -Pages Location", output);
      // The page's map tells of a change only when clicked: opening the page keeps a west longitude; a click a fifth across
      // and a sixth down the world map picks 108° W, 60° N.
      Assert.Contains("Latitude: \n47.5\nLongitude: \n-8.25\n", output);
      // Worked: a fifth across the map is -180 + 360/5 = -108, and a sixth down is 90 - 180/6 =
      // 60.
      Assert.EndsWith("Location ( North=90 Latitude=60 Longitude=-108 Here ): \nCommand: ", output);
    }

    [Fact]
    public void APlugInsDetailsLinkOpensItsProperties()
    {
      // Runs without New, on whatever document the session holds.
      var output = HostSession.Run("Pages Plug-ins", "Select Commands", "Press details", "Look");
      Assert.Contains("[Plug-in Properties]\nCommands\nVersion: 0.0.0.0\nUtility Plug-in\n", output);
    }

    [Fact]
    public void AnAnnotationStyleDeletedInItsPageIsGoneOnceApplied()
    {
      // CurrentStyle is set to Default before Default 01 is deleted in the page. The final bare
      // CurrentStyle shows what is current once OK has applied the deletion.
      var output = HostSession.Run("New", "TestAddDimStyle", "-Pages", "Annotation Styles", "CurrentStyle", "Default", "",
        "Pages \"Annotation Styles\"", "Select \"Default 01\"", "Press -", "Press Yes", "Press OK",
        "-Pages", "Annotation Styles", "CurrentStyle", "", "");
      // OK applies the deletion and makes the current style current again (the page follows the table's events).
      Assert.DoesNotContain("failed", output);
      Assert.Contains("Current style  <Default> ( Default CurrentStyle=Default ): \n", output);
    }

    [Fact]
    public void TheCurrentAnnotationStyleDeletedInItsPageIsGoneOnceApplied()
    {
      // Unlike the test above, nothing makes Default current before the deletion. The prompt
      // afterwards still shows Default current.
      var output = HostSession.Run("New", "TestAddDimStyle", "Pages \"Annotation Styles\"", "Select \"Default 01\"", "Press -", "Press Yes",
        "Press OK", "-Pages", "Annotation Styles", "CurrentStyle", "", "");
      Assert.Contains("Current style  <Default> ( Default CurrentStyle=Default ): \n", output);
    }

    [Fact]
    public void AnAnnotationStylePickedFromTheCurrentStyleListBecomesCurrent()
    {
      // "CurrentStyle=Default" is answered as a value and echoed. The prompt that follows shows
      // Default as the current style.
      var output = HostSession.Run("New", "TestAddDimStyle", "-Pages", "Annotation Styles", "CurrentStyle", "CurrentStyle=Default", "");
      Assert.Contains("CurrentStyle=Default\nAnnotation options ( CurrentStyle=Default ModelSpaceScaling=", output);
    }

    [Fact]
    public void TheAngularRoundOffOfAnAnnotationStyleLeavesTheAlternateLengthsOwn()
    {
      var output = HostSession.Run("New", "TestAddDimStyle", "Pages \"Annotation Styles\"", "Select \"Default 01\"",
        "Press \"Angular units\"", "Type \"Round off:\" 0.5", "Press \"Length units\"", "Look", "Press \"Angular units\"", "Look",
        "Press Cancel");
      // The alternate units' round-off (the second on the length units tab) keeps its 0; the angular one shows the 0.5 typed.
      Assert.Contains("Linear resolution:\n(0.01) of 9\nRound off:\n0\nPrefix:\nText:  [\n", output);
      // Back on the angular tab after visiting the length tab, the typed 0.5 is still shown.
      Assert.Contains("Angular resolution:\n(0.01) of 7\nRound off:\n0.5\nZero suppression:\n", output);
    }

    [Fact]
    public void LinetypesAndHatchPatternsAreImportedFromFilesIntoTheirPages()
    {
      var folder = HostSession.Folder();
      var lin = Path.Combine(folder, "my.lin");
      var pat = Path.Combine(folder, "my.pat");
      // Four definitions: Zig is new, Hidden clashes with a built-in name, Dotty has a 0-length
      // dot, and Bad has a length that does not parse.
      File.WriteAllText(lin, "*Zig, zig zag\nA,2,-1,0.5,-1\n*Hidden, clash\nA,1,-1\n*Dotty, a dot (0) and a dash\nA,0,-0.5,2,-0.5\n*Bad, no number\nA,xyz,-1\n");
      File.WriteAllText(pat, "*Stripes, diagonal\n45, 0,0, 0,1\n");
      var output = HostSession.Run("New",
        "Pages Linetypes", "Press Import...", lin, "Press OK", "Press No", "Press OK", "Pages Linetypes", "Select Dotty", "Look", "Select Dashed", "Look", "Press Cancel",
        "Pages Hatch", "Press Import...", pat, "Press OK", "Look", "Press Cancel");
      // The clashing name is not replaced (No) and not added twice; the one with a length that doesn't parse is refused; the
      // others are added (a 0 in a pattern is a dot).
      Assert.Contains("  Dots\n  Dotty\n  Hidden\n  Zig\n  9 row(s)\n", output);
      // Dotty's pattern A,0,-0.5,2,-0.5 is listed with gaps as positive lengths: 0, 0.5, 2, 0.5.
      Assert.Contains("Text: 0.00, 0.50, 2.00, 0.50\n", output);
      // A built-in linetype keeps its pattern through OK.
      Assert.Contains("Text: 0.50, 0.25\n", output);
      // The hatch pattern file adds Stripes, taking the page to 10 rows.
      Assert.Contains("  Squares\n  Stripes\n  10 row(s)\n", output);
    }

    [Fact]
    public void AnImportedLinetypeReplacesTheDocumentsOneOfThatName()
    {
      var folder = HostSession.Folder();
      var first = Path.Combine(folder, "first.lin");
      var second = Path.Combine(folder, "second.lin");
      // Both files define Zag, with dash/gap 2,-1 and then 4,-2, so the second import must ask
      // whether to replace it.
      File.WriteAllText(first, "*Zag, short\nA,2,-1\n");
      File.WriteAllText(second, "*Zag, long\nA,4,-2\n");
      var output = HostSession.Run("New",
        "Pages Linetypes", "Press Import...", first, "Press OK", "Press OK",
        "Pages Linetypes", "Press Import...", second, "Press OK", "Press Yes", "Press OK",
        "Pages Linetypes", "Select Zag", "Look", "Press Cancel");
      // Yes replaces the document's Zag with the imported definition; no second Zag is listed.
      Assert.Contains("Text: 4.00, 2.00\n", output);
      // Splitting the listing after the last "Select Zag" on "  Zag\n" leaves exactly one piece
      // after the first, so Zag is listed once.
      Assert.Single(output.Substring(output.LastIndexOf("Select Zag")).Split(new[] { "  Zag\n" }, StringSplitOptions.None).Skip(1));
    }

    [Fact]
    public void NotificationsShowTheUpdatesFoundAndTheCheckThatFailed()
    {
      var data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HostData");
      // Each name gets a GUID fragment so that parallel runs sharing HostData do not collide.
      var names = new[] { "Gizmo", "Sprocket" }.Select(n => n + Guid.NewGuid().ToString("N").Substring(0, 6)).ToArray();
      foreach (var name in names)
      {
        // Each package is offered at 2.0.0 in the source and installed at 1.0.0, so the update
        // check lists both.
        Directory.CreateDirectory(Path.Combine(data, "PackageSource", name));
        File.WriteAllText(Path.Combine(data, "PackageSource", name, "manifest.yml"), $"name: {name}\nversion: 2.0.0\n");
        Directory.CreateDirectory(Path.Combine(data, "Packages", name, "1.0.0"));
        File.WriteAllText(Path.Combine(data, "Packages", name, "1.0.0", "manifest.yml"), $"name: {name}\nversion: 1.0.0\n");
        File.WriteAllText(Path.Combine(data, "Packages", name, "manifest.txt"), "1.0.0");
      }
      try
      {
        // The updates' notification shows modally; Install opens the package manager. A source that is not there fails the
        // check: its error notification opens the panel, where Details shows the notification again.
        var output = HostSession.Run("New", "TestPackageManagerCheckForUpdates", "Look", "Press Install", "Look", "Press Cancel",
          "TestTogglePrivatePackageServer", "TestPackageManagerCheckForUpdates", "TestTogglePrivatePackageServer", "Look",
          "Select \"Encountered an error while checking for package updates.\"", "Press Details", "Look", "Press Cancel",
          "-Notifications Hide", "Look");
        // The two names appear in the order they were created, each at the source's version.
        Assert.Contains($"Package updates are available to install:\n\n{names[0]} (2.0.0)\n{names[1]} (2.0.0)\n[Install]\n[Cancel]\n", output);
        // Install opened the package manager panel.
        Assert.Contains("Online [Installed]", output);
        Assert.Contains("| Encountered an error while checking for package updates.\n", output);
        Assert.Contains("[Package Manager]\nEncountered an error while checking for package updates.\n\nNo package folder", output);
        // After -Notifications Hide, no Notifications panel appears in what the last Look printed.
        Assert.DoesNotContain("[Notifications]", output.Substring(output.LastIndexOf("-Notifications Hide")));
      }
      finally
      {
        // Removes both the source and the installed folders even when an assertion failed, so
        // later tests see HostData as before.
        foreach (var name in names)
        {
          Directory.Delete(Path.Combine(data, "PackageSource", name), true);
          Directory.Delete(Path.Combine(data, "Packages", name), true);
        }
      }
    }

    [Fact]
    public void TheTestAnnotationPageShowsForSelectedTextsOnceTurnedOn()
    {
      // The height is typed: the command keeps the one typed last (another test's).
      var output = HostSession.Run("New", "-Text", "Height=1", "One", "0,0,0", "-Text", "Two", "5,0,0", "Invert",
        "Pages", "", "TestShowTestAnnotationPropertiesPanel", "", "Pages", "", "Pages \"Test Annotation edit\"", "Look", "Press OK",
        "TestShowTestAnnotationPropertiesPanel", "", "Pages \"Test Annotation edit\"");
      // Before TestShowTestAnnotationPropertiesPanel runs, the two selected texts list only
      // Attribute User Text.
      Assert.Contains("Object Properties (2 selected):\n  Attribute User Text\nCommand: TestShow", output);
      // After the command runs once, the test page is listed for the selected texts.
      Assert.Contains("Object Properties (2 selected):\n  Attribute User Text\n  Test Annotation edit\n", output);
      // The page opens showing the values 1 and One.
      Assert.Contains("[Properties - Test Annotation edit]\n1\nOne\n[OK]\n", output);
      // After the command runs a second time, the page is refused for the same selection.
      Assert.Contains("The \"Test Annotation edit\" page is not shown for the selected objects.", output);
    }
  }
}
