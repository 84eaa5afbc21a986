// Stand-in for the node editor SDK's canvas object response to input.
namespace Grasshopper.GUI.Canvas
{
  public enum GH_ObjectResponse { Ignore, Capture, Release, Handled }
}
