// Stand-in for the host SDK's Rendering: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class Rendering : IDisposable
  {
    public void GetMinMaxLuminance(ref float flo, ref float fhi) { }
    public enum SessionState
    {
      Stopped,
    }

    public void Dispose() { }
  }
}
