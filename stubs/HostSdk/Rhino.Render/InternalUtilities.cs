// Stand-in for the host SDK's InternalUtilities: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public static class InternalUtilities
  {
    public static bool RdkIsNonRDKPlugInMaterial(object mat) => default;
    public static System.Drawing.Bitmap GenerateRendercontentPreview(Rhino.Render.LinearWorkflow renderContentLinearWorkflowReader, Rhino.Render.RenderContent c, int width, int height, bool bSuppressLocalMapping, Rhino.Render.PreviewJobSignature pjs, Rhino.Render.PreviewAppearance pa, ref uint rValue) => default;
    public static System.Drawing.Bitmap GenerateQuickContentPreview(Rhino.Render.RenderContent c, int width, int heigth, Rhino.Render.PreviewSceneServer scene_server, bool bSuppressLocalMapping, int reason, ref uint rValue) => default;
    /// <summary>The host's rendering kit (a plug-in of its own).</summary>
    public static class RdkPlugin
    {
      public static Guid Uuid { get; } = new Guid("16592d58-4a2f-401d-bf5e-3b87741c1b1b");
    }
  }
}
