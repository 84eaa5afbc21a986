// Stand-in for the host SDK's RenderCommandArray: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class RenderCommandArray
  {
    public Rhino.Render.RenderingCommand At(int i) => default;
    public int Count() => default;

    public Rhino.Render.RenderingCommand Find(uint idCmd) => default;
  }
}
