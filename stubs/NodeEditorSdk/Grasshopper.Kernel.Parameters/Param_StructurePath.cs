// Stand-in for the node editor SDK's branch path parameter.
using System;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
  public class Param_StructurePath : GH_PersistentParam<GH_StructurePath>
  {
    public Param_StructurePath() : base("Path", "Path", "Contains a collection of branch path values", "Params", "Primitive") { }

    public override Guid ComponentGuid => new Guid("fb9cff49-ef6d-4a2d-854a-0eecc5b99ef5");
  }
}
