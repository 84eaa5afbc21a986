// Stand-in for the node editor SDK's type hint for vector: a script input's type name and its cast.
using System;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Parameters.Hints
{
  public class GH_Vector3dHint : IGH_TypeHint
  {
    public Guid HintID => new Guid("757f3e8d-5311-5615-ab27-e5e9440cef44");

    public string TypeName => "Vector3d";

    public bool Cast(object data, out object target)
    {
      var value = Vector3d.Zero;
      if (GH_Convert.ToVector3d(data, ref value, GH_Conversion.Both)) { target = value; return true; }
      target = null;
      return false;
    }
  }
}
