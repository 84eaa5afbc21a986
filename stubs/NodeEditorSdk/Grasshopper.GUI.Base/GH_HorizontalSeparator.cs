// Stand-in for the node editor SDK's horizontal separator line (a WinForms control).
using System.Windows.Forms;

namespace Grasshopper.GUI.Base
{
  public class GH_HorizontalSeparator : Control
  {
    public GH_SeparatorDisplay DisplayMode { get; set; }
  }
}
