// Stand-in for the node editor's wire display styles of a parameter's incoming wires.
namespace Grasshopper.Kernel
{
  public enum GH_ParamWireDisplay { @default, faint, hidden }
}
