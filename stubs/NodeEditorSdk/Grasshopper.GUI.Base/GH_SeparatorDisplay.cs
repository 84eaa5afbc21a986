// Stand-in for the node editor SDK's separator line lengths.
namespace Grasshopper.GUI.Base
{
  public enum GH_SeparatorDisplay { Short }
}
