// Stand-in for the host SDK's RdkContentFactoriesUtil: the host's content factories.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public static class RdkContentFactoriesUtil
  {
    public static Rhino.Render.ContentFactories GetRdkContentFactories() => new ContentFactories();
  }
}
