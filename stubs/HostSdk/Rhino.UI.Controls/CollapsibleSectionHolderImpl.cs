// Stand-in for the host SDK's CollapsibleSectionHolderImpl: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public class CollapsibleSectionHolderImpl
  {
    public delegate IntPtr CREATEFROMCPPPROC(IntPtr hwndParent, IntPtr contentUIPointer);
  }
}
