// Stand-in for the node editor's property-grid proxy of a goo value.
namespace Grasshopper.Kernel.Types
{
  public interface IGH_GooProxy
  {
  }
}
