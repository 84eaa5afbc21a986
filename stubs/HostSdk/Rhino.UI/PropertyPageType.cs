// Stand-in for the host SDK's PropertyPageType: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI
{
  public enum PropertyPageType
  {
    Advanced,
    Object,
    Display,
    Decals,
    View,
    Material,
    Decal,
    Custom,
  }
}
