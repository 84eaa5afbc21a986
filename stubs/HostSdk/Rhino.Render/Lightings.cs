// Stand-in for the host SDK's Lightings: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public enum Lightings
  {
    Simple,
    Skylight,
  }
}
