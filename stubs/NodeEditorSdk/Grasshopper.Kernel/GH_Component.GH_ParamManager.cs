// Stand-in for the node editor's base of a component's parameter managers: the parameters by index.
namespace Grasshopper.Kernel
{
  public abstract partial class GH_Component
  {
    public abstract class GH_ParamManager
    {
      public abstract IGH_Param this[int index] { get; }
    }
  }
}
