// Stand-in for the host SDK's ButtonWithState: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public class ButtonWithState : Eto.Forms.Button
  {
    public bool? ButtonEnabled { get; set; }
  }
}
