// Stand-in for the host SDK's RenderingPostEffectEventInfo: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class RenderingPostEffectEventInfo : IDisposable
  {
    public int Type { get; set; }
    public enum EventInfoType
    {
      PostEffectDocumentLoaded,
    }
    public RenderingPostEffectEventInfo(object eventInfoPtr) { }

    public void Dispose() { }
  }
}
