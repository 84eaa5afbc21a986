// Stand-in for the node editor SDK's type hint for box: a script input's type name and its cast.
using System;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Parameters.Hints
{
  public class GH_BoxHint : IGH_TypeHint
  {
    public Guid HintID => new Guid("00739780-3089-5772-b5a1-3ef7cb6ce243");

    public string TypeName => "Box";

    public bool Cast(object data, out object target)
    {
      Box value = default(Box);
      if (GH_Convert.ToBox(data, ref value, GH_Conversion.Both)) { target = value; return true; }
      target = null;
      return false;
    }
  }
}
