// Stand-in for the host SDK's annotation base (text, leaders, dimensions): its text as written (fields included) and as
// shown (the fields this host evaluates: CurveLength and Area of a document object), its plane, style and height.
// Its formatting is one run: its font's bold, italic and underline (RTF in and out).
// Its width is the extent of the text's glyph outlines in Mono's GDI+ sans-serif face at its height.
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Rhino.DocObjects;

namespace Rhino.Geometry
{
  public abstract class AnnotationBase : GeometryBase
  {
    string m_text = "";

    public Guid DimensionStyleId { get; set; }

    public Plane Plane { get; set; } = Plane.WorldXY;

    /// <summary>The text with its fields as written, e.g. %&lt;CurveLength("id")&gt;%.</summary>
    public string PlainTextWithFields => m_text;

    /// <summary>The text as shown: the fields the host evaluates are replaced by their values.</summary>
    public string PlainText
    {
      get => Shown(m_text);
      set => m_text = value ?? "";
    }

    internal virtual string Shown(string text) => Runtime.TextFields.Evaluate(text);

    /// <summary>
    /// The text as formatted: as written while its font is plain, else one RTF run in its font. Set to RTF, the text is
    /// the run's and the font takes the first run's face, bold, italic and underline.
    /// </summary>
    public string RichText
    {
      get => Font.Bold || Font.Italic || Font.Underlined ? Rtf(m_text, Font.FamilyName, Font.Bold, Font.Italic, Font.Underlined) : m_text;
      set
      {
        if (!ParseRtf(value, out var text, out var bold, out var italic, out var underlined, out var face))
        {
          m_text = value ?? "";
          return;
        }
        m_text = text;
        Font = new Font(face ?? Font.FamilyName) { Bold = bold, Italic = italic, Underlined = underlined };
      }
    }

    public void SetRichText(string rtfText, DimensionStyle dimstyle) => RichText = rtfText;

    /// <summary>The style the annotation names in the active document (its current style when it names none there).</summary>
    public DimensionStyle DimensionStyle => RhinoDoc.ActiveDoc?.DimStyles.Find(DimensionStyleId, true) ?? RhinoDoc.ActiveDoc?.DimStyles.Current;

    /// <summary>The text (RTF or plain) as RTF, its bold, italic and underline cleared or set as asked.</summary>
    public static string FormatRtfString(string rtfIn, bool clearBold, bool setBold, bool clearItalic, bool setItalic, bool clearUnderline, bool setUnderline)
    {
      if (!ParseRtf(rtfIn, out var text, out var bold, out var italic, out var underlined, out var face))
        text = rtfIn ?? "";
      return Rtf(text, face, setBold || (bold && !clearBold), setItalic || (italic && !clearItalic), setUnderline || (underlined && !clearUnderline));
    }

    /// <summary>The bold, italic, underline and face of the RTF text's first character; false (all left as they are) for text that is no RTF.</summary>
    public static bool FirstCharProperties(string rtfString, ref bool isBold, ref bool isItalic, ref bool isUnderlined, ref string facename)
    {
      if (!ParseRtf(rtfString, out _, out var bold, out var italic, out var underlined, out var face))
        return false;
      isBold = bold;
      isItalic = italic;
      isUnderlined = underlined;
      facename = face ?? facename;
      return true;
    }

    static string Rtf(string text, string face, bool bold, bool italic, bool underlined) =>
      @"{\rtf1\deff0" + (face == null ? "" : @"{\fonttbl{\f0 " + face + ";}}\\f0") + (bold ? @"\b" : "") + (italic ? @"\i" : "") + (underlined ? @"\ul" : "") + " " +
      text.Replace("\\", "\\\\").Replace("{", "\\{").Replace("}", "\\}").Replace("\n", "\\par ") + "}";

    static readonly Regex g_control_word = new Regex(@"\G\\([a-z]+)(-?\d+)? ?");

    /// <summary>An RTF text's characters and the formatting its first character has; false for text that is no RTF.</summary>
    static bool ParseRtf(string rtf, out string text, out bool bold, out bool italic, out bool underlined, out string face)
    {
      text = null;
      bold = italic = underlined = false;
      face = null;
      if (rtf == null || !rtf.TrimStart().StartsWith(@"{\rtf"))
        return false;
      var font = Regex.Match(rtf, @"\\fonttbl\s*\{\\f\d+[^ ;]* ([^;}]*);");
      if (font.Success)
        face = font.Groups[1].Value.Trim();
      // The font, colour and ignorable tables are no text.
      var body = Regex.Replace(rtf, @"\{\\(fonttbl|colortbl|\*)([^{}]|\{[^{}]*\})*\}", "");
      var characters = new StringBuilder();
      for (var i = 0; i < body.Length; i++)
      {
        var c = body[i];
        if (c == '{' || c == '}' || c == '\r' || c == '\n')
          continue;
        if (c == '\\' && i + 1 < body.Length && "\\{}".IndexOf(body[i + 1]) >= 0)
        {
          characters.Append(body[++i]);
          continue;
        }
        if (c != '\\')
        {
          characters.Append(c);
          continue;
        }
        var word = g_control_word.Match(body, i);
        i += Math.Max(word.Length, 1) - 1;
        var on = !word.Groups[2].Success || word.Groups[2].Value != "0";
        var first = characters.Length == 0;
        switch (word.Groups[1].Value)
        {
          case "par": characters.Append('\n'); break;
          case "b": if (first) bold = on; break;
          case "i": if (first) italic = on; break;
          case "ul": if (first) underlined = on; break;
          case "ulnone": if (first) underlined = false; break;
        }
      }
      text = characters.ToString();
      return true;
    }

    public abstract AnnotationType AnnotationType { get; }

    /// <summary>Whether the text has formatting runs; this host keeps none.</summary>
    public bool TextHasRtfFormatting => false;

    /// <summary>The text as written and its runs (index, start, length): one run of the whole text here.</summary>
    public string GetPlainTextWithRunMap(ref int[] map)
    {
      map = new[] { 0, 0, m_text.Length };
      return m_text;
    }

    /// <summary>Replaces the characters from the start position through the end position (of the one run) with the text.</summary>
    public bool RunReplace(string replaceString, int startRunIndex, int startRunPosition, int endRunIndex, int endRunPosition)
    {
      if (startRunIndex != 0 || endRunIndex != 0 || startRunPosition < 0 || endRunPosition < startRunPosition || endRunPosition >= m_text.Length)
        return false;
      m_text = m_text.Substring(0, startRunPosition) + (replaceString ?? "") + m_text.Substring(endRunPosition + 1);
      return true;
    }

    public double TextHeight { get; set; } = 1;

    public double TextRotationRadians { get; set; }

    public Font Font { get; set; } = new Font("DejaVu Sans");

    public bool TextIsWrapped { get; set; }

    public double FormatWidth { get; set; }

    public override ObjectType ObjectType => ObjectType.Annotation;

    /// <summary>The width of the text's widest line at its height.</summary>
    public double TextModelWidth => (PlainText ?? "").Split('\n').Select(line => new Display.Text3d(line, Plane.WorldXY, TextHeight).BoundingBox).Max(b => b.IsValid ? b.Max.X - b.Min.X : 0);

    /// <summary>Breaks the text's lines at blanks so each fits the format width.</summary>
    public void WrapText()
    {
      if (!TextIsWrapped || FormatWidth <= 0)
        return;
      var lines = m_text.Split('\n').Select(line =>
      {
        var wrapped = "";
        var current = "";
        foreach (var word in line.Split(' '))
        {
          var next = current.Length == 0 ? word : current + " " + word;
          if (current.Length > 0 && new Display.Text3d(next, Plane.WorldXY, TextHeight).BoundingBox.Diagonal.X > FormatWidth)
          {
            wrapped += current + "\n";
            current = word;
          }
          else
            current = next;
        }
        return wrapped + current;
      });
      m_text = string.Join("\n", lines);
    }

    /// <summary>The style the annotation draws with: its parent style, as this host keeps no overrides.</summary>
    public DimensionStyle GetDimensionStyle(DimensionStyle parentDimStyle) => parentDimStyle;

    /// <summary>Takes an override style's values (here its text height) as the annotation's own; false for none.</summary>
    public bool SetOverrideDimStyle(DimensionStyle overrideStyle)
    {
      if (overrideStyle == null)
        return false;
      TextHeight = overrideStyle.TextHeight;
      return true;
    }

    public void SetFacename(bool set, string facename)
    {
      if (set && !string.IsNullOrEmpty(facename))
        Font = new Font(facename) { Bold = Font.Bold, Italic = Font.Italic };
    }

    /// <summary>A font of its own (a style's font may be shared), made bold or not.</summary>
    public void SetBold(bool set) => Font = new Font(Font.FamilyName) { Bold = set, Italic = Font.Italic, Underlined = Font.Underlined };

    public void SetItalic(bool set) => Font = new Font(Font.FamilyName) { Bold = Font.Bold, Italic = set, Underlined = Font.Underlined };

    /// <summary>The scale annotations draw at in a view: the style's model-space scale (views have no page scale here).</summary>
    public static double GetDimensionScale(RhinoDoc doc, DimensionStyle dimstyle, Display.RhinoViewport vport) => dimstyle?.DimensionScale ?? 1;

    /// <summary>The transform from the text's own space into the world: its plane, rotated by its rotation, scaled.</summary>
    public Transform GetTextTransform(double textScale, DimensionStyle dimstyle) =>
      Geometry.Transform.PlaneToPlane(Plane.WorldXY, Plane) * Geometry.Transform.Rotation(TextRotationRadians, Vector3d.ZAxis, Point3d.Origin) * Geometry.Transform.Scale(Point3d.Origin, textScale);

    public override bool Transform(Transform xform)
    {
      var plane = Plane;
      var x = xform * (plane.Origin + plane.XAxis) - xform * plane.Origin;
      var y = xform * (plane.Origin + plane.YAxis) - xform * plane.Origin;
      Plane = new Plane(xform * plane.Origin, x, y);
      return true;
    }

    public override BoundingBox GetBoundingBox(bool accurate)
    {
      var box = new Display.Text3d(PlainText, Plane, TextHeight).BoundingBox;
      box.Union(Plane.Origin);
      return box;
    }
  }
}
