// Stand-in for the host SDK's ContentFactories: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class ContentFactories
  {
    public Rhino.Render.ContentFactory NextFactory() => default;
    public Rhino.Render.ContentFactory FirstFactory() => default;
  }
}
