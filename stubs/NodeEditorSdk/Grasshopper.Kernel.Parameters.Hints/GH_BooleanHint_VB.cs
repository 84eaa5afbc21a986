// Stand-in for the node editor SDK's type hint for VB Boolean: a script input's type name and its cast.
using System;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Parameters.Hints
{
  public class GH_BooleanHint_VB : IGH_TypeHint
  {
    public Guid HintID => new Guid("27a25d5a-5f76-54fe-90bb-b07065a658a8");

    public string TypeName => "Boolean";

    public bool Cast(object data, out object target)
    {
      if (GH_Convert.ToBoolean(data, out bool value, GH_Conversion.Both)) { target = value; return true; }
      target = null;
      return false;
    }
  }
}
