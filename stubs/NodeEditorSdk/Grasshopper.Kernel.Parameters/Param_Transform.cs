// Stand-in for the node editor SDK's transform parameter.
using System;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
  public class Param_Transform : GH_PersistentParam<GH_Transform>
  {
    public Param_Transform() : base("Transform", "X", "Contains a collection of transformations", "Params", "Primitive") { }

    public override Guid ComponentGuid => new Guid("a0787ec5-72e3-4a54-b6a5-bf5bc7652111");
  }
}
