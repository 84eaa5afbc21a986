/*
 * Each test drives the host through HostSession.Run with a sequence of command-line inputs and
 * checks the one string it returns. The checks match exact substrings, newlines included, so a
 * change to a command's wording or prompt layout breaks them. Tests that change files, registry
 * keys or application settings undo the change in finally blocks. This lets later tests find the
 * host as it was before.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;

namespace Tests.Commands
{
  /// <summary>Part 003's application and account commands through the host's command line.</summary>
  public class ApplicationCommandsTests
  {
    [Fact]
    public void PreferencesExportedToAFileAreReadBackSectionBySection()
    {
      // Exports twice: once to a bare path, and once to a path whose folder does not exist. Only
      // the second fails, and its message appears in the same output.
      var folder = HostSession.Folder();
      var first = Path.Combine(folder, "first");
      var output = HostSession.Run("-ExportPreferences " + first, "-ExportPreferences " + Path.Combine(folder, "no", "such.ini"));
      Assert.Contains("Unable to export options.", output);
      // No extension given: the options file's own is added.
      var text = File.ReadAllText(first + ".ini");
      // Sections are a bracketed name followed by key=value lines, and the check expects bare \n
      // line endings.
      Assert.Contains("[General]\nUseExtrusions=True\n", text);
      // Flipping the value in the exported file gives a change that the import must carry back
      // into the host's settings.
      File.WriteAllText(first + ".ini", text.Replace("UseExtrusions=True", "UseExtrusions=False"));
      // Keys with no section header, which the import is expected to refuse as not a valid options
      // file.
      File.WriteAllText(Path.Combine(folder, "plain.ini"), "UseExtrusions=False\n");
      var second = Path.Combine(folder, "second.ini");
      try
      {
        // Three imports run in a row: a missing file, the header-less file and the edited export.
        // The inputs after the last import name the sections to read and end with an empty line. A
        // second export then shows what was read.
        output = HostSession.Run("-ImportPreferences " + Path.Combine(folder, "none.ini"), "-ImportPreferences " + Path.Combine(folder, "plain.ini"),
          "-ImportPreferences " + first + ".ini", "Appearance", "General", "", "-ExportPreferences " + second);
        Assert.Contains("Specified file not found.", output);
        Assert.Contains("Specified file is not a valid options file.", output);
        // UseExtrusions=False in the second export shows that the General section was read back
        // from the edited file.
        Assert.Contains("[General]\nUseExtrusions=False\n", File.ReadAllText(second));
      }
      finally
      {
        // Puts back the setting the import changed, even when an assertion fails, so other tests
        // start with extrusions on.
        Rhino.ApplicationSettings.GeneralSettings.UseExtrusions = true;
      }
    }
  
    [Fact]
    public void AboutShowsTheVersionsAndTutorialsOpensTheHostsPanel()
    {
      // ClosePanel is given twice. The first closes the panel that Tutorials opened and the second
      // finds none. The Single check below proves that only the second reported a missing panel.
      var output = HostSession.Run("About", "AboutRhino", "Tutorials", "ClosePanel Tutorials", "ClosePanel Tutorials");
      // Only the headings and the start of the version lines are checked, so the version numbers
      // themselves can be anything.
      Assert.Contains("[About the SDK]\nHostSdk ", output);
      Assert.Contains("[About]\nVersion ", output);
      Assert.Contains("No \"Tutorials\" panel is open.", output);
      Assert.Single(output.Split('\n').Where(l => l.StartsWith("No ")));
    }

    [Fact]
    public void ScreenInfoShowsTheOneScreenAsPrimaryAtScaleOne()
    {
      var output = HostSession.Run("TestSystemScreenInfo", "Look", "Press Close");
      Assert.Contains("\tScreen 0\n\t\tIsPrimary: True\n", output);
      Assert.Contains("\t\tLogicalPixelSize: 1\n\t\tScale: 1\n", output);
      Assert.DoesNotContain("Screen 1", output);
    }

    /// <summary>Plug-ins registered for the previous version (Mono keeps the registry in the user's folder).</summary>
    [Fact]
    public void UpdatePluginsWritesAPageOfPreviousVersionPlugInsThatCanBeReached()
    {
      // The cleanup below deletes the whole 5.0 key, not just the two subkeys added here.
      const string previous = @"Software\TelteRa\Rhinoceros\5.0\Plug-ins";
      // Runs before any previous-version plug-in is registered, so nothing is reported as needing
      // an update.
      var output = HostSession.Run("-UpdatePlugins");
      Assert.Contains("All plug-ins are up-to-date.", output);
      // Set one second back so that coarse file timestamps don't drop a page written just after
      // this point.
      var started = DateTime.Now.AddSeconds(-1);
      using (var key = Registry.CurrentUser.CreateSubKey(previous + @"\{6A1C3F0E-2B7D-4E59-9C84-0F3E5A7B2D11}"))
      {
        key.SetValue("Name", "OldTool");
        key.SetValue("WebSite", "https://tools.example/oldtool");
      }
      // A plug-in with a name but no web site; its absence from the page shows that such entries
      // are left out.
      using (var key = Registry.CurrentUser.CreateSubKey(previous + @"\{7B2D4A1F-3C8E-4F60-8D95-1A4F6B8C3E22}"))
        key.SetValue("Name", "NoWayToReachItsMaker");
      try
      {
        HostSession.Run("-UpdatePlugins");
      }
      finally
      {
        // Runs even if the command throws, so the registrations don't reach later runs.
        Registry.CurrentUser.DeleteSubKeyTree(@"Software\TelteRa\Rhinoceros\5.0");
      }
      // Takes the newest .html in the temp folder written since the test began. Last throws if
      // none was written, which fails the test.
      var page = new DirectoryInfo(Path.GetTempPath()).GetFiles("*.html").Where(f => f.LastWriteTime >= started).OrderBy(f => f.LastWriteTime).Last();
      var text = File.ReadAllText(page.FullName);
      // Deleted before the assertions, so a failing check still leaves no page behind.
      page.Delete();
      // The name sits HTML-encoded in quoted key-value text, hence the &quot; around both key and
      // value.
      Assert.Contains("&quot;Name&quot;:&quot;OldTool&quot;", text);
      Assert.DoesNotContain("NoWayToReachItsMaker", text);
    }

    [Fact]
    public void GetIssueStateAsksTheServerOfTheBuildsCommit()
    {
      // The plain form with an issue id fails to reach the server. The scripted form answered with
      // an empty line is cancelled.
      var output = HostSession.Run("GetIssueState rh-1", "-GetIssueState", "");
      Assert.Contains("Issue Id: rh-1\nError occured communicating with server\nGetIssueState: Failure", output);
      Assert.Contains("GetIssueState: Cancel", output);
    }

    /// <summary>The account service answers "not signed in"; the licence service refuses.</summary>
    [Fact]
    public void LoginFailsWhileTheAccountServiceHasNoSignedInUser()
    {
      var output = HostSession.Run("Login", "Logout", "ValidateLicense");
      Assert.Contains("Login: Failure", output);
      // Neither Logout nor ValidateLicense prints a result line, so their names followed by a
      // colon must not appear.
      Assert.DoesNotContain("Logout: ", output);
      Assert.DoesNotContain("ValidateLicense: ", output);
    }
  }
}
