// Stand-in for the host SDK's ContentFactory: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class ContentFactory
  {
    public RenderContentKind Kind() => default;
    public Rhino.Render.RenderContent NewContent() => default;
  }
}
