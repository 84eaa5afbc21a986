// Stand-in for the node editor SDK's type hint for rectangle: a script input's type name and its cast.
using System;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Parameters.Hints
{
  public class GH_Rectangle3dHint : IGH_TypeHint
  {
    public Guid HintID => new Guid("60daa923-7da3-5c4d-8ea6-af4bfcb69e67");

    public string TypeName => "Rectangle3d";

    public bool Cast(object data, out object target)
    {
      Rectangle3d value = Rectangle3d.Unset;
      if (GH_Convert.ToRectangle3d(data, ref value, GH_Conversion.Both)) { target = value; return true; }
      target = null;
      return false;
    }
  }
}
