// Stand-in for the node editor's answer of a value picked in the host.
namespace Grasshopper.Kernel
{
  public enum GH_GetterResult { success, cancel }
}
