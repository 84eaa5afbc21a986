// Stand-in for the host SDK's font: a face by family name and style; the faces installed are fontconfig's. FilePath is where this host (Linux) found the
// face's file through fontconfig: the macOS host finds it through its NSFont instead.
using System;
using System.Diagnostics;
using System.Linq;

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

    public string EnglishFamilyName => FamilyName;

    /// <summary>The faces installed, as fontconfig lists them (each family's styles).</summary>
    public static Font[] InstalledFonts() =>
      FontConfig("fc-list", "--format \"%{family[0]}|%{style[0]}\\n\"").Split('\n').Where(line => line.Contains("|")).Distinct().Select(line =>
      {
        var style = line.Substring(line.IndexOf('|') + 1);
        return new Font(line.Substring(0, line.IndexOf('|'))) { Bold = style.Contains("Bold"), Italic = style.Contains("Italic") || style.Contains("Oblique") };
      }).OrderBy(f => f.FamilyName).ToArray();

    string Match(string format) =>
      FontConfig("fc-match", $"-f \"{format}\" \"{FamilyName}:weight={(Bold ? "bold" : "regular")}:slant={(Italic ? "italic" : "roman")}\"").Trim();

    static string FontConfig(string program, string arguments)
    {
      try
      {
        var start = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
        using (var process = Process.Start(start))
        {
          var output = process.StandardOutput.ReadToEnd();
          process.WaitForExit();
          return process.ExitCode == 0 ? output : "";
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
