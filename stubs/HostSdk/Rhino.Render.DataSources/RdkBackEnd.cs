// Stand-in for the host SDK's RdkBackEnd: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render.DataSources
{
  public class RdkBackEnd
  {
    public RdkBackEnd(IntPtr pBackEnd) { }
    public void Dispose() { }

    public RdkBackEnd(object p) { }
  }
}
