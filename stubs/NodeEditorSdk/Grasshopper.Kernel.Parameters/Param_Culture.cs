// Stand-in for the node editor SDK's culture parameter.
using System;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
  public class Param_Culture : GH_PersistentParam<GH_Culture>
  {
    public Param_Culture() : base("Culture", "Cult", "Contains a collection of culture values", "Params", "Primitive") { }

    public override Guid ComponentGuid => new Guid("04381ed8-2bbc-42de-843e-32cec353c8b3");
  }
}
