// Stand-in for the host SDK's RenderContentStyles: the user interface features a render content asks for.
using System;

namespace Rhino.Render
{
  [Flags]
  public enum RenderContentStyles : uint
  {
    None = 0,
    TextureSynthesis = 1,
    TextureSummary = 2,
    LocalTextureMapping = 4,
    NameTypeSection = 8,
    PreviewableTextureMask = 16,
    SupportsRoutineMask = 32,
  }
}
