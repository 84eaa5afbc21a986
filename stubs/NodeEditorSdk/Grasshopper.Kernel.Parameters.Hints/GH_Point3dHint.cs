// Stand-in for the node editor SDK's type hint for point: a script input's type name and its cast.
using System;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Parameters.Hints
{
  public class GH_Point3dHint : IGH_TypeHint
  {
    public Guid HintID => new Guid("1c5f74ef-4468-52b6-90a3-52e695a7051b");

    public string TypeName => "Point3d";

    public bool Cast(object data, out object target)
    {
      var value = Point3d.Unset;
      if (GH_Convert.ToPoint3d(data, ref value, GH_Conversion.Both)) { target = value; return true; }
      target = null;
      return false;
    }
  }
}
