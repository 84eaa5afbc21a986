// Stand-in for the node editor's Field parameter: holds field values.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
  public class Param_Field : GH_PersistentParam<GH_Field>
  {
    public Param_Field() : base("Field", "Field", "Contains a collection of vector fields", "Params", "Geometry") { }

    public override System.Guid ComponentGuid => new System.Guid("00000000-0000-4000-8000-000000000f1d");
  }
}
