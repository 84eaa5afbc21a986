// Stand-in for the host SDK's annotation base (text, leaders, dimensions): its text as written (fields included) and as
// shown (the fields this host evaluates: CurveLength and Area of a document object), its plane, style and height.
// Its width is the extent of the text's glyph outlines in Mono's GDI+ sans-serif face at its height.
using System;
using System.Linq;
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

    /// <summary>The text as formatted; this host keeps no formatting, so it is the text as written.</summary>
    public string RichText
    {
      get => m_text;
      set => m_text = value ?? "";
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

    public void SetFacename(bool set, string facename)
    {
      if (set && !string.IsNullOrEmpty(facename))
        Font = new Font(facename) { Bold = Font.Bold, Italic = Font.Italic };
    }

    public void SetBold(bool set) => Font.Bold = set;

    public void SetItalic(bool set) => Font.Italic = set;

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
