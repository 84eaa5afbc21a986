// Stand-in for the host SDK's RdkIORMenuData: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render.DataSources
{
  public class RdkIORMenuData
  {
    public void GetIORForCmd(ushort cmd, ref double dIOR) { }
    public void BuildMenu(Rhino.UI.Controls.RdkMenu menu) { }
  }
}
