using Xunit;

namespace Tests.RDK
{
  /// <summary>Part 015: the rendering kit's UI plug-in, loaded by the host at start.</summary>
  public class RdkLoadingTests
  {
    [Fact]
    public void PlugInLoadsAndItsCommandsRegister()
    {
      var output = HostSession.Run("Commands");
      foreach (var name in new[] { "ChangeLightType", "DuplicateBlockDefinition", "BlockDefinitions", "LibrariesBlocks", "DownloadLibraryTextures", "ApplyDisplacement" })
        Assert.Contains(name + " (RDK_EtoUI)", output);
    }
  }
}
