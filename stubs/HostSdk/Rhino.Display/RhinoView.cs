// Stand-in for the host SDK's view: this host draws nothing, so a view is its name and its viewport.
namespace Rhino.Display
{
  public class RhinoView
  {
    public string Title { get; set; } = "Perspective";

    public RhinoViewport ActiveViewport { get; } = new RhinoViewport();

    /// <summary>A view has one viewport: the active one.</summary>
    public RhinoViewport MainViewport => ActiveViewport;

    /// <summary>Capturing is drawing, which this host does not do.</summary>
    public System.Drawing.Bitmap CaptureToBitmap(System.Drawing.Size size) => null;
  }
}
