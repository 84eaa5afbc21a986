/*
 * Creates contents by type name from RenderContents prompts, sets their fields with Name=value
 * pairs and reads them back through Get and List, all in one session.
 */
using Xunit;

namespace Tests.RDK
{
  /// <summary>Part 015's render content types, created into the document's tables from the host's command line.</summary>
  public class RdkRenderContentTests
  {
    [Fact]
    public void ContentTypesAreRegisteredCreatedAndTheirFieldsKeepValues()
    {
      // The New prompt answered with an empty line prints the registered types, one per line
      // indented by two spaces.
      var output = HostSession.Run("New", "RenderContents", "New", "",
        "RenderContents", "New", "Physically Based", "Steel", "RenderContents", "New", "GritTexture", "Grit",
        "RenderContents", "Set", "Steel", "Metallic=1", "BaseColor=0.5,0.25,0,1", "Roughness=abc", "",
        "RenderContents", "Get", "Grit", "pixel-width", "RenderContents", "List");
      foreach (var type in new[] { "Physically Based (PhysicallyBasedMaterial)", "Speckle Bump Texture (SpeckleTexture)", "Leather Grain Bump Texture (LeatherGrainTexture)",
        "Crosshatch Bump Texture (CrossHatchTexture)", "Hatch Bump Texture (HatchTexture)", "Grit Bump Texture (GritTexture)", "Simple Dot Bump Texture (SimpleDotTexture)" })
        Assert.Contains("  " + type + "\n", output);
      // A value that cannot be read is refused by name and leaves Roughness at 0.2, listed below.
      Assert.Contains("Not a value for Roughness: abc", output);
      // The grit texture answers its pixel size through its own code.
      Assert.Contains("pixel-width = 256\n", output);
      Assert.Contains("Material \"Steel\" (Physically Based)\n  BaseColor = 0.5,0.25,0,1\n", output);
      // Fields that were not set keep their values as made, beside the Metallic of 1.
      Assert.Contains("  Metallic = 1\n  Specular = 0.5\n  SpecularTint = 0\n  Roughness = 0.2\n", output);
      Assert.Contains("Texture \"Grit\" (Grit Bump Texture)", output);
    }
  }
}
