// Stand-in for the host SDK's ColorListDialog: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public class ColorListDialog
  {
    public Eto.Forms.DialogResult ShowDialog(Eto.Forms.Control arg0) => default;
    public bool AllowAlpha { get; set; }
    public event EventHandler ColorChanged;
    public Rhino.UI.ColorList ColorList { get; set; }

    public object Color { get; set; }
  }
}
