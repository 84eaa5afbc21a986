// Stand-in for the node editor SDK's legacy variable-parameter side: inputs or outputs.
namespace Grasshopper.Kernel
{
  public enum GH_VarParamSide { Input, Output }
}
