// Stand-in for Xfinium.Pdf's TrueType font: one face of a font file, handed to PDFsharp through a font resolver that
// serves the file's bytes (of a .ttc collection, its first face only); PDFsharp embeds the glyphs it uses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using PdfSharp.Drawing;
using PdfSharp.Fonts;

namespace Xfinium.Pdf.Graphics
{
  public class PdfUnicodeTrueTypeFont
  {
    readonly string m_key;

    /// <summary>Throws when the file can't be read or holds no face at faceIndex.</summary>
    public PdfUnicodeTrueTypeFont(string fileName, int faceIndex, double size, bool embed)
    {
      var bytes = File.ReadAllBytes(fileName);
      var faces = FaceOffsets(bytes);
      if (faceIndex < 0 || faceIndex >= faces.Length)
        throw new ArgumentOutOfRangeException(nameof(faceIndex), $"{fileName} holds {faces.Length} face(s).");
      // PDFsharp's font resolver serves the first face of a collection only.
      if (faceIndex > 0)
        throw new NotSupportedException($"Face {faceIndex} of the collection {fileName}: only its first face can be embedded.");
      m_key = Path.GetFullPath(fileName) + "#" + faceIndex;
      Metrics = new PdfFontMetrics(PostScriptName(bytes, faces[faceIndex]) ?? "");
      Size = size;
      FontFiles.Register(m_key, bytes);
    }

    public PdfFontMetrics Metrics { get; }

    public double Size { get; set; }

    public bool Bold { get; set; }

    public bool Italic { get; set; }

    public bool Underline { get; set; }

    public bool Strikethrough { get; set; }

    internal XFont ToXFont()
    {
      var style = XFontStyleEx.Regular;
      if (Bold) style |= XFontStyleEx.Bold;
      if (Italic) style |= XFontStyleEx.Italic;
      if (Underline) style |= XFontStyleEx.Underline;
      if (Strikethrough) style |= XFontStyleEx.Strikeout;
      return new XFont(m_key, Size, style, new XPdfFontOptions(PdfSharp.Pdf.PdfFontEncoding.Unicode));
    }

    static uint U32(byte[] b, int at) => (uint)(b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]);

    static int U16(byte[] b, int at) => b[at] << 8 | b[at + 1];

    /// <summary>Where each face's table directory starts: one face in a .ttf/.otf, several in a collection.</summary>
    static int[] FaceOffsets(byte[] bytes)
    {
      if (bytes.Length < 12)
        throw new InvalidDataException("Not a TrueType font file.");
      if (Encoding.ASCII.GetString(bytes, 0, 4) != "ttcf")
        return new[] { 0 };
      var count = (int)U32(bytes, 8);
      var offsets = new int[count];
      for (int i = 0; i < count; i++)
        offsets[i] = (int)U32(bytes, 12 + 4 * i);
      return offsets;
    }

    /// <summary>Name 6 of the face's name table (Windows UTF-16 first, else Macintosh Roman).</summary>
    static string PostScriptName(byte[] bytes, int face)
    {
      var tables = U16(bytes, face + 4);
      for (int t = 0; t < tables; t++)
      {
        var record = face + 12 + 16 * t;
        if (Encoding.ASCII.GetString(bytes, record, 4) != "name")
          continue;
        var table = (int)U32(bytes, record + 8);
        var count = U16(bytes, table + 2);
        var strings = table + U16(bytes, table + 4);
        string mac = null;
        for (int i = 0; i < count; i++)
        {
          var r = table + 6 + 12 * i;
          if (U16(bytes, r + 6) != 6)
            continue;
          var platform = U16(bytes, r);
          var length = U16(bytes, r + 8);
          var at = strings + U16(bytes, r + 10);
          if (platform == 3 || platform == 0)
            return Encoding.BigEndianUnicode.GetString(bytes, at, length);
          if (platform == 1)
            mac = Encoding.ASCII.GetString(bytes, at, length);
        }
        return mac;
      }
      return null;
    }

    /// <summary>PDFsharp's font resolver: each registered face is its own family, served from its file's bytes.</summary>
    class FontFiles : IFontResolver
    {
      static readonly FontFiles g_instance = new FontFiles();
      readonly Dictionary<string, byte[]> m_files = new Dictionary<string, byte[]>();

      internal static void Register(string key, byte[] bytes)
      {
        lock (g_instance)
        {
          if (GlobalFontSettings.FontResolver != g_instance)
            GlobalFontSettings.FontResolver = g_instance;
          g_instance.m_files[key] = bytes;
        }
      }

      public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
      {
        if (!m_files.ContainsKey(familyName))
          return null;
        return new FontResolverInfo(familyName, bold, italic);
      }

      public byte[] GetFont(string faceName) => m_files.TryGetValue(faceName, out var bytes) ? bytes : null;
    }
  }
}
