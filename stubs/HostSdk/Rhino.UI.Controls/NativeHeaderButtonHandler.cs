// Stand-in for the host SDK's NativeHeaderButtonHandler: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public class NativeHeaderButtonHandler : IHeaderButtonHandler
  {
    public NativeHeaderButtonHandler(IntPtr pHBH) { }
  }
}
