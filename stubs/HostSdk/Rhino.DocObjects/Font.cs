// Stand-in for the host SDK's font: a face by family name and style. FilePath is where this host (Linux) found the
// face's file through fontconfig: the macOS host finds it through its NSFont instead.
using System;
using System.Diagnostics;

namespace Rhino.DocObjects
{
  public class Font
  {
    public Font(string familyName) { FamilyName = familyName; }

    public string FamilyName { get; }

    public bool Bold { get; set; }

    public bool Italic { get; set; }

    public bool Underlined { get; set; }

    public bool Strikeout { get; set; }

    /// <summary>The name of the face's quartet (regular, bold, italic, bold italic): its family.</summary>
    public string QuartetName => FamilyName;

    public string FamilyPlusFaceName => LogfontName;

    /// <summary>The family and style as the operating system's font lists name them.</summary>
    public string LogfontName => FamilyName + (Bold ? " Bold" : "") + (Italic ? " Italic" : "");

    /// <summary>The face's PostScript name, as fontconfig knows it; empty when no face is found.</summary>
    public string PostScriptName => Match("%{postscriptname}");

    /// <summary>The file holding the face; empty when no face is found.</summary>
    public string FilePath => Match("%{file}");

    string Match(string format)
    {
      var pattern = FamilyName + ":weight=" + (Bold ? "bold" : "regular") + ":slant=" + (Italic ? "italic" : "roman");
      try
      {
        var start = new ProcessStartInfo("fc-match", $"-f \"{format}\" \"{pattern}\"") { UseShellExecute = false, RedirectStandardOutput = true };
        using (var process = Process.Start(start))
        {
          var output = process.StandardOutput.ReadToEnd();
          process.WaitForExit();
          return process.ExitCode == 0 ? output.Trim() : "";
        }
      }
      catch (Exception)
      {
        return "";
      }
    }
  
    public Font(string familyName, FontWeight weight, FontStyle style, bool underlined, bool strikethrough) : this(familyName)
    {
      Bold = weight == FontWeight.Bold;
      Italic = style == FontStyle.Italic;
      Underlined = underlined;
      Strikeout = strikethrough;
    }

    public FontStyle Style => Italic ? FontStyle.Italic : FontStyle.Upright;

    public FontWeight Weight => Bold ? FontWeight.Bold : FontWeight.Normal;

    public enum FontStyle
    {
      Upright,
      Italic
    }

    public enum FontWeight
    {
      Normal,
      Bold
    }
  }
}
