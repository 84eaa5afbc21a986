// Stand-in for the host SDK's Shapes: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render.DataSources
{
  public enum Shapes
  {
    Rectangle,
    Sphere,
    Wide,
    Square,
    Circle,
    Shapeless,
    All,
  }
}
