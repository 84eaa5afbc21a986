using System.IO;
using System.Linq;
using Xunit;

namespace Tests.Commands
{
  /// <summary>Part 003's dialogs through the host's command line: typed into, pressed and read with Type, Press, DoubleClick and Look.</summary>
  public class DialogsTests
  {
    [Fact]
    public void TextsAreEditedAndReplacedInTheirDialogsAndACancelPutsThemBack()
    {
      var output = HostSession.Run("New", "-Text", "Hello world", "0,0,0", "-Text", "Hello there", "0,5,0", "-Text", "Bye", "0,9,0",
        "FindText", "Look", "Type Find Hello", "Type Replace Howdy", "Press \"Replace All\"", "Press Close",
        "RTextEdit", "2", "Type \"\" \"Bye now\"", "Press OK",
        "RTextEdit", "0", "Type \"\" Changed", "Press Cancel",
        "-Leader", "0,0,0", "5,5,0", "", "Note", "RLeaderEdit", "3", "Type \"\" \"Better note\"", "Press OK",
        "TestDimLinear", "LinearDimensionEdit", "4", "Look", "Type \"\" \"<> mm\"", "Press OK",
        "LinearDimensionEdit", "3", "",
        "List");
      Assert.Contains("Replaced 2 occurrences.", output);
      // Nothing typed yet: no find string is picked and the buttons wait for one.
      Assert.Contains("[Find Text]\nFind: \n[Find Next] (disabled)\n", output);
      // Its one button is the one the code names Close.
      Assert.Contains("( ) Zoom\n[Close]\n", output);
      // The dimension's dialog shows its text (<>: the measured value).
      Assert.Contains("[Edit Linear Dimension]\n<>\n[OK]\n[Close]\n", output);
      Assert.Contains("0: TextEntity \"\" \"Howdy world\" at 0,0,0\n1: TextEntity \"\" \"Howdy there\" at 0,5,0\n2: TextEntity \"\" \"Bye now\" at 0,9,0\n"
        + "3: Leader \"\" \"Better note\" at 0,0,0\n4: LinearDimension \"\" \"4.00 mm\" at 0,0,0\n5 object(s).", output);
      Assert.Contains("RTextEdit: Cancel", output);
      // A leader is no linear dimension.
      Assert.Contains("1 object(s) not accepted.", output);
    }

    [Fact]
    public void ReplaceAllGoesOnPastTheExpandedTextOfAGroupSubstitution()
    {
      // A host of its own: the find and replace strings typed stay in the dialog's history for the host's session.
      var output = HostSession.RunInOwnProcess("New", "-Text", "abab", "0,0,0",
        "FindText", "Type Find a(b)", "Type Replace $1", "Press \"Replace All\"", "Press Close", "List");
      // Each "ab" becomes its group "b": the search goes on just past the one letter put in, so the second is found too.
      Assert.Contains("Replaced 2 occurrences.", output);
      Assert.Contains("0: TextEntity \"\" \"bb\" at 0,0,0\n", output);
    }

    [Fact]
    public void AnAdvancedSettingEditedInItsGridIsKept()
    {
      var folder = HostSession.Folder();
      var output = HostSession.Run("EditOptions", "DoubleClick Rhino.Options.PackageManager.Sources", "Look", "Type \"\" " + folder, "Press OK", "Press OK",
        "EditOptions", "DoubleClick Rhino.Options.PackageManager.Sources", "Type \"\" nowhere", "Press Cancel", "Press OK",
        "EditOptions", "Look", "Press Cancel");
      try
      {
        Assert.Contains("[Edit Setting]\nSources\nText: ", output);
        // Kept after OK (the last grid shows it); not changed by the edit that was cancelled.
        Assert.Contains("  Rhino.Options.PackageManager.Sources | " + folder + "\n", output.Substring(output.LastIndexOf("[Edit Options]")));
        Assert.DoesNotContain("| nowhere", output);
      }
      finally
      {
        Rhino.PersistentSettings.RhinoAppSettings.AddChild("Options").AddChild("PackageManager")
          .SetString("Sources", Path.Combine(Rhino.ApplicationSettings.FileSettings.LocalProfileDataFolder, "PackageSource"));
      }
    }

    [Fact]
    public void ThePrintDialogsExportAPdfAndAnSvgAndTheOptionDialogsOpen()
    {
      var folder = HostSession.Folder();
      var pdf = Path.Combine(folder, "page.pdf");
      var svg = Path.Combine(folder, "page.svg");
      var output = HostSession.Run("New", "Line", "0,0,0", "10,5,0",
        "TestPDFExport", pdf, "Press OK",
        "TestSVGEtoExport", svg, "Press OK",
        "TestSVGEtoExport", "",
        "TestPrintDialog", "Press Cancel",
        "Make2D", "0", "Look", "Press OK",
        "TestLayout", "Look", "Press Cancel");
      Assert.Equal("%PDF", File.ReadAllText(pdf).Substring(0, 4));
      // The line, as one path on the page.
      Assert.Single(File.ReadAllText(svg).Split(new[] { "<path" }, System.StringSplitOptions.None).Skip(1));
      Assert.Contains("TestSVGEtoExport: Cancel", output);
      Assert.Contains("Print Setup: Press Cancel", output);
      Assert.Contains("[2-D Drawing Options]\nView\n(Top) of 1\n", output);
      Assert.Contains("Unable to compute the hidden line drawing.", output);
      Assert.Contains("[New Layout]\nName:\nText: Page 1\n", output);
    }

    [Fact]
    public void ThePrintDialogsMarginsFollowTheirUnitToCentimetersAndMillimeters()
    {
      HostSession.Run("New");
      var settings = Rhino.PlugIns.PlugIn.Find(Rhino.PlugIns.PlugIn.IdFromName("Commands")).CommandSettings("TestPrintDialog");
      // A top margin of one inch, as a print dialog saved it.
      settings.SetDouble("TopValue", 1);
      try
      {
        var output = HostSession.Run("TestPrintDialog", "Select centimeters", "Look", "Select millimeters", "Look", "Press Cancel");
        Assert.Contains("Top\n2.54\n(centimeters) of 4\n", output);
        Assert.Contains("Top\n25.4\n(millimeters) of 4\n", output);
      }
      finally
      {
        settings.DeleteItem("TopValue");
      }
    }
  }
}
