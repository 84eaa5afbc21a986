// Stand-in for the node editor SDK's type hint for C# string: a script input's type name and its cast.
using System;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Parameters.Hints
{
  public class GH_StringHint_CS : IGH_TypeHint
  {
    public Guid HintID => new Guid("f9d9d577-a6c4-5bb9-9bed-2b2ce9764b3f");

    public string TypeName => "string";

    public bool Cast(object data, out object target)
    {
      if (GH_Convert.ToString(data, out string value, GH_Conversion.Both)) { target = value; return true; }
      target = null;
      return false;
    }
  }
}
