// Stand-in for the node editor's older editor of variable parameters: it keeps the naming scheme it is handed.
using Grasshopper.Kernel;

namespace Grasshopper.GUI
{
  public class GH_VariableParameterManager
  {
    public IGH_ParamNameConstructor NameConstructor { get; set; }
  }
}
