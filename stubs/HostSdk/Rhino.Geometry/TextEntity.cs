// Stand-in for the host SDK's text: text on a plane, its height in model units, and its font. Moving it moves its
// plane. Its letters as curves are the glyph outlines of its font (Mono's GDI+; the sans-serif face where the font is not
// installed), flattened to closed polylines on world XY; placing it by a dimension style, letters as surfaces, solids
// or extrusions are the host kernel's work, answered as failed calls.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace Rhino.Geometry
{
  public class TextEntity : AnnotationBase
  {
    /// <summary>Text on the plane in the style's font and height, turned by the rotation.</summary>
    public static TextEntity Create(string text, Plane plane, DocObjects.DimensionStyle style, bool wrapped, double rectWidth, double rotationRadians)
    {
      var entity = new TextEntity { PlainText = text, Plane = plane, TextRotationRadians = rotationRadians, TextIsWrapped = wrapped, FormatWidth = rectWidth };
      if (style != null)
      {
        entity.DimensionStyleId = style.Id;
        entity.TextHeight = style.TextHeight;
        entity.Font = style.Font;
      }
      return entity;
    }

    public override AnnotationType AnnotationType => AnnotationType.Text;

    public bool Transform(Transform transform, DocObjects.DimensionStyle style) => false;

    /// <summary>The letters' outlines, one closed polyline each, with the text's lower left at the origin of world XY.</summary>
    public Curve[] CreateCurves(DocObjects.DimensionStyle dimStyle, bool allowOpen, double smallCapsScale = 0, double spacing = 0)
    {
      var curves = new List<Curve>();
      var family = FontFamily.Families.FirstOrDefault(f => string.Equals(f.Name, Font?.FamilyName, System.StringComparison.OrdinalIgnoreCase)) ?? FontFamily.GenericSansSerif;
      var style = (Font?.Bold == true ? FontStyle.Bold : FontStyle.Regular) | (Font?.Italic == true ? FontStyle.Italic : FontStyle.Regular);
      using (var path = new GraphicsPath())
      {
        // Outlines at an em of 100 (GDI+ rounds small sizes), scaled back to the height; GDI+'s y runs down.
        path.AddString(PlainText ?? "", family, (int)style, 100f, PointF.Empty, StringFormat.GenericTypographic);
        if (path.PointCount == 0)
          return new Curve[0];
        path.Flatten();
        var bottom = path.GetBounds().Bottom;
        var scale = TextHeight / 100.0;
        var points = new List<Point3d>();
        var data = path.PathData;
        for (int i = 0; i < data.Points.Length; i++)
        {
          var type = (PathPointType)(data.Types[i] & (byte)PathPointType.PathTypeMask);
          if (type == PathPointType.Start && points.Count > 1)
            curves.Add(Close(points));
          if (type == PathPointType.Start)
            points = new List<Point3d>();
          points.Add(new Point3d(data.Points[i].X * scale, (bottom - data.Points[i].Y) * scale, 0));
        }
        if (points.Count > 1)
          curves.Add(Close(points));
      }
      return curves.ToArray();
    }

    static Curve Close(List<Point3d> points)
    {
      if (points[0].DistanceTo(points[points.Count - 1]) > 0)
        points.Add(points[0]);
      return new PolylineCurve(points);
    }

    /// <summary>Solids of the letters are the host kernel's work: none.</summary>
    public Brep[] CreatePolySurfaces(DocObjects.DimensionStyle dimStyle, double height, double smallCapsScale, double spacing) => new Brep[0];

    /// <summary>Extrusions of the letters are the host kernel's work: none.</summary>
    public Extrusion[] CreateExtrusions(DocObjects.DimensionStyle dimStyle, double height, double smallCapsScale, double spacing) => new Extrusion[0];

    /// <summary>Letter outlines as surfaces come from the host's text engine and kernel: answers as a failed call.</summary>
    public Brep[] CreateSurfaces(DocObjects.DimensionStyle dimStyle, double smallCapsScale, double spacing) => null;
  }
}
