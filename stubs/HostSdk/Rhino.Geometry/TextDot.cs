// Stand-in for the host SDK's text dot: a label at a point.
namespace Rhino.Geometry
{
  public class TextDot : GeometryBase
  {
    public TextDot(string text, Point3d location) { Text = text; Point = location; }

    public override DocObjects.ObjectType ObjectType => DocObjects.ObjectType.TextDot;

    public string Text { get; set; }

    public Point3d Point { get; set; }

    /// <summary>The text shown while the pointer is over the dot.</summary>
    public string SecondaryText { get; set; }

    /// <summary>The text's height in pixels.</summary>
    public int FontHeight { get; set; } = 14;

    public string FontFace { get; set; } = "Arial";

    public override bool Transform(Transform xform)
    {
      Point = xform * Point;
      return true;
    }
  }
}
