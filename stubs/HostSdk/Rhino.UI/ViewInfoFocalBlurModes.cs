// Stand-in for the host SDK's ViewInfoFocalBlurModes: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI
{
  public enum ViewInfoFocalBlurModes
  {
    Automatic,
    Manual,
    None,
  }
}
