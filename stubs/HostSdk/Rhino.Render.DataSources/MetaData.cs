// Stand-in for the host SDK's MetaData: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render.DataSources
{
  public class MetaData
  {
    public Guid ContentInstanceId() => default;
  }
}
