// Stand-in for the node editor SDK's SubD parameter.
using System;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
  public class Param_SubD : GH_PersistentParam<GH_SubD>
  {
    public Param_SubD() : base("SubD", "SubD", "Contains a collection of SubDs", "Params", "Geometry") { }

    public override Guid ComponentGuid => new Guid("710d7503-5c22-4dcc-ade9-37be91e38cda");
  }
}
