// Stand-in for the host SDK's RdkDialog: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public class RdkDialog : Eto.Forms.Dialog<bool>
  {
    public Eto.Drawing.Size DefaultSize { get; set; }
  }
}
