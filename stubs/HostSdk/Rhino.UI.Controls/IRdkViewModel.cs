// Stand-in for the host SDK's IRdkViewModel: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public interface IRdkViewModel
  {
    IntPtr CppPointer { get; }
  }
}
