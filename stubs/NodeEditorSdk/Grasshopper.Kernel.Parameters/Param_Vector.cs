// Stand-in for the node editor's Vector parameter: holds vector values.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
  public class Param_Vector : GH_PersistentParam<GH_Vector>
  {
    public Param_Vector() : base("Vector", "Vec", "Contains a collection of vector values", "Params", "Primitive") { }

    public override System.Guid ComponentGuid => new System.Guid("00000000-0000-4000-8000-00000000000f");
  }
}
