// Stand-in for the node editor SDK's choice of what of a parameter goes into a hash.
namespace Grasshopper.Kernel
{
  public enum GH_ParamHashFields { Reduced, Full, AllData, Access }
}
