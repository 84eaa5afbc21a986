// Stand-in for the node editor's interface of parameters that take their value from the context a definition runs in.
namespace Grasshopper.Kernel
{
  public interface IGH_ContextualParameter
  {
  }
}
