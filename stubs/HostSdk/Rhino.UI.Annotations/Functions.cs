// Stand-in for the host SDK's annotation helpers: the font quartets are the font families installed here (Mono's
// System.Drawing finds them), each with the styles it has.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.DocObjects;

namespace Rhino.UI.Annotations
{
  public static class Functions
  {
    public static IEnumerable<FontQuartet> FontQuartets => FontFamily.Families.Select(f => new FontQuartet(f.Name,
      f.IsStyleAvailable(System.Drawing.FontStyle.Regular), f.IsStyleAvailable(System.Drawing.FontStyle.Bold),
      f.IsStyleAvailable(System.Drawing.FontStyle.Italic), f.IsStyleAvailable(System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))).ToList();

    public static bool QuartetNameIsInstalled(string quartetName) => FontFamily.Families.Any(f => string.Equals(f.Name, quartetName, System.StringComparison.OrdinalIgnoreCase));

    /// <summary>The annotation font of the installed family of that name, bold and italic as asked.</summary>
    public static DocObjects.Font RhinoFont(string quartetName, bool bold, bool italic) =>
      new DocObjects.Font(quartetName, bold ? DocObjects.Font.FontWeight.Bold : DocObjects.Font.FontWeight.Normal,
        italic ? DocObjects.Font.FontStyle.Italic : DocObjects.Font.FontStyle.Upright, false, false);

    /// <summary>The host's default annotation font: the sans-serif family installed here.</summary>
    public static DocObjects.Font DefaultRhinoFont => new DocObjects.Font(FontFamily.GenericSansSerif.Name);
  }
}
