// Stand-in for the host SDK's ContentUpdatePreviewEventInfo: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render.DataSources
{
  public class ContentUpdatePreviewEventInfo : IDisposable
  {
    public Rhino.Render.RenderContent Content() => default;
    public ContentUpdatePreviewEventInfo(object eventInfoPtr) { }

    public void Dispose() { }
  }
}
