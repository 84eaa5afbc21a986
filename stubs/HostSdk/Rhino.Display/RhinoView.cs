// Stand-in for the host SDK's view: this host draws nothing on screen, so a view is its name and its viewport;
// a capture to a bitmap draws the document through the viewport as the page capture does (ViewCaptureWriter).
// Views are made, renamed, made active and closed by their document's view table, which raises the view events.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Rhino.Display
{
  public class RhinoView
  {
    static uint g_next_serial_number = 1;
    static readonly System.Collections.Generic.List<RhinoView> g_views = new System.Collections.Generic.List<RhinoView>();

    internal RhinoView()
    {
      ActiveViewport.ParentView = this;
      Title = "Perspective";
      g_views.Add(this);
    }

    public uint RuntimeSerialNumber { get; } = g_next_serial_number++;

    /// <summary>Whether the view fills the main window; kept as set (nothing shows here).</summary>
    public bool Maximized { get; set; }

    /// <summary>Views here are in the main window, none floats.</summary>
    public bool Floating => false;

    public RhinoDoc Document => ActiveViewport.Document;

    /// <summary>The view with that serial number, while it is open; null otherwise.</summary>
    public static RhinoView FromRuntimeSerialNumber(uint serialNumber) => g_views.Find(v => v.RuntimeSerialNumber == serialNumber);

    /// <summary>The pipeline the view draws with (it draws nothing here).</summary>
    public DisplayPipeline DisplayPipeline => m_pipeline ?? (m_pipeline = new DisplayPipeline(ActiveViewport));
    DisplayPipeline m_pipeline;

    public void Redraw() { }

    public static event EventHandler<ViewEventArgs> Create;
    public static event EventHandler<ViewEventArgs> Modified;
    public static event EventHandler<ViewEventArgs> Rename;
    public static event EventHandler<ViewEventArgs> SetActive;
    public static event EventHandler<ViewEventArgs> Destroy;

    internal void OnCreate() => Create?.Invoke(this, new ViewEventArgs(this));

    internal void OnModified() => Modified?.Invoke(this, new ViewEventArgs(this));

    internal void OnRename() => Rename?.Invoke(this, new ViewEventArgs(this));

    internal void OnSetActive() => SetActive?.Invoke(this, new ViewEventArgs(this));

    internal void OnDestroy()
    {
      g_views.Remove(this);
      Destroy?.Invoke(this, new ViewEventArgs(this));
    }

    /// <summary>The view's title, which is its viewport's name.</summary>
    public string Title
    {
      get => ActiveViewport.Name;
      set => ActiveViewport.Name = value ?? "";
    }

    public RhinoViewport ActiveViewport { get; } = new RhinoViewport();

    /// <summary>A view has one viewport: the active one.</summary>
    public RhinoViewport MainViewport => ActiveViewport;

    /// <summary>The realtime display mode the view runs (its display mode's); null for none.</summary>
    public Render.RealtimeDisplayMode RealtimeDisplayMode => ActiveViewport.RealtimeDisplayMode;

    /// <summary>The id of the active viewport.</summary>
    public Guid ActiveViewportID => ActiveViewport.Id;

    /// <summary>The view's drawing (scaled to fit, on white) in a bitmap of that size; null when there is nothing to capture.</summary>
    public Bitmap CaptureToBitmap(Size size)
    {
      var settings = new ViewCaptureSettings { Document = ActiveViewport.Document };
      settings.SetLayout(size, new Rectangle(Point.Empty, size));
      settings.SetViewport(ActiveViewport);
      if (!settings.IsValid)
        return null;
      var bitmap = new Bitmap(size.Width, size.Height);
      using (var graphics = Graphics.FromImage(bitmap))
      {
        graphics.Clear(Color.White);
        new BitmapWriter(graphics, size).Draw(Runtime.Interop.NativeNonConstPointer(settings), settings.Document);
      }
      return bitmap;
    }

    /// <summary>Draws the capture's paths, dots and text with GDI+ (at 72 dpi a page point is a pixel).</summary>
    internal class BitmapWriter : ViewCaptureWriter
    {
      readonly Graphics m_graphics;

      public BitmapWriter(Graphics graphics, Size size) : base(72, size) { m_graphics = graphics; }

      protected override void DrawPath(PathPoint[] points, Pen pen, Color brushColor)
      {
        using (var path = new GraphicsPath())
        using (var gdiPen = new System.Drawing.Pen(pen.Color, pen.Width))
        {
          for (int i = 0; i < points.Length; i++)
          {
            if (points[i].PointType == PointType.MoveTo)
              path.StartFigure();
            else if (points[i].PointType == PointType.CloseLoop)
              path.CloseFigure();
            else
              path.AddLine(points[i - 1].Location, points[i].Location);
          }
          if (brushColor != Color.Empty)
            using (var brush = new SolidBrush(brushColor))
              m_graphics.FillPath(brush, path);
          m_graphics.DrawPath(gdiPen, path);
        }
      }

      protected override void DrawCircle(PointF center, float diameter, Color fillColor, float strokeWidth, Color strokeColor)
      {
        using (var brush = new SolidBrush(fillColor))
          m_graphics.FillEllipse(brush, center.X - diameter / 2, center.Y - diameter / 2, diameter, diameter);
      }

      protected override void DrawScreenText(string text, Color textColor, double x, double y, float angleDegrees, int horizontalAlignment, float heightPoints, DocObjects.Font font)
      {
        var state = m_graphics.Save();
        m_graphics.TranslateTransform((float)x, (float)y);
        m_graphics.RotateTransform(-angleDegrees);
        using (var gdiFont = new System.Drawing.Font(FontFamily.GenericSansSerif, System.Math.Max(heightPoints, 1), GraphicsUnit.Pixel))
        using (var brush = new SolidBrush(textColor))
          m_graphics.DrawString(text, gdiFont, brush, 0, -heightPoints);
        m_graphics.Restore(state);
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
