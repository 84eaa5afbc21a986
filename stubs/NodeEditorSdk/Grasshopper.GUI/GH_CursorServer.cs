// Stand-in for the node editor SDK's cursor server: which named cursor the canvas shows (the stand-in draws none).
using Grasshopper.GUI.Canvas;

namespace Grasshopper.GUI
{
  public class GH_CursorServer
  {
    public string Attached { get; private set; }

    public void AttachCursor(GH_Canvas canvas, string name) => Attached = name;

    public void ResetCursor(GH_Canvas canvas) => Attached = null;
  }
}
