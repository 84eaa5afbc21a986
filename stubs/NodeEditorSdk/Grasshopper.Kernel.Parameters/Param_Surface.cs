// Stand-in for the node editor's Surface parameter: holds surface values.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
  public class Param_Surface : GH_PersistentParam<GH_Surface>
  {
    public Param_Surface() : base("Surface", "Srf", "Contains a collection of surfaces", "Params", "Geometry") { }

    public override System.Guid ComponentGuid => new System.Guid("00000000-0000-4000-8000-000000000125");
  }
}
