// Stand-in for the node editor SDK's type hint for arc: a script input's type name and its cast.
using System;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Parameters.Hints
{
  public class GH_ArcHint : IGH_TypeHint
  {
    public Guid HintID => new Guid("8b2e699b-43bc-55f1-8c68-dde4c687d35f");

    public string TypeName => "Arc";

    public bool Cast(object data, out object target)
    {
      if (GH_Convert.ToArc(data, out Arc value, GH_Conversion.Both)) { target = value; return true; }
      target = null;
      return false;
    }
  }
}
