// Stand-in for the node editor's Text parameter: holds text values.
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
  public class Param_String : GH_PersistentParam<GH_String>
  {
    public Param_String() : base("Text", "Txt", "Contains a collection of text values", "Params", "Primitive") { }

    public override System.Guid ComponentGuid => new System.Guid("00000000-0000-4000-8000-00000000000d");
  }
}
