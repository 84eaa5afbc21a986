// Stand-in for the host SDK's PDF writer base: a PDF plug-in's GetPlugInObject hands out its writer, and Create
// returns the first loaded plug-in's (null when no plug-in writes PDF).
using System.Drawing;
using System.IO;

namespace Rhino.FileIO
{
  public abstract class FilePdf
  {
    public static FilePdf Create()
    {
      foreach (var plugIn in PlugIns.PlugIn.Loaded)
        if (plugIn.GetPlugInObject() is FilePdf pdf)
          return pdf;
      return null;
    }

    public bool LayersAsOptionalContentGroups { get; set; }

    /// <summary>Adds a page captured from a view; returns the number of pages.</summary>
    public abstract int AddPage(Display.ViewCaptureSettings settings);

    public abstract int AddPage(int widthInDots, int heightInDots, int dotsPerInch);

    public abstract void DrawText(int pageNumber, string text, double x, double y, float heightPoints, DocObjects.Font onfont, Color fillColor, Color strokeColor,
      float strokeWidth, float angleDegrees, DocObjects.TextHorizontalAlignment horizontalAlignment, DocObjects.TextVerticalAlignment verticalAlignment);

    public abstract void DrawPolyline(int pageNumber, PointF[] polyline, Color fillColor, Color strokeColor, float strokeWidth);

    public abstract void DrawBitmap(int pageNumber, Bitmap bitmap, float left, float top, float width, float height, float rotationInDegrees);

    public abstract void Write(string filename);

    public abstract void Write(Stream stream);

    public abstract object PdfDocumentImplementation();

    /// <summary>Tells listeners that the document is about to be written; nothing in this host listens.</summary>
    protected void FirePreWriteEvent() { }
  }
}
