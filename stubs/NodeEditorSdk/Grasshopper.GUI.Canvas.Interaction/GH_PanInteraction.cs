// Stand-in for the node editor SDK's pan interaction: the canvas is panned while it is active.
using Grasshopper.GUI.Canvas;

namespace Grasshopper.GUI.Canvas.Interaction
{
  public class GH_PanInteraction
  {
    public GH_PanInteraction(GH_Canvas canvas, GH_CanvasMouseEvent e)
    {
      Canvas = canvas;
      Start = e.CanvasLocation;
    }

    public GH_Canvas Canvas { get; }
    public System.Drawing.PointF Start { get; }
  }
}
