// Stand-in for the host SDK's ThumbClickType: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public static class ThumbClickType
  {
    public static object DoubleClick { get; set; }
  }
}
