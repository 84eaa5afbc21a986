// Stand-in for the node editor SDK's box selection modes.
namespace Grasshopper.GUI.Canvas
{
  public enum GH_PickBox { Window, Crossing }
}
