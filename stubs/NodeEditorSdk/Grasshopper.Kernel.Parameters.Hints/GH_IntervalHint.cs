// Stand-in for the node editor SDK's type hint for interval: a script input's type name and its cast.
using System;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Parameters.Hints
{
  public class GH_IntervalHint : IGH_TypeHint
  {
    public Guid HintID => new Guid("1ccb98d4-809f-5130-913d-aee72bc450bf");

    public string TypeName => "Interval";

    public bool Cast(object data, out object target)
    {
      Interval value = Interval.Unset;
      if (GH_Convert.ToInterval(data, ref value, GH_Conversion.Both)) { target = value; return true; }
      target = null;
      return false;
    }
  }
}
