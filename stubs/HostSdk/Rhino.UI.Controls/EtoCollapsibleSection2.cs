// Stand-in for the host SDK's EtoCollapsibleSection2: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public class EtoCollapsibleSection2 : EtoCollapsibleSection
  {
    public void HolderVisible(bool arg0) { }
  }
}
