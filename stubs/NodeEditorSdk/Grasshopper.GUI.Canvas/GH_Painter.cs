// Stand-in for the node editor's wire painter: the stand-in's editor makes no wires, so there are none to paint.
namespace Grasshopper.GUI.Canvas
{
  public class GH_Painter
  {
  }
}
