// Stand-in for the node editor SDK's type hint for SubD: a script input's type name and its cast.
using System;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Parameters.Hints
{
  public class GH_SubDHint : IGH_TypeHint
  {
    public Guid HintID => new Guid("dcb279e0-50b4-58a3-bf1e-9bcebc59acff");

    public string TypeName => "SubD";

    public bool Cast(object data, out object target)
    {
      if (data is SubD) { target = data; return true; }
      target = null;
      return false;
    }
  }
}
