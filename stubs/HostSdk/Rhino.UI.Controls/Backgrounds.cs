// Stand-in for the host SDK's Backgrounds: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public enum Backgrounds
  {
    Custom,
    Scene,
    Checker,
    None,
  }
}
