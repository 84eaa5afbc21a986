// Stand-in for the host SDK's RotationDialSettingsDialog: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public class RotationDialSettingsDialog
  {
    public int Decimals { get; set; }
    public int Increment { get; set; }
    public bool ShowModal(Eto.Forms.Window mainWindow) => default;
    public Eto.Drawing.Point Location { get; set; }
    public RotationDialSettingsDialog(int decimals, int precision) { }
  }
}
