// Stand-in for the host SDK's dock bar sizes: floating, docked at the left or right, docked at the top or bottom.
using System.Drawing;

namespace RhinoWindows.Controls
{
  public class DockBarSizes
  {
    public Size Floating { get; set; }
    public Size DockedRightOrLeft { get; set; }
    public Size DockedTopOrButtom { get; set; }
  }
}
