// Stand-in for the host SDK's Sizes: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render.DataSources
{
  public enum Sizes
  {
    None,
    Larger,
    Full,
    Small,
    Fast,
    Automatic,
    Custom,
    Tiny,
    Medium,
    Large,
  }
}
