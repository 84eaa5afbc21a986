// Stand-in for the node editor SDK's matrix parameter.
using System;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
  public class Param_Matrix : GH_PersistentParam<GH_Matrix>
  {
    public Param_Matrix() : base("Matrix", "Mat", "Contains a collection of matrix values", "Params", "Primitive") { }

    public override Guid ComponentGuid => new Guid("74574267-fcb3-4bb6-aed4-4ecc44bc3fbc");
  }
}
