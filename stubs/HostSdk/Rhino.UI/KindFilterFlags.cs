// Stand-in for the host SDK's KindFilterFlags: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI
{
  public enum KindFilterFlags
  {
  }
}
