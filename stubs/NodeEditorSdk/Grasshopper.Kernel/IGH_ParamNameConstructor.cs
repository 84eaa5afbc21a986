// Stand-in for the node editor's naming scheme of added variable parameters.
namespace Grasshopper.Kernel
{
  public interface IGH_ParamNameConstructor
  {
  }
}
