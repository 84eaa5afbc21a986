// Stand-in for the node editor's parameter access kinds: one item, one list (branch) or the whole tree per solve.
namespace Grasshopper.Kernel
{
  public enum GH_ParamAccess
  {
    item = 0,
    list = 1,
    tree = 2,
  }
}
