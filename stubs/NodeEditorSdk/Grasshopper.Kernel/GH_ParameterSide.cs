// Stand-in for the node editor SDK's parameter side of a component.
namespace Grasshopper.Kernel
{
  public enum GH_ParameterSide { Input, Output }
}
