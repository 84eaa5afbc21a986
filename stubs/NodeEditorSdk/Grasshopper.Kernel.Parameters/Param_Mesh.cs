// Stand-in for the node editor's Mesh parameter: holds mesh values.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
  public class Param_Mesh : GH_PersistentParam<GH_Mesh>
  {
    public Param_Mesh() : base("Mesh", "Mesh", "Contains a collection of polygon meshes", "Params", "Geometry") { }

    public override System.Guid ComponentGuid => new System.Guid("00000000-0000-4000-8000-000000000123");
  }
}
