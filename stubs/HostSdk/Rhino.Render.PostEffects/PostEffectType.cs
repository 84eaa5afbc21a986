// Stand-in for the host SDK's PostEffectType: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render.PostEffects
{
  public enum PostEffectType
  {
    PostRender,
    PreRender,
    Late,
    Early,
    ToneMapping,
  }
}
