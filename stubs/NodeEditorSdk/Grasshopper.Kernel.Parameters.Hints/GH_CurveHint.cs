// Stand-in for the node editor SDK's type hint for curve: a script input's type name and its cast.
using System;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Parameters.Hints
{
  public class GH_CurveHint : IGH_TypeHint
  {
    public Guid HintID => new Guid("938ba0be-ea5f-5be2-a433-f367baeb653b");

    public string TypeName => "Curve";

    public bool Cast(object data, out object target)
    {
      Curve value = null;
      if (GH_Convert.ToCurve(data, ref value, GH_Conversion.Both)) { target = value; return true; }
      target = null;
      return false;
    }
  }
}
