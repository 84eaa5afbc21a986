// Stand-in for the node editor SDK's type hint for VB Integer: a script input's type name and its cast.
using System;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Parameters.Hints
{
  public class GH_IntegerHint_VB : IGH_TypeHint
  {
    public Guid HintID => new Guid("984abfa9-f842-5534-b5bd-f163016b691c");

    public string TypeName => "Integer";

    public bool Cast(object data, out object target)
    {
      if (GH_Convert.ToInt32(data, out int value, GH_Conversion.Both)) { target = value; return true; }
      target = null;
      return false;
    }
  }
}
