// Stand-in for the host SDK's FloatingPreviewManagerBase: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class FloatingPreviewManagerBase
  {
    public virtual bool CloseFloatingPreview(Guid uuidPreviewWindow) => default;
    public virtual bool ResizeFloatingPreview(Guid uuidPreviewWindow, int width, int height) => default;
    public virtual Guid OpenFloatingPreviewAtMouse(Rhino.Render.RenderContent content, int offsetX, int offsetY) => default;
    public virtual Guid OpenFloatingPreview(Rhino.Render.RenderContent content, int screenX, int screenY) => default;
  }
}
