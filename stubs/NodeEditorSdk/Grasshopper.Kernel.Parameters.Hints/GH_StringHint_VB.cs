// Stand-in for the node editor SDK's type hint for VB String: a script input's type name and its cast.
using System;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Parameters.Hints
{
  public class GH_StringHint_VB : IGH_TypeHint
  {
    public Guid HintID => new Guid("3daa9a57-03e2-5299-b736-5d2258ed8c15");

    public string TypeName => "String";

    public bool Cast(object data, out object target)
    {
      if (GH_Convert.ToString(data, out string value, GH_Conversion.Both)) { target = value; return true; }
      target = null;
      return false;
    }
  }
}
