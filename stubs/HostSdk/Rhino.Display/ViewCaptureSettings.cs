// Stand-in for the host SDK's view capture settings: the page (media size and print area in dots, resolution),
// the viewport to capture, the scale, and what to draw.
using System.Drawing;

namespace Rhino.Display
{
  public class ViewCaptureSettings
  {
    public RhinoDoc Document { get; set; }

    /// <summary>Dots per inch on the page.</summary>
    public double Resolution { get; set; } = 72;

    /// <summary>The width of curves that have no print width of their own: one printer point.</summary>
    public double DefaultPrintWidthMillimeters { get; set; } = 25.4 / 72;

    public Size MediaSize { get; private set; }

    public Rectangle CropRectangle { get; private set; }

    public bool DrawBackground { get; set; } = true;

    public bool DrawGrid { get; set; } = true;

    public bool DrawAxis { get; set; } = true;

    public bool RasterMode { get; set; }

    public bool DrawSelectedObjectsOnly { get; set; }

    internal RhinoViewport Viewport { get; private set; }

    internal bool ScaleToFit { get; private set; } = true;

    /// <summary>Page millimetres per model unit when the model is not scaled to fit.</summary>
    internal double PageMillimetersPerModelUnit { get; set; } = 1;

    public bool IsValid => Document != null && Viewport != null && Resolution > 0 && MediaSize.Width > 0 && MediaSize.Height > 0
      && CropRectangle.Width > 0 && CropRectangle.Height > 0;

    public void SetLayout(Size mediaSize, Rectangle cropRectangle)
    {
      MediaSize = mediaSize;
      CropRectangle = cropRectangle;
    }

    /// <summary>Captures a copy of the viewport as it is now.</summary>
    /// <summary>Captures through a copy of the viewport; a capture of no document yet takes the viewport's.</summary>
    public void SetViewport(RhinoViewport viewport)
    {
      Viewport = viewport == null ? null : new RhinoViewport(viewport);
      if (Document == null)
        Document = viewport?.Document;
    }

    public void SetModelScaleToFit(bool scaleToFit) => ScaleToFit = scaleToFit;
  }
}
