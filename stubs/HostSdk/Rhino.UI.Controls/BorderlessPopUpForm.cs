// Stand-in for the host SDK's BorderlessPopUpForm: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public class BorderlessPopUpForm : Eto.Forms.Form
  {
    public BorderlessPopUpForm(bool arg0) { }

    public void UseRhinoStyle() { }
  }
}
