// Stand-in for the host SDK's PreviewSceneServer: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class PreviewSceneServer : IDisposable
  {
    public void SetSceneScale(object scale) { }
    public void ApplyRotation(double rotationX, double rotationY, object rotationType) { }

    public void Dispose() { }
  }
}
