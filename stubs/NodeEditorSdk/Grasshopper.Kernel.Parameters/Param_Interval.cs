// Stand-in for the node editor's Domain parameter: holds interval values.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
  public class Param_Interval : GH_PersistentParam<GH_Interval>
  {
    public Param_Interval() : base("Domain", "Dom", "Contains a collection of interval values", "Params", "Primitive") { }

    public override System.Guid ComponentGuid => new System.Guid("00000000-0000-4000-8000-000000000013");
  }
}
