// Stand-in for the node editor's interface of parameters that take their value from the context a definition runs in.
namespace Grasshopper.Kernel
{
  public interface IGH_ContextualParameter
  {
    /// <summary>Asks for the parameter's values in the context (on the command line); false when none were given.</summary>
    bool AutoAssignContextualData(GH_ParameterContext context);
  }
}
