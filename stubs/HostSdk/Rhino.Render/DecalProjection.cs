// Stand-in for the host SDK's DecalProjection: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public enum DecalProjection
  {
    ProjectBoth,
    ProjectBackwards,
    ProjectForwards,
    Forward,
  }
}
