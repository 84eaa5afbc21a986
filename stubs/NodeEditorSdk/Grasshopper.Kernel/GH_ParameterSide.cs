// Stand-in for the node editor SDK's parameter side of a component: inputs or outputs.
namespace Grasshopper.Kernel
{
  public enum GH_ParameterSide { Input, Output }
}
