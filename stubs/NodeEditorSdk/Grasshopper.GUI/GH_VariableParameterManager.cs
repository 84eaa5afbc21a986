// Stand-in for the node editor SDK's legacy variable-parameter manager: keeps the naming scheme of added parameters it is handed.
namespace Grasshopper.GUI
{
  public class GH_VariableParameterManager
  {
    public Kernel.IGH_ParamNameConstructor NameConstructor { get; set; }
  }
}
