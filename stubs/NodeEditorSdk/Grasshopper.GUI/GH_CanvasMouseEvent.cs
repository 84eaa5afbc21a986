// Stand-in for the node editor SDK's canvas mouse event: the mouse buttons and the location in canvas coordinates.
using System.Drawing;
using System.Windows.Forms;

namespace Grasshopper.GUI
{
  public class GH_CanvasMouseEvent
  {
    public GH_CanvasMouseEvent(Point canvasLocation, MouseButtons button)
    {
      CanvasLocation = canvasLocation;
      Button = button;
    }

    /// <summary>The location in whole canvas units (its callers test it against both Rectangle and RectangleF).</summary>
    public Point CanvasLocation { get; }
    public MouseButtons Button { get; }
  }
}
