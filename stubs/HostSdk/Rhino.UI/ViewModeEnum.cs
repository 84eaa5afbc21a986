// Stand-in for the host SDK's ViewModeEnum: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI
{
  public static class ViewModeEnum
  {
    public static uint ListView { get; set; }
    public static uint GridView { get; set; }
  }
}
