// Stand-in for the host SDK's ContentUpdatePreviewMarkersEventInfo: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class ContentUpdatePreviewMarkersEventInfo : IDisposable
  {
    public Rhino.Render.RenderContentKind Kind() => default;
    public ContentUpdatePreviewMarkersEventInfo(object eventInfoPtr) { }

    public void Dispose() { }
  }
}
