// Stand-in for the node editor SDK's prudery levels (which icon variants the editor shows).
namespace Grasshopper.Kernel
{
  public enum GH_PruderyFilter { Unfettered, Prudent, None, Tiny, Mild }
}
