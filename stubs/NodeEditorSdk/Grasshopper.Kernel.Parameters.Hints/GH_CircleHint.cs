// Stand-in for the node editor SDK's type hint for circle: a script input's type name and its cast.
using System;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Parameters.Hints
{
  public class GH_CircleHint : IGH_TypeHint
  {
    public Guid HintID => new Guid("5eec3693-a1d2-5cca-b883-d56bf45ba602");

    public string TypeName => "Circle";

    public bool Cast(object data, out object target)
    {
      if (GH_Convert.ToCircle(data, out Circle value, GH_Conversion.Both)) { target = value; return true; }
      target = null;
      return false;
    }
  }
}
