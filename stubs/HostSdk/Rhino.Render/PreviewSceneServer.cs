// Stand-in for the host SDK's PreviewSceneServer: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class PreviewSceneServer : IDisposable
  {
    public void SetSceneScale(object scale) { }
    public void ApplyRotation(object arg0, object arg1, object arg2) { }

    public void Dispose() { }
  }
}
