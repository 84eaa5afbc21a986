// Stand-in for the node editor SDK's complex number parameter.
using System;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
  public class Param_Complex : GH_PersistentParam<GH_ComplexNumber>
  {
    public Param_Complex() : base("Complex", "Cmplx", "Contains a collection of complex number values", "Params", "Primitive") { }

    public override Guid ComponentGuid => new Guid("6328c7b8-106e-47ed-84d1-dfc502be2858");
  }
}
