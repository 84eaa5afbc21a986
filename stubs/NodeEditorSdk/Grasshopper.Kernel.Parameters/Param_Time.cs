// Stand-in for the node editor SDK's time parameter.
using System;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
  public class Param_Time : GH_PersistentParam<GH_Time>
  {
    public Param_Time() : base("Time", "Time", "Contains a collection of time values", "Params", "Primitive") { }

    public override Guid ComponentGuid => new Guid("dc720f73-3bef-409d-8a87-a2b83bbf34fa");
  }
}
