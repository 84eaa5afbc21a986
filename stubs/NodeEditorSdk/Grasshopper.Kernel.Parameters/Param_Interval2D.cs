// Stand-in for the node editor SDK's two-dimensional domain parameter.
using System;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
  public class Param_Interval2D : GH_PersistentParam<GH_Interval2D>
  {
    public Param_Interval2D() : base("Domain²", "Dom²", "Contains a collection of two-dimensional domain values", "Params", "Primitive") { }

    public override Guid ComponentGuid => new Guid("df4656e0-318e-498c-a93a-e0355eb342ed");
  }
}
