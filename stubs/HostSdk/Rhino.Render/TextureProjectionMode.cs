// Stand-in for the host SDK's TextureProjectionMode: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public enum TextureProjectionMode
  {
    Screen,
    EnvironmentMap,
    View,
    MappingChannel,
    Wcs,
    WcsBox,
  }
}
