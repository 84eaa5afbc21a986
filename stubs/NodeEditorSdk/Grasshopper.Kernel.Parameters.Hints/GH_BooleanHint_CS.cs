// Stand-in for the node editor SDK's type hint for C# bool: a script input's type name and its cast.
using System;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Parameters.Hints
{
  public class GH_BooleanHint_CS : IGH_TypeHint
  {
    public Guid HintID => new Guid("348e5c1e-4ebe-5969-aadd-6642a1c5ac9b");

    public string TypeName => "bool";

    public bool Cast(object data, out object target)
    {
      if (GH_Convert.ToBoolean(data, out bool value, GH_Conversion.Both)) { target = value; return true; }
      target = null;
      return false;
    }
  }
}
