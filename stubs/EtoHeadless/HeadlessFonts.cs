// Stand-in for an Eto.Forms platform's font list (Eto's Fonts handler is no widget handler, so the proxy
// platform has none): the font families installed on this machine, as Mono's System.Drawing finds them.
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Drawing;

namespace EtoHeadless
{
  public class HeadlessFonts : Fonts.IHandler
  {
    static IEnumerable<string> Installed => System.Drawing.FontFamily.Families.Select(f => f.Name);

    public IEnumerable<FontFamily> AvailableFontFamilies => Installed.Select(name => new FontFamily(name)).ToList();

    public bool FontFamilyAvailable(string fontFamily) => Installed.Contains(fontFamily, StringComparer.OrdinalIgnoreCase);
  }
}
