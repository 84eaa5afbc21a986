// Stand-in for the host SDK's RdkNewContentCtrl: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Runtime.InteropWrappers
{
  public static class RdkNewContentCtrl
  {
    public enum Margin
    {
      Top,
    }
  }
}
