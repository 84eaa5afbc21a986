// Stand-in for the host SDK's PanelSeparator: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public class PanelSeparator : Eto.Forms.Drawable
  {
    public PanelSeparator(string arg0, object @default) { }

    public PanelSeparator(string arg0) { }
    public enum SeparatorStyle
    {
      Default,
    }
  }
}
