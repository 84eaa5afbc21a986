// Stand-in for the host SDK's StringBoxDialog: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public class StringBoxDialog
  {
    public string Value { get; set; }
    public bool ShowModal(Eto.Forms.Window mainWindow) => default;
    public StringBoxDialog(string arg0, string arg1, bool arg2) { }
  }
}
