// Stand-in for the host SDK's AddButtonDrawLogic: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public class AddButtonDrawLogic
  {
    public void DrawControl(Eto.Drawing.Graphics gr) { }
    public bool IsHot { get; set; }
    public Eto.Drawing.Color Color { get; set; }
    public Eto.Drawing.Rectangle Rect { get; set; }
  }
}
