// Stand-in for the node editor's solution modes.
namespace Grasshopper.Kernel
{
  public enum GH_SolutionMode
  {
    Default = 0,
    Silent = 1,
    CommandLine = 2,
  }
}
