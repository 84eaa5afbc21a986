// Stand-in for the host SDK's copy of a viewport's projection.
namespace Rhino.DocObjects
{
  public class ViewportInfo
  {
    readonly Display.RhinoViewport m_viewport;

    public ViewportInfo(Display.RhinoViewport rhinoViewport) { m_viewport = rhinoViewport == null ? null : new Display.RhinoViewport(rhinoViewport); }

    public bool IsValid => m_viewport != null;
  }
}
