// Stand-in for the host SDK's WindowControl: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public class WindowControl
  {
    protected virtual void Dispose(bool disposing) { }
  }
}
