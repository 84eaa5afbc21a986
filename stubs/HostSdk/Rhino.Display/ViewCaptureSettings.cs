// Stand-in for the host SDK's view capture settings: the page (media size and print area in dots, resolution),
// the viewport to capture, the scale, and what to draw.
using System.Drawing;

namespace Rhino.Display
{
  public class ViewCaptureSettings
  {
    public ViewCaptureSettings() { }

    /// <summary>A capture of the view on a page of that size (dots) at that resolution, printing the whole page.</summary>
    public ViewCaptureSettings(RhinoView sourceView, Size mediaSize, double dpi)
    {
      Document = sourceView?.Document;
      Resolution = dpi;
      SetLayout(mediaSize, new Rectangle(Point.Empty, mediaSize));
      if (sourceView != null)
        SetViewport(sourceView.ActiveViewport);
    }

    /// <summary>The colours objects print in (drawn in black here whichever is chosen).</summary>
    public enum ColorMode
    {
      DisplayColor,
      PrintColor,
      BlackAndWhite,
    }

    public ColorMode OutputColor { get; set; } = ColorMode.PrintColor;

    /// <summary>Where on the page the print area's offset is measured from.</summary>
    public enum AnchorLocation
    {
      LowerLeft,
      UpperLeft,
      LowerRight,
      UpperRight,
      Center,
    }

    public AnchorLocation OffsetAnchor { get; set; } = AnchorLocation.LowerLeft;

    public bool DrawBackgroundBitmap { get; set; } = true;

    public bool DrawWallpaper { get; set; }

    public bool DrawLights { get; set; }

    public bool DrawClippingPlanes { get; set; }

    /// <summary>Whether locked objects (or objects on locked layers) print.</summary>
    public bool DrawLockedObjects { get; set; } = true;

    /// <summary>Whether the margins are drawn as a border around the print area.</summary>
    public bool DrawMargins { get; set; }

    /// <summary>Prints inside the page less the margins (in those units): the print area becomes the rest of the page.</summary>
    public bool SetMargins(UnitSystem lengthUnits, double left, double top, double right, double bottom)
    {
      var dots = RhinoMath.UnitScale(lengthUnits, UnitSystem.Inches) * Resolution;
      var l = (int)System.Math.Round(left * dots);
      var t = (int)System.Math.Round(top * dots);
      var width = MediaSize.Width - l - (int)System.Math.Round(right * dots);
      var height = MediaSize.Height - t - (int)System.Math.Round(bottom * dots);
      if (left < 0 || top < 0 || right < 0 || bottom < 0 || width <= 0 || height <= 0)
        return false;
      CropRectangle = new Rectangle(l, t, width, height);
      return true;
    }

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
