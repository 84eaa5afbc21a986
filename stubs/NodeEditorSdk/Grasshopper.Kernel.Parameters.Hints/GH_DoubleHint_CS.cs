// Stand-in for the node editor SDK's type hint for C# double: a script input's type name and its cast.
using System;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Parameters.Hints
{
  public class GH_DoubleHint_CS : IGH_TypeHint
  {
    public Guid HintID => new Guid("7b260634-6c37-5c23-aea1-c656b04cf59e");

    public string TypeName => "double";

    public bool Cast(object data, out object target)
    {
      if (GH_Convert.ToDouble(data, out double value, GH_Conversion.Both)) { target = value; return true; }
      target = null;
      return false;
    }
  }
}
