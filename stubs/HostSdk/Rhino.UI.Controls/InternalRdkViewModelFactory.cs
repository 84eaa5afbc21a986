// Stand-in for the host SDK's InternalRdkViewModelFactory: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public class InternalRdkViewModelFactory
  {
    public virtual IntPtr Get(Guid id) => default;
  }
}
