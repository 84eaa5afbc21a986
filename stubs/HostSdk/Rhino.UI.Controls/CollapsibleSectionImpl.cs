// Stand-in for the host SDK's CollapsibleSectionImpl: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public class CollapsibleSectionImpl
  {
    public class Factory
    {
      public virtual IntPtr Get(Guid id) => default;
    }
  }
}
