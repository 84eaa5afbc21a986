using System;
using System.Collections.Generic;

namespace RDK.DataSources
{
  internal class ColorDataSourceBase
  {
    public static void SetCppHooks(bool arg0) { }
  }
}
