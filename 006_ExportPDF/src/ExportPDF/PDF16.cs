using System.Collections.Generic;
using System;
using System.Drawing;

namespace ExportPDF
{
  /// <summary>
  /// The cache is static and shared by every instance until ClearCachedDictionary is called.
  /// </summary>
  class FontCache
  {
    private static Dictionary<string, Xfinium.Pdf.Graphics.PdfUnicodeTrueTypeFont> _fonts = new Dictionary<string, Xfinium.Pdf.Graphics.PdfUnicodeTrueTypeFont>();
    public static void ClearCachedDictionary()
    {
      _fonts.Clear();
    }
    public Xfinium.Pdf.Graphics.PdfUnicodeTrueTypeFont GetFont(Rhino.DocObjects.Font rhinoFont, float heightEm, FontStyle style)
    {
      // fetching fonts is a bit expensive if you keep doing it over and over for the exact same
      // font and style, so we cache things so it's faster next time through
      string logFontName = rhinoFont.LogfontName;
      // The key leaves out the height, so one cached font object is shared by all sizes. Size and
      // style are written onto it again on every call.
      string key = string.Format("{0}:{1}", logFontName, style);
      Xfinium.Pdf.Graphics.PdfUnicodeTrueTypeFont pdfFont = null;
      if (false == _fonts.TryGetValue(key, out pdfFont))
      {
        pdfFont = null;
        IntPtr platformFont = Rhino.Runtime.Interop.NSFontFromFont(rhinoFont);
        using (Rhino.Runtime.InteropWrappers.StringWrapper sw = new Rhino.Runtime.InteropWrappers.StringWrapper())
        {
          // Search for the right font
          string psName = rhinoFont.PostScriptName;
          IntPtr str = sw.NonConstPointer;
          // Off macOS there is no NSFont to ask: the host gives the face's file itself.
          if (platformFont != IntPtr.Zero)
            UnsafeNativeMethods.ON_Font_GetFontPath(platformFont, str);
          string sFontPath = platformFont != IntPtr.Zero ? sw.ToString() : rhinoFont.FilePath;

          // Actually create the font
          try
          {
            // A trially true type font file may contain multiple fonts and the only way to dig out the right one
            // is to search.
            for (int i = 0; i < 20; i++)
            {
              pdfFont = new Xfinium.Pdf.Graphics.PdfUnicodeTrueTypeFont(sFontPath, i, heightEm, true);
              if (pdfFont.Metrics.Name.EndsWith(psName, StringComparison.OrdinalIgnoreCase))
                break;
            }
          }
          catch(Exception)
          {
            // If a face index is past the end of the file, the constructor throws and face 0 is
            // used instead. A failure on face 0 is not caught here.
            pdfFont = new Xfinium.Pdf.Graphics.PdfUnicodeTrueTypeFont(sFontPath, 0, heightEm, true);
          }
        }
        // A null result is cached too, so a font that fails is not looked up again.
        _fonts[key] = pdfFont;
      }
      if (null != pdfFont)
      {
        pdfFont.Size = heightEm;
        pdfFont.Bold = style.HasFlag(FontStyle.Bold);
        pdfFont.Italic = style.HasFlag(FontStyle.Italic);
        pdfFont.Underline = style.HasFlag(FontStyle.Underline);
        pdfFont.Strikethrough = style.HasFlag(FontStyle.Strikeout);
      }
      return pdfFont;
    }
  }

  class NodeData
  {
    public Rhino.DocObjects.Layer Layer { get; set; }
    public Xfinium.Pdf.Graphics.OptionalContent.PdfOptionalContentGroup OCG { get; set; }
  }
}
