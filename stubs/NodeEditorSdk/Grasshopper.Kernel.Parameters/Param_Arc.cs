// Stand-in for the node editor's Arc parameter: holds arc values.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
  public class Param_Arc : GH_PersistentParam<GH_Arc>
  {
    public Param_Arc() : base("Arc", "Arc", "Contains a collection of arc values", "Params", "Geometry") { }

    public override System.Guid ComponentGuid => new System.Guid("00000000-0000-4000-8000-000000000017");
  }
}
