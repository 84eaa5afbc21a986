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

    /// <summary>The crash test's buttons throw; the host reports each and goes on.</summary>
    [Fact]
    public void CrashTestsAreReportedAndTheHostGoesOn()
    {
      var output = HostSession.Run("TestDotNetCrash", "Press \"Crash with NRE\"", "Press \"Crash with Arithmetic Overflow\"", "TestDotNetGC");
      Assert.Contains("Command Press failed: System.NullReferenceException", output);
      Assert.Contains("Command Press failed: System.OverflowException", output);
      Assert.Contains("Waiting for pending finalizers ...\n... finished.", output);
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
  }
}
