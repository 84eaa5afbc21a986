// Stand-in for the host SDK's SceneServerDataUsage: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public enum SceneServerDataUsage
  {
    None,
    preview,
    swatch,
    kPreviewUsage,
    AutoDetectUsage,
    Auto,
    Synchronous,
    Default,
    SaveMaterialData,
    Preview,
  }
}
