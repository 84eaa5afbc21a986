// Stand-in for the node editor SDK's type hint for complex number: a script input's type name and its cast.
using System;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Parameters.Hints
{
  public class GH_ComplexHint : IGH_TypeHint
  {
    public Guid HintID => new Guid("835c3b84-baf8-5d59-806f-42747f72c796");

    public string TypeName => "Complex";

    public bool Cast(object data, out object target)
    {
      if (data is Grasshopper.Kernel.Types.Complex) { target = data; return true; }
      target = null;
      return false;
    }
  }
}
