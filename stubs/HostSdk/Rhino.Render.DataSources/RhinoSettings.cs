// Stand-in for the host SDK's RhinoSettings: the document's settings data source the render settings back end gives a
// view model; its render settings are the document's own (a change made on them is the document's), its current
// renderer the host's default one, its rendering view the document's active view. The document keeps no custom render
// sizes here.
using System;
using System.Collections.Generic;

namespace Rhino.Render.DataSources
{
  public class RhinoSettings
  {
    readonly RhinoDoc m_doc;

    internal RhinoSettings(RhinoDoc doc) => m_doc = doc;

    public bool CustomImageSizeIsPreset { get; set; }
    public List<System.Drawing.Size> GetCustomRenderSizes() => new List<System.Drawing.Size>();
    /// <summary>The view rendering renders.</summary>
    public DocObjects.ViewInfo RenderingView() => ActiveView() is Display.RhinoView view ? new DocObjects.ViewInfo(view.ActiveViewport) : null;
    public bool GroundPlaneOnInViewDisplayMode(Rhino.Display.RhinoView rhinoView) => default;
    public bool ViewSupportsShading(Rhino.Display.RhinoView rhinoView) => default;
    public void SetGroundPlaneOnInViewDisplayMode(Rhino.Display.RhinoView rhinoView, bool fOn) { }
    public Rhino.Display.RhinoView ActiveView() => m_doc.Views.ActiveView;
    public void SetCurrentRenderer(Guid value) => Utilities.DefaultRenderPlugInId = value;
    public Guid GetCurrentRenderer() => Utilities.DefaultRenderPlugInId;

    /// <summary>The settings got are the document's own: setting them back keeps them.</summary>
    public void SetRenderSettings(Rhino.Render.RenderSettings rs) { }

    public Rhino.Render.RenderSettings GetRenderSettings() => m_doc.RenderSettings;
  }
}
