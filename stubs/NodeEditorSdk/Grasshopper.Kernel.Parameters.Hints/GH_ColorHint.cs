// Stand-in for the node editor SDK's type hint for colour: a script input's type name and its cast.
using System;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Parameters.Hints
{
  public class GH_ColorHint : IGH_TypeHint
  {
    public Guid HintID => new Guid("5b6ae424-a99c-55f2-adeb-3741a8aaf8ec");

    public string TypeName => "Color";

    public bool Cast(object data, out object target)
    {
      if (GH_Convert.ToColor(data, out System.Drawing.Color value, GH_Conversion.Both)) { target = value; return true; }
      target = null;
      return false;
    }
  }
}
