// Stand-in for the node editor's Colour parameter: holds colour values.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
  public class Param_Colour : GH_PersistentParam<GH_Colour>
  {
    public Param_Colour() : base("Colour", "Col", "Contains a collection of colour values", "Params", "Primitive") { }

    public override System.Guid ComponentGuid => new System.Guid("00000000-0000-4000-8000-000000000014");
  }
}
