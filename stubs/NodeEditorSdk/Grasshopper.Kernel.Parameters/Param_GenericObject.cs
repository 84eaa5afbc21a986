// Stand-in for the node editor's Generic Data parameter: holds generic values.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
  public class Param_GenericObject : GH_PersistentParam<GH_ObjectWrapper>
  {
    public Param_GenericObject() : base("Generic Data", "Gen", "Contains a collection of generic values", "Params", "Primitive") { }

    public override System.Guid ComponentGuid => new System.Guid("00000000-0000-4000-8000-000000000015");
  }
}
