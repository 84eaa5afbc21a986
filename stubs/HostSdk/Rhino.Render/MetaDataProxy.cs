// Stand-in for the host SDK's MetaDataProxy: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class MetaDataProxy : IDisposable
  {
    public void SetContentInstanceId(Guid id) { }

    public void Dispose() { }
  }
}
