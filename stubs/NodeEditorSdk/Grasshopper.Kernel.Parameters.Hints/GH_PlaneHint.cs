// Stand-in for the node editor SDK's type hint for plane: a script input's type name and its cast.
using System;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Parameters.Hints
{
  public class GH_PlaneHint : IGH_TypeHint
  {
    public Guid HintID => new Guid("22f01624-4602-5040-ad00-d168f2e49324");

    public string TypeName => "Plane";

    public bool Cast(object data, out object target)
    {
      Plane value = Plane.WorldXY;
      if (GH_Convert.ToPlane(data, ref value, GH_Conversion.Both)) { target = value; return true; }
      target = null;
      return false;
    }
  }
}
