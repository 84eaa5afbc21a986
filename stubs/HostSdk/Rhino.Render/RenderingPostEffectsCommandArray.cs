// Stand-in for the host SDK's RenderingPostEffectsCommandArray: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class RenderingPostEffectsCommandArray
  {
    public int Count() => default;
    public Rhino.Render.RenderingPostEffectCommand At(int i) => default;
  }
}
