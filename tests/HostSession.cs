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
      var output = new StringWriter();
      // Each run starts as a new session of the host: no modeless window of an earlier test is open.
      foreach (var window in EtoHeadless.HeadlessPlatform.Windows.ToArray())
        window.Close();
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
