// Stand-in for the host SDK's text: a line of text on a plane, its height in model units, and its font. Moving it
// moves its plane; placing it by a dimension style is kernel work, answered as a failed call.
using System;

namespace Rhino.Geometry
{
  public class TextEntity : GeometryBase
  {
    public Guid DimensionStyleId { get; set; }

    public string PlainText { get; set; } = "";

    /// <summary>The text as formatted; this host keeps no formatting, so it is the plain text.</summary>
    public string RichText
    {
      get => PlainText;
      set => PlainText = value ?? "";
    }

    public Plane Plane { get; set; } = Plane.WorldXY;

    public double TextHeight { get; set; } = 1;

    public DocObjects.Font Font { get; set; } = new DocObjects.Font("DejaVu Sans");

    public override DocObjects.ObjectType ObjectType => DocObjects.ObjectType.Annotation;

    public bool Transform(Transform transform, DocObjects.DimensionStyle style) => false;

    public override bool Transform(Transform xform)
    {
      var plane = Plane;
      var x = xform * (plane.Origin + plane.XAxis) - xform * plane.Origin;
      var y = xform * (plane.Origin + plane.YAxis) - xform * plane.Origin;
      Plane = new Plane(xform * plane.Origin, x, y);
      return true;
    }
  
    /// <summary>Letter outlines as surfaces come from the host's text engine and kernel: answers as a failed call.</summary>
    public Brep[] CreateSurfaces(DocObjects.DimensionStyle dimStyle, double scale, double smallCapsScale) => null;
  }
}
