// Stand-in for the host SDK's view: this host draws nothing, so a view is only its name.
namespace Rhino.Display
{
  public class RhinoView
  {
    public string Title { get; set; } = "Perspective";

    public RhinoViewport MainViewport { get; internal set; } = new RhinoViewport();
  }
}
