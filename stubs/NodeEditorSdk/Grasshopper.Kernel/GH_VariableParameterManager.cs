// Stand-in for the node editor SDK's legacy variable-parameter manager: names added parameters from its pattern.
namespace Grasshopper.Kernel
{
  public class GH_VariableParameterManager
  {
    public GH_StringPattern NameConstructor { get; set; }
  }
}
