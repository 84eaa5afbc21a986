// Stand-in for the host SDK's view: this host draws nothing, so a view is only its name.
namespace Rhino.Display
{
  public class RhinoView
  {
    public string Title { get; set; } = "Perspective";

    public RhinoViewport ActiveViewport { get; } = new RhinoViewport();

    /// <summary>Capturing is drawing, which this host does not do.</summary>
    public System.Drawing.Bitmap CaptureToBitmap(System.Drawing.Size size) => null;
  }
}
