// Stand-in for the node editor's Rectangle parameter: holds rectangle values.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
  public class Param_Rectangle : GH_PersistentParam<GH_Rectangle>
  {
    public Param_Rectangle() : base("Rectangle", "Rec", "Contains a collection of rectangles", "Params", "Geometry") { }

    public override System.Guid ComponentGuid => new System.Guid("00000000-0000-4000-8000-000000000122");
  }
}
