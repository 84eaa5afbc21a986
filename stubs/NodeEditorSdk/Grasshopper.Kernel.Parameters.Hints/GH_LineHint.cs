// Stand-in for the node editor SDK's type hint for line: a script input's type name and its cast.
using System;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Parameters.Hints
{
  public class GH_LineHint : IGH_TypeHint
  {
    public Guid HintID => new Guid("bfbaeacc-8bbb-5150-8150-480b1b32efb9");

    public string TypeName => "Line";

    public bool Cast(object data, out object target)
    {
      Line value = Line.Unset;
      if (GH_Convert.ToLine(data, ref value, GH_Conversion.Both)) { target = value; return true; }
      target = null;
      return false;
    }
  }
}
