// Stand-in for the node editor's answer of a parameter's prompt for values.
namespace Grasshopper.Kernel
{
  public enum GH_GetterResult
  {
    accept,
    cancel
  }
}
