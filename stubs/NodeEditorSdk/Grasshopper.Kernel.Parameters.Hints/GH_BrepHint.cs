// Stand-in for the node editor SDK's type hint for brep: a script input's type name and its cast.
using System;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Parameters.Hints
{
  public class GH_BrepHint : IGH_TypeHint
  {
    public Guid HintID => new Guid("1117ee44-a494-5938-bcb9-931651e1cefa");

    public string TypeName => "Brep";

    public bool Cast(object data, out object target)
    {
      Brep value = null;
      if (GH_Convert.ToBrep(data, ref value, GH_Conversion.Both)) { target = value; return true; }
      target = null;
      return false;
    }
  }
}
