// Stand-in for the host SDK's SectionCheckBox: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public class SectionCheckBox
  {
    public Eto.Forms.CheckCommand CheckBox { get; set; }
    public object Caption { get; set; }
  }
}
