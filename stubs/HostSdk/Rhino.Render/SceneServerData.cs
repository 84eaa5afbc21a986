// Stand-in for the host SDK's SceneServerData: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class SceneServerData : IDisposable
  {
    public SceneServerData(object geometry, object background, object lighting, Rhino.Render.SceneServerDataUsage usage) { }

    public SceneServerData(Rhino.Render.PreviewAppearance pa, Rhino.Render.SceneServerDataUsage usage) { }

    public SceneServerData(Rhino.Render.PreviewAppearance pa, object synchronous) { }

    public void Dispose() { }
  }
}
