// Stand-in for the node editor's Circle parameter: holds circle values.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
  public class Param_Circle : GH_PersistentParam<GH_Circle>
  {
    public Param_Circle() : base("Circle", "Circ", "Contains a collection of circle values", "Params", "Geometry") { }

    public override System.Guid ComponentGuid => new System.Guid("00000000-0000-4000-8000-000000000016");
  }
}
