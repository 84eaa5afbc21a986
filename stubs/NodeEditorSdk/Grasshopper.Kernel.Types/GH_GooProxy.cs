// Stand-in for the node editor's property-grid proxy base: it holds the goo value it edits.
namespace Grasshopper.Kernel.Types
{
  public abstract class GH_GooProxy<T> : IGH_GooProxy where T : IGH_Goo
  {
    protected GH_GooProxy(T owner) { Owner = owner; }

    public T Owner { get; }
  }
}
