using System.IO;
using Xunit;

namespace Tests.QuadRemesh
{
  /// <summary>Part 021: the QuadRemesh command, scripted and through its dialog, on a mesh opened from an OBJ file.</summary>
  public class QuadRemeshTests
  {
    /// <summary>Opens a new document holding one mesh of two triangles and a quad (object 0).</summary>
    static string OpenMesh()
    {
      var path = Path.Combine(HostSession.Folder(), "grid.obj");
      File.WriteAllText(path, "v 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\nv 2 0 0\nv 2 1 0\nf 1 2 3\nf 1 3 4\nf 2 5 6 3\n");
      return $"-Open \"{path}\"";
    }

    [Fact]
    public void ScriptedRunTakesEveryOptionAndReportsTheRemesherFailing()
    {
      var output = HostSession.Run(OpenMesh(), "", "-QuadRemesh 0", "TargetQuadCount=300", "AdaptiveSize=20", "AdaptQuadCount=Off",
        "TargetEdgeLength=0.5", "DetectEdges=Off", "SurfaceFaceMode=Smart", "Symmetry_X=On", "Symmetry_Y=Off", "Symmetry_Z=On", "ToSubD=On", "", "List");
      Assert.Contains("TargetQuadCount=300 AdaptiveSize=20 AdaptQuadCount=Off TargetEdgeLength=0.5 DetectEdges=Off SurfaceFaceMode=Smart Symmetry_X=On Symmetry_Y=Off Symmetry_Z=On ToSubD=On", output);
      // The host's remesher is kernel work: it fails here, and nothing is added.
      Assert.Contains("Quad remesh failed on a mesh of 3 faces.", output);
      Assert.Contains("0 of 1 object(s) remeshed.", output);
      Assert.Contains("1 object(s).", output);
    }

    [Fact]
    public void InteractiveRunOpensTheDialogWhoseCancelLeavesTheDocument()
    {
      var output = HostSession.Run(OpenMesh(), "", "QuadRemesh 0", "List");
      Assert.Contains("Select objects to quad mesh: 0", output);
      Assert.DoesNotContain("failed", output);
      Assert.DoesNotContain("remeshed", output);
      Assert.Contains("1 object(s).", output);
    }

    [Fact]
    public void OutOfRangeSizeAndEmptySelectionAreRefused()
    {
      var output = HostSession.Run(OpenMesh(), "", "-QuadRemesh 0", "AdaptiveSize=150", "Cancel", "-QuadRemesh", "");
      Assert.Contains("AdaptiveSize: \"150\" is not a valid value.", output);
      // Enter with nothing picked cancels before any option is offered.
      Assert.Contains("Select objects to quad mesh: \nQuadRemesh: Cancel", output.Replace("\r", ""));
    }

    [Fact]
    public void AppliedSettingsComeBackNextRunAndCancelledOnesDoNot()
    {
      HostSession.Run(OpenMesh(), "", "-QuadRemesh 0", "TargetQuadCount=700", "Symmetry_Y=On", "InterpSubD=On", "");
      HostSession.Run("-QuadRemesh 0", "TargetQuadCount=900", "Cancel");
      var output = HostSession.Run("-QuadRemesh 0", "Cancel");
      Assert.Contains("TargetQuadCount=700", output);
      Assert.Contains("Symmetry_Y=On", output);
      Assert.Contains("InterpSubD=On", output);
    }
  }
}
