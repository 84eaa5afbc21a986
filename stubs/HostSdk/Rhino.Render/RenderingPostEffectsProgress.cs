// Stand-in for the host SDK's RenderingPostEffectsProgress: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class RenderingPostEffectsProgress
  {
    public string Text() => default;
    public int Percent() => default;
  }
}
