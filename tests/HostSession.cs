using System;
using System.Diagnostics;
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

    /// <summary>Runs the lines in a host program of its own (a new process, as `./run` starts it), for a test whose
    /// registrations must not stay in the shared host; returns what it printed.</summary>
    public static string RunInOwnProcess(params string[] lines)
    {
      var folder = AppDomain.CurrentDomain.BaseDirectory;
      var start = new ProcessStartInfo("mono", "\"" + Path.Combine(folder, "Host.exe") + "\"")
      {
        WorkingDirectory = folder, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true,
      };
      start.EnvironmentVariables["MONO_IOMAP"] = "all";
      using (var host = Process.Start(start))
      {
        host.StandardInput.Write(string.Join("\n", lines) + "\n");
        host.StandardInput.Close();
        var output = host.StandardOutput.ReadToEnd();
        host.WaitForExit();
        return output;
      }
    }

    /// <summary>The text with each decimal number rounded to 10 significant digits: what a job computes, without the last of
    /// the 15 digits a value prints, a rounding residue that differs between processors (x86-64, Arm64).</summary>
    public static string Rounded(string text) =>
      System.Text.RegularExpressions.Regex.Replace(text, @"-?\d+\.\d+", m => double.Parse(m.Value, System.Globalization.CultureInfo.InvariantCulture).ToString("G10", System.Globalization.CultureInfo.InvariantCulture));

    /// <summary>A new empty folder for the files a test makes.</summary>
    public static string Folder()
    {
      var folder = Path.Combine(Path.GetTempPath(), "hosttests", Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(folder);
      return folder;
    }
  }
}
