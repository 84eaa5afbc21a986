// Stand-in for the host SDK's Definitions: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI
{
  public class Definitions
  {
    public enum Drag
    {
      DragOffset,
    }
  }
}
