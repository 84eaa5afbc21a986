// Stand-in for the host SDK's RhinoSettings: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render.DataSources
{
  public class RhinoSettings
  {
    public bool CustomImageSizeIsPreset { get; set; }
    public List<System.Drawing.Size> GetCustomRenderSizes() => default;
    /// <summary>The view rendering renders.</summary>
    public DocObjects.ViewInfo RenderingView() => ActiveView() is Display.RhinoView view ? new DocObjects.ViewInfo(view.ActiveViewport) : null;
    public bool GroundPlaneOnInViewDisplayMode(Rhino.Display.RhinoView rhinoView) => default;
    public bool ViewSupportsShading(Rhino.Display.RhinoView rhinoView) => default;
    public void SetGroundPlaneOnInViewDisplayMode(Rhino.Display.RhinoView rhinoView, bool fOn) { }
    public Rhino.Display.RhinoView ActiveView() => default;
    public void SetCurrentRenderer(Guid value) { }
    public Guid GetCurrentRenderer() => default;
    public void SetRenderSettings(Rhino.Render.RenderSettings rs) { }

    public Rhino.Render.RenderSettings GetRenderSettings() => default;
  }
}
