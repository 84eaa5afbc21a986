using System;
using System.Collections.Generic;

namespace RDK.DataSources
{
  internal static class DataSourceBase
  {
    public static void SetCppHooks(bool arg0) { }
  }
}
