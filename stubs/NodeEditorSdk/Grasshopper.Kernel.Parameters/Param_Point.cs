// Stand-in for the node editor's Point parameter: holds point values.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
  public class Param_Point : GH_PersistentParam<GH_Point>
  {
    public Param_Point() : base("Point", "Pt", "Contains a collection of point values", "Params", "Primitive") { }

    public override System.Guid ComponentGuid => new System.Guid("00000000-0000-4000-8000-00000000000e");
  }
}
