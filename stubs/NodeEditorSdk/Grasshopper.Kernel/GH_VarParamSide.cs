// Stand-in for the node editor's older variable-parameter side: inputs or outputs.
namespace Grasshopper.Kernel
{
  public enum GH_VarParamSide
  {
    Input,
    Output,
  }
}
