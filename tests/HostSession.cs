using System;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
  /// <summary>Runs lines on the host's command line, as a user types them, and returns what it printed.</summary>
  static class HostSession
  {
    public static string Run(params string[] lines)
    {
      // Each session starts the host afresh: no window that an earlier session left open stays.
      foreach (var window in EtoHeadless.HeadlessPlatform.Windows.ToArray())
        window.Close();
      var output = new StringWriter();
      Host.HostApp.Load(output);
      Host.HostApp.Run(new StringReader(string.Join("\n", lines) + "\n"), output);
      return output.ToString();
    }

    /// <summary>A new empty folder for the files a test makes.</summary>
    public static string Folder()
    {
      var folder = Path.Combine(Path.GetTempPath(), "hosttests", Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(folder);
      return folder;
    }
  }
}
