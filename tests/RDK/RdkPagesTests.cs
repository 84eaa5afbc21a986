using Xunit;

namespace Tests.RDK
{
  /// <summary>Part 015's object, view and render-window pages, opened from the host's properties and render window.</summary>
  public class RdkPagesTests
  {
    [Fact]
    public void DecalsAndMaterialPagesShowForObjectsThatCarryThem()
    {
      var output = HostSession.Run("New", "MeshPlane", "0,0,0", "1,1", "MeshPlane", "2,0,0", "3,1", "Invert",
        "Pages Decals", "Look", "Press OK", "Pages Material", "Look", "Press OK");
      Assert.Contains("[Properties - Decals]\nThere are currently no decals on the selected objects.", output);
      Assert.Contains("[Properties - Material]\n[Match]\n", output);
      // A point carries no decals, and the page is for selections whose objects all do.
      output = HostSession.Run("New", "MeshPlane", "0,0,0", "1,1", "Point", "5,5,0", "Invert", "Pages Decals");
      Assert.Contains("The \"Decals\" page is not shown for the selected objects.", output);
    }

    [Fact]
    public void DecalAddedToTwoMeshesTakesTheValuesTyped()
    {
      // [+] adds a decal of a document texture to both meshes; its transparency, direction and mapping typed land on
      // each (the second mesh alone shows them); with a third mesh, which has none, the objects share no decal.
      var output = HostSession.Run("New", "MeshPlane", "0,0,0", "1,1", "MeshPlane", "2,0,0", "3,1", "RenderContents", "New", "WoodTexture", "Oak",
        "Invert", "Pages Decals", "Click ImageButton 1,1", "Pine", "Click ImageButton 1,1", "Oak", "Type Transparency: 25", "Select Backward", "Press OK",
        "-ApplyDisplacement", "1", "Pages Decals", "Look", "Select Cylindrical", "Press OK", "MeshPlane", "4,0,0", "5,1", "-ApplyDisplacement", "0 2", "Pages Decals", "Look", "Press OK");
      Assert.Contains("No texture \"Pine\".", output);
      Assert.Contains("[x] \n Planar map; Oak\n", output);
      Assert.Contains("Transparency:\n25\nDirection:\n(Backward) of 3\n", output);
      Assert.Contains("[Properties - Decals]\nThere are currently no decals on the selected objects.", output.Substring(output.LastIndexOf("Command: Pages Decals")));
    }

    [Fact]
    public void MaterialPageGivesTheObjectsTheMaterialOfTheObjectMatched()
    {
      var output = HostSession.Run("New", "MeshPlane", "0,0,0", "1,1", "MeshPlane", "2,0,0", "3,1",
        "RenderContents", "New", "PhysicallyBasedMaterial", "Gold", "RenderAssignMaterialToObjects", "Silver",
        "RenderAssignMaterialToObjects", "Gold", "0", "", "Invert", "Pages Material", "Press Match", "0", "Press OK", "List");
      Assert.Contains("No material \"Silver\".", output);
      Assert.Contains("\"Gold\" assigned to 1 object(s).", output);
      // Both meshes (of the host's current MeshPlane counts) now carry the material.
      Assert.Contains(", material \"Gold\"\n1: Mesh", output);
      Assert.Contains(", material \"Gold\"\n2 object(s).", output);
    }

    [Fact]
    public void MaterialPageEditsTheSelectedObjectsMaterialOrPicksAnother()
    {
      // The page shows the content UI of the material the object has (assigned by the command the page scripts): a value typed is the material's.
      // Its drop-down (opened by a click) lists the document's materials: the second one clicked (Silver) is the object's.
      var output = HostSession.Run("New", "MeshPlane", "0,0,0", "1,1", "RenderContents", "New", "PhysicallyBasedMaterial", "Gold",
        "RenderContents", "New", "PhysicallyBasedMaterial", "Silver", "RenderContents Set Gold pbr-show-ui-basic-metalrough=true", "",
        "RenderAssignMaterialToObjects", "Gold", "0", "", "Invert", "Pages Material", "Look",
        "Type #1 0.9", "Click NewContentControlView 5,5", "Click ThumbnailViewEx 70,20", "Press OK", "RenderContents", "List", "List");
      Assert.Contains("[Properties - Material]\nPhysically Based Material\nBase color:\n[Metallic]\n", output);
      Assert.Contains("  Metallic = 0.9\n", output);
      Assert.Contains("\"Silver\" assigned to 1 object(s).", output);
      Assert.Contains(", material \"Silver\"\n1 object(s).", output);
    }

    [Fact]
    public void CurvePipingValuesLandOnEachSelectedCurve()
    {
      // A radius typed on two curves; a third curve selected with them shows the radius as varying.
      var output = HostSession.Run("New", "Polyline", "0,0,0", "5,0,0", "", "Polyline", "0,1,0", "5,1,0", "", "Invert",
        "Pages \"Curve Piping\"", "Press On", "Type Radius: 0.5", "Select \"Flat, extended\"", "Press OK", "Pages \"Curve Piping\"", "Look", "Press OK",
        "Polyline", "0,2,0", "5,2,0", "", "Hide", "Show", "Invert", "Pages \"Curve Piping\"", "Look", "Press OK");
      Assert.Contains("On\n[switch] (on)\nRadius:\n0.5\nSegments:\n3\nFaceted\n[ ] \nCap type\n(Flat, extended) of 4\n", output);
      Assert.Contains("Radius:\nVaries\n", output);
      // Curve piping is for curves: a mesh alone is no object the page takes.
      output = HostSession.Run("New", "MeshPlane", "0,0,0", "1,1", "Invert", "Pages \"Curve Piping\"");
      Assert.Contains("The \"Curve Piping\" page is not shown for the selected objects.", output);
    }

    [Fact]
    public void ThickeningAndDisplacementPagesEditEachSelectedMesh()
    {
      // Two meshes: thickening turned on with a distance and offset only (which disables Solid), the displacement's black
      // point; the second mesh alone keeps them, and with a third mesh the values vary.
      var output = HostSession.Run("New", "MeshPlane", "0,0,0", "1,1", "MeshPlane", "2,0,0", "3,1", "MeshPlane", "4,0,0", "5,1",
        "-ApplyDisplacement", "0 1", "Pages", "", "Pages Thickening", "Press On", "Type Distance 2", "Press \"Offset only\"", "Press Solid", "Press OK",
        "Pages Displacement", "Press On", "Type \"Black point:\" 0.2", "Press OK", "-ApplyDisplacement", "1", "Pages Thickening", "Look", "Press OK",
        "Pages Displacement", "Look", "Press OK", "-ApplyDisplacement", "1 2", "Pages Thickening", "Look", "Press OK");
      Assert.Contains("Object Properties (2 selected):\n  Attribute User Text\n  Material\n  Decals\n  Thickening\n  Edge Softening\n  ShutLining\n  Displacement\n", output);
      Assert.Contains("Button: Solid\n\"Solid\" is disabled.\n", output);
      Assert.Contains("On\n[switch] (on)\nDistance\n2\nOffset only\n[x] \nSolid\n[ ] \n", output);
      Assert.Contains("[switch] (on)\nOn\nTexture:\nMapping channel:\n1\nDisplacement:\nBlack point:\n0.2\n", output);
      Assert.Contains("On\n[switch] (varies)\nDistance\nVaries\n", output);
      // The mesh modifiers are for objects the host meshes: a point alone gets none of their pages.
      output = HostSession.Run("New", "Point", "9,9,0", "Invert", "Pages Displacement");
      Assert.Contains("The \"Displacement\" page is not shown for the selected objects.", output);
    }

    [Fact]
    public void EdgeSofteningValuesLandOnEachSelectedMesh()
    {
      // Two meshes: turned on, a softening typed, Chamfer pressed and a threshold past its 180 degrees (kept at 180); the second mesh alone shows them.
      var output = HostSession.Run("New", "MeshPlane", "0,0,0", "1,1", "MeshPlane", "2,0,0", "3,1", "Invert", "Pages \"Edge Softening\"", "Press On",
        "Type Softening 0.5", "Type \"Edge Threshold (degrees)\" 200", "Press Chamfer", "Press OK", "-ApplyDisplacement", "1", "Pages \"Edge Softening\"", "Look", "Press OK");
      Assert.Contains("On\n[switch] (on)\nSoftening\n0.5\nChamfer\n[x] \nFaceted\n[ ] \nEdge Threshold (degrees)\n180\n", output);
    }

    [Fact]
    public void ShutLiningKeepsEachMeshsCurvesAndTheirValues()
    {
      // Two meshes selected take two open curves (a closed one is refused); a radius typed and Raised go to the curves
      // selected in the list, Faceted to the meshes; a mesh with other curves (none) selected with them shows no list.
      var output = HostSession.Run("New", "MeshPlane", "0,0,0", "1,1", "MeshPlane", "2,0,0", "3,1", "Polyline", "0,0,1", "5,0,1", "",
        "Polyline", "0,0,2", "5,0,2", "", "Polyline", "0,0,3", "5,0,3", "5,5,3", "0,0,3", "", "MeshPlane", "4,0,0", "5,1",
        "-ApplyDisplacement", "0 1", "Pages ShutLining", "Press Add", "4", "2 3", "Type Radius: 0.3", "Press Raised", "Press Faceted", "Press OK",
        "-ApplyDisplacement", "1", "Pages ShutLining", "Select unnamed", "Look", "Press OK", "-ApplyDisplacement", "1 5", "Pages ShutLining", "Look", "Press OK");
      Assert.Contains("Select curves: 4\n1 object(s) not accepted.\n", output);
      Assert.Contains("Curves\n  [x] | unnamed\n  [x] | unnamed\n  2 row(s)\n[Add]\n[Remove]\nRadius:\n0.3\n", output);
      Assert.Contains("[x] Raised\n[x] Faceted\n", output);
      Assert.Contains("Curves\n  0 row(s)\n", output);
    }

    [Fact]
    public void WithNothingSelectedTheActiveViewsPagesAreOffered()
    {
      var output = HostSession.Run("New", "Pages", "", "Pages \"Safe Frame\"", "Look", "Press OK", "Pages \"Focal Blur\"",
        "Press \"Toggle focal blur\"", "Type \"Focal distance:\" 50", "Press OK", "Pages \"Focal Blur\"", "Look", "Press OK");
      Assert.Contains("Object Properties (nothing selected: the active view's):\n  Safe Frame\n  Focal Blur\nCommand: ", output);
      Assert.Contains("[Properties - Safe Frame]\n[OK]\n", output);
      Assert.Contains("[Toggle focal blur] (on)\nView:\nTop\nFocal distance:\n50\n", output);
    }

    [Fact]
    public void PostEffectsPageIsOfferedForAViewInARealtimeDisplayMode()
    {
      var output = HostSession.Run("New", "SetDisplayMode Raytraced", "Pages", "", "Pages \"Post Effects\"", "Press \"Enable Post Effects\"",
        "Press OK", "Pages \"Post Effects\"", "Look", "Press OK");
      Assert.Contains("Object Properties (nothing selected: the active view's):\n  Safe Frame\n  Focal Blur\n  Post Effects\nCommand: ", output);
      // The check box is the view's realtime display mode's post effects setting: it is kept.
      Assert.Contains("[Properties - Post Effects]\n[x] Enable Post Effects\n[Post Effects] Tone Mapping Final Pass\n", output);
    }

    [Fact]
    public void OptionsPagesOpenFromTheHostsOptionsCommand()
    {
      var output = HostSession.Run("New", "OptionsPage Libraries", "Look", "Press Cancel", "OptionsPage \"Block Content\"", "Press OK");
      Assert.Contains("[Options - Libraries]\nFolders\n", output);
      Assert.Contains("Options - Block Content: Press OK\nButton: OK\nCommand: ", output);
    }

    [Fact]
    public void TheRenderWindowsSidePaneHoldsTheRegisteredTabs()
    {
      var output = HostSession.Run("New", "Render", "Look", "Press \"Tone Mapping\"", "Look", "Press \"Final Pass\"", "Look", "CloseRenderWindow", "Look");
      Assert.Contains("[Render window - Top]\n[Post Effects] Tone Mapping Final Pass\n  0 row(s)\n[Add post effect] (disabled)\n", output);
      // Tone Mapping's sections are built on the session's post effects (none of the host's own here): its histogram shows.
      Assert.Contains("[Render window - Top]\nPost Effects [Tone Mapping] Final Pass\nTone Mapping\nHistogram\nBefore\nAfter\n[Auto Levels]\n[Load post effects from document]\n", output);
      Assert.Contains("[Render window - Top]\nPost Effects Tone Mapping [Final Pass]\n", output);
      Assert.Contains("Command: CloseRenderWindow\nCommand: Look\nNo dialog or panel is open.\n", output);
    }
  }
}
