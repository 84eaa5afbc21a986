// Stand-in for the node editor's canvas: the document it shows (nothing is drawn).
using Grasshopper.Kernel;

namespace Grasshopper.GUI.Canvas
{
  public class GH_Canvas
  {
    public GH_Document Document { get; set; }
  }
}
