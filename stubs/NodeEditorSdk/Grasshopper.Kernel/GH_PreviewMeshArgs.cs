// Stand-in for the node editor's arguments of a shaded preview draw (this host draws no viewports).
namespace Grasshopper.Kernel
{
  public class GH_PreviewMeshArgs
  {
  }
}
