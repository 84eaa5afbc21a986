// Stand-in for the node editor SDK's canvas drawing channels.
namespace Grasshopper.GUI.Canvas
{
  public enum GH_CanvasChannel { First, Groups, Wires, Objects, Overlay, Last }
}
