// Stand-in for the host SDK's dock bar placement: shown or not, floating or docked (the side as MruDockId), the last
// docked rectangle and floating position, and the floating frame's style, as a bar reports and restores them.
using System.Drawing;

namespace RhinoWindows.Controls
{
  public class DockBarInfo
  {
    public bool Visible { get; set; } = true;
    public bool Floating { get; set; }
    public uint MruDockId { get; set; }
    public uint MruFloatStyle { get; set; }
    public Rectangle MruDockPos { get; set; }
    public Point MruFloatPos { get; set; }
  }
}
