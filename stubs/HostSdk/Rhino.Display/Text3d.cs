// Stand-in for the host SDK's 3D text: a line of text on a plane at a height in model units. Its box is the extent
// of the glyph outlines of the sans-serif face Mono's GDI+ finds (em size = height), its lower left corner at the
// plane's origin.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Rhino.Geometry;

namespace Rhino.Display
{
  public class Text3d : IDisposable
  {
    public Text3d(string text, Plane plane, double height)
    {
      Text = text;
      TextPlane = plane;
      Height = height;
    }

    public string Text { get; set; }

    public Plane TextPlane { get; set; }

    public double Height { get; set; }

    public BoundingBox BoundingBox
    {
      get
      {
        RectangleF bounds;
        using (var path = new GraphicsPath())
        {
          // Outlines at an em of 100 (GDI+ rounds small sizes), scaled back to the height.
          path.AddString(Text ?? "", FontFamily.GenericSansSerif, (int)FontStyle.Regular, 100f, PointF.Empty, StringFormat.GenericTypographic);
          bounds = path.PointCount == 0 ? RectangleF.Empty : path.GetBounds();
        }
        var scale = Height / 100.0;
        var box = BoundingBox.Empty;
        box.Union(TextPlane.Origin);
        box.Union(TextPlane.PointAt(bounds.Width * scale, bounds.Height * scale));
        box.Union(TextPlane.PointAt(bounds.Width * scale, 0));
        box.Union(TextPlane.PointAt(0, bounds.Height * scale));
        return box;
      }
    }

    public void Dispose() { }
  }
}
