// Stand-in for the host SDK's RenderContentKind: which kind of render content (material, environment, texture).
using System;

namespace Rhino.Render
{
  [Flags]
  public enum RenderContentKind
  {
    None = 0,
    NONE = None,
    Unset = None,
    Material = 1,
    Environment = 2,
    Texture = 4,
    Other = 8,
  }
}
