// Stand-in for the node editor's Brep parameter: holds brep values.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
  public class Param_Brep : GH_PersistentParam<GH_Brep>
  {
    public Param_Brep() : base("Brep", "Brep", "Contains a collection of breps", "Params", "Geometry") { }

    public override System.Guid ComponentGuid => new System.Guid("00000000-0000-4000-8000-000000000124");
  }
}
