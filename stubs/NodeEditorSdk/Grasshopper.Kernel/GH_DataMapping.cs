// Stand-in for the node editor's data mapping of a parameter (none, flatten, graft).
namespace Grasshopper.Kernel
{
  public enum GH_DataMapping { None, Flatten, Graft }
}
