// Stand-in for the node editor SDK's type hint for C# int: a script input's type name and its cast.
using System;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Parameters.Hints
{
  public class GH_IntegerHint_CS : IGH_TypeHint
  {
    public Guid HintID => new Guid("21103cb5-cd4b-5c2e-92f5-fbc0f4d4d127");

    public string TypeName => "int";

    public bool Cast(object data, out object target)
    {
      if (GH_Convert.ToInt32(data, out int value, GH_Conversion.Both)) { target = value; return true; }
      target = null;
      return false;
    }
  }
}
