using Xunit;

namespace Tests.Tutorials
{
  /// <summary>Part 010 (tutorials plug-in) through the host's loading and command line.</summary>
  public class TutorialsTests
  {
    [Fact]
    public void HiddenCommandRegistersAndStopsAtTheWpfWindowWhileTheHostGoesOn()
    {
      var output = HostSession.Run("New", "Commands", "TutorialsOld", "Point 1,2,3", "List");
      Assert.Contains("TutorialsOld (Tutorials)", output);
      // Its view-model keeps a cache of WPF icons, which Mono cannot load: the host reports it and runs the next command.
      Assert.Contains("Command TutorialsOld failed: System.TypeLoadException", output);
      Assert.Contains("Tutorials.FileIcons", output);
      Assert.Contains("TutorialsOld: Failure", output);
      Assert.Contains("1 object(s).", output);
    }
  }
}
