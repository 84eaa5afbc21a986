// Stand-in for the host SDK's dock bar creation options.
using System.Drawing;

namespace RhinoWindows.Controls
{
  public class DockBarCreateOptions
  {
    public bool Visible { get; set; }
    public DockBarDockLocation DockLocation { get; set; }
    public DockBarDockStyle DockStyle { get; set; }
    public Point FloatPoint { get; set; }
  }
}
