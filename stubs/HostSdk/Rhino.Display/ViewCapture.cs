// Stand-in for the host SDK's view capture: a view drawn into a bitmap of a size (as RhinoView.CaptureToBitmap draws it:
// lines, mesh edges, points and text of the document in the view's projection, on white or clear), or a capture's
// page drawn as SVG paths, dots and text. Grid, axes and render passes are the host's display and not drawn here.
using System;
using System.Drawing;
using System.Globalization;
using System.Xml;

namespace Rhino.Display
{
  public class ViewCapture
  {
    public int Width { get; set; }

    public int Height { get; set; }

    public bool ScaleScreenItems { get; set; }

    public bool DrawAxes { get; set; }

    public bool DrawGrid { get; set; }

    public bool DrawGridAxes { get; set; }

    public bool TransparentBackground { get; set; }

    public int RealtimeRenderPasses { get; set; }

    /// <summary>Whether the capture is a quick preview (the same drawing here).</summary>
    public bool Preview { get; set; }

    /// <summary>The view drawn into a bitmap of the capture's size; null for a size of no area.</summary>
    public Bitmap CaptureToBitmap(RhinoView sourceView)
    {
      if (sourceView == null || Width < 1 || Height < 1)
        return null;
      var bitmap = sourceView.CaptureToBitmap(new Size(Width, Height));
      if (bitmap != null && TransparentBackground)
        bitmap.MakeTransparent(Color.White);
      return bitmap;
    }

    /// <summary>The capture's page as a bitmap (its media size in dots, on white); null when the settings are not valid.</summary>
    public static Bitmap CaptureToBitmap(ViewCaptureSettings settings)
    {
      if (settings == null || !settings.IsValid)
        return null;
      var size = settings.MediaSize;
      var bitmap = new Bitmap(size.Width, size.Height);
      using (var graphics = Graphics.FromImage(bitmap))
      {
        graphics.Clear(Color.White);
        // The writer draws in page points.
        var scale = (float)(settings.Resolution / 72);
        graphics.ScaleTransform(scale, scale);
        new RhinoView.BitmapWriter(graphics, size).Draw(Runtime.Interop.NativeNonConstPointer(settings), settings.Document);
      }
      return bitmap;
    }

    /// <summary>The capture's page as an SVG document (size in points); null when the settings are not valid.</summary>
    public static XmlDocument CaptureToSvg(ViewCaptureSettings settings)
    {
      if (settings == null || !settings.IsValid)
        return null;
      var size = settings.MediaSize;
      var points = new Size((int)Math.Round(size.Width * 72 / settings.Resolution), (int)Math.Round(size.Height * 72 / settings.Resolution));
      var writer = new SvgWriter(points);
      writer.Draw(Runtime.Interop.NativeNonConstPointer(settings), settings.Document);
      return writer.Document;
    }

    /// <summary>Writes the capture's shapes as SVG elements.</summary>
    class SvgWriter : ViewCaptureWriter
    {
      const string Svg = "http://www.w3.org/2000/svg";
      readonly XmlElement m_root;

      public SvgWriter(Size size) : base(72, size)
      {
        Document = new XmlDocument();
        m_root = Document.CreateElement("svg", Svg);
        m_root.SetAttribute("width", size.Width.ToString(CultureInfo.InvariantCulture));
        m_root.SetAttribute("height", size.Height.ToString(CultureInfo.InvariantCulture));
        m_root.SetAttribute("viewBox", $"0 0 {size.Width} {size.Height}");
        Document.AppendChild(Document.CreateXmlDeclaration("1.0", "UTF-8", null));
        Document.AppendChild(m_root);
      }

      public XmlDocument Document { get; }

      static string N(double value) => value.ToString("0.###", CultureInfo.InvariantCulture);

      static string Rgb(Color color) => $"rgb({color.R},{color.G},{color.B})";

      XmlElement Add(string name)
      {
        var element = Document.CreateElement(name, Svg);
        m_root.AppendChild(element);
        return element;
      }

      protected override void DrawPath(PathPoint[] points, Pen pen, Color brushColor)
      {
        var data = new System.Text.StringBuilder();
        foreach (var point in points)
          data.Append(point.PointType == PointType.MoveTo ? $"M{N(point.Location.X)} {N(point.Location.Y)} "
            : point.PointType == PointType.CloseLoop ? "Z " : $"L{N(point.Location.X)} {N(point.Location.Y)} ");
        var path = Add("path");
        path.SetAttribute("d", data.ToString().Trim());
        path.SetAttribute("fill", brushColor == Color.Empty ? "none" : Rgb(brushColor));
        path.SetAttribute("stroke", Rgb(pen.Color));
        path.SetAttribute("stroke-width", N(pen.Width));
      }

      protected override void DrawCircle(PointF center, float diameter, Color fillColor, float strokeWidth, Color strokeColor)
      {
        var circle = Add("circle");
        circle.SetAttribute("cx", N(center.X));
        circle.SetAttribute("cy", N(center.Y));
        circle.SetAttribute("r", N(diameter / 2));
        circle.SetAttribute("fill", Rgb(fillColor));
      }

      protected override void DrawScreenText(string text, Color textColor, double x, double y, float angleDegrees, int horizontalAlignment, float heightPoints, DocObjects.Font font)
      {
        var element = Add("text");
        element.SetAttribute("x", N(x));
        element.SetAttribute("y", N(y));
        element.SetAttribute("font-size", N(heightPoints));
        element.SetAttribute("font-family", font?.FamilyName ?? "sans-serif");
        element.SetAttribute("fill", Rgb(textColor));
        if (angleDegrees != 0)
          element.SetAttribute("transform", $"rotate({N(-angleDegrees)} {N(x)} {N(y)})");
        element.InnerText = text;
      }

      // The capture's Draw hands nothing to these.
      protected override void DrawBitmap(Bitmap bitmap, double m11, double m12, double m21, double m22, double dx, double dy) { }

      protected override void SetClipPath(PathPoint[] points) { }

      protected override void FillPolygon(PointF[] points, Color fillColor) { }

      protected override void DrawRectangle(RectangleF rect, Color fillColor, float strokeWidth, Color strokeColor, float cornerRadius) { }

      protected override void DrawGradientHatch(DisplayPipeline pipeline, Geometry.Hatch hatch, DocObjects.HatchPattern pattern, Color[] gradientColors, float[] gradientStops,
        Geometry.Point3d gradientPoint1, Geometry.Point3d gradientPoint2, bool linearGradient, Color boundaryColor, double pointScale, double effectiveHatchScale) { }
    }
  }
}
