// Stand-in for the host SDK's TextureEnvironmentMappingMode: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public enum TextureEnvironmentMappingMode
  {
    Hemispherical,
    HorizontalCrossCube,
    VerticalCrossCube,
    Cube,
    LightProbe,
    Box,
    EnvironmentMap,
    Spherical,
    Automatic,
  }
}
