// Stand-in for the node editor's Line parameter: holds line values.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
  public class Param_Line : GH_PersistentParam<GH_Line>
  {
    public Param_Line() : base("Line", "Ln", "Contains a collection of line values", "Params", "Primitive") { }

    public override System.Guid ComponentGuid => new System.Guid("00000000-0000-4000-8000-000000000011");
  }
}
