// Stand-in for the host SDK's FactoryBase: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public static class FactoryBase
  {
    public static void Register(Rhino.PlugIns.PlugIn arg0) { }
  }
}
