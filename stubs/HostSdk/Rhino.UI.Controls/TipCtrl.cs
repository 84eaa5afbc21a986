// Stand-in for the host SDK's TipCtrl: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public class TipCtrl : Eto.Forms.Drawable
  {
    public string HyperlinkText { get; set; }
    public string LabelText { get; set; }
    public event EventHandler OnClickHyperlink;
    public bool AlwaysUseHoverColor { get; set; }
    public void SetCustomColors() { }
  }
}
