// Stand-in for the node editor's Box parameter: holds box values.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
  public class Param_Box : GH_PersistentParam<GH_Box>
  {
    public Param_Box() : base("Box", "Box", "Contains a collection of boxes", "Params", "Geometry") { }

    public override System.Guid ComponentGuid => new System.Guid("00000000-0000-4000-8000-000000000121");
  }
}
