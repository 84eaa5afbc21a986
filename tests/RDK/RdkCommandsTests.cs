using Xunit;

namespace Tests.RDK
{
  /// <summary>Part 015's commands, run from the host's command line.</summary>
  public class RdkCommandsTests
  {
    [Fact]
    public void ChangeLightTypeTurnsLightsIntoSpotAndLinearLights()
    {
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
  }
}
