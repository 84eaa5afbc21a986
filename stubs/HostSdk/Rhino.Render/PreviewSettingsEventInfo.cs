// Stand-in for the host SDK's PreviewSettingsEventInfo: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class PreviewSettingsEventInfo : IDisposable
  {
    public enum Types
    {
      Order,
    }
    public Rhino.Render.PreviewSettingsEventInfo.Types Type { get; set; }
    public PreviewSettingsEventInfo(object eventInfoPtr) { }

    public void Dispose() { }
  }
}
