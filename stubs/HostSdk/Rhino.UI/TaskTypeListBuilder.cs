// Stand-in for the host SDK's TaskTypeListBuilder: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI
{
  public class TaskTypeListBuilder : IDisposable
  {
    public void Build(Rhino.Render.RenderContentCollection rccTest) { }
    public TaskTypeListBuilder(IDisposable ids, Rhino.Render.RenderContentKind kind) { }

    public void Dispose() { }
  }
}
