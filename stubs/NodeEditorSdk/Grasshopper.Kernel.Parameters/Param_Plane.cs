// Stand-in for the node editor's Plane parameter: holds plane values.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
  public class Param_Plane : GH_PersistentParam<GH_Plane>
  {
    public Param_Plane() : base("Plane", "Pln", "Contains a collection of plane values", "Params", "Primitive") { }

    public override System.Guid ComponentGuid => new System.Guid("00000000-0000-4000-8000-000000000010");
  }
}
