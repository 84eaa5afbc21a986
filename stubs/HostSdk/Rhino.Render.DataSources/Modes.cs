// Stand-in for the host SDK's Modes: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render.DataSources
{
  public enum Modes
  {
    Tree,
    Preview,
    List,
    Grid,
    None,
    Default,
    Custom,
    New,
    Render,
    AutomaticWidthFixHeight,
    CoarseGrid,
  }
}
