// Stand-in for the host SDK's RdkContentLookup: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class RdkContentLookup
  {
    public Rhino.Render.RenderContent LookUpContent(Guid content_id) => default;

    public Rhino.Render.RenderContent LookUpContent(object id) => default;
  }
}
