// Stand-in for the node editor SDK's type hint for VB Double: a script input's type name and its cast.
using System;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Parameters.Hints
{
  public class GH_DoubleHint_VB : IGH_TypeHint
  {
    public Guid HintID => new Guid("42496677-0032-54e3-9733-a80c428c48d5");

    public string TypeName => "Double";

    public bool Cast(object data, out object target)
    {
      if (GH_Convert.ToDouble(data, out double value, GH_Conversion.Both)) { target = value; return true; }
      target = null;
      return false;
    }
  }
}
