// Stand-in for the host SDK's RdkContentFactoriesUtil: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public static class RdkContentFactoriesUtil
  {
    public static Rhino.Render.ContentFactories GetRdkContentFactories() => default;
  }
}
