// Stand-in for the host SDK's TopRowButtonLayout: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public class TopRowButtonLayout : Eto.Forms.StackLayout
  {
    public Eto.Drawing.Padding ItemPadding { get; set; }
  }
}
