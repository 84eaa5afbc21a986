// Stand-in for the node editor SDK's type hint for polyline: a script input's type name and its cast.
using System;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Parameters.Hints
{
  public class GH_PolylineHint : IGH_TypeHint
  {
    public Guid HintID => new Guid("8d1b4ae2-6cf4-5b7b-9bb1-dfd552293331");

    public string TypeName => "Polyline";

    public bool Cast(object data, out object target)
    {
      if (data is Polyline) { target = data; return true; }
      target = null;
      return false;
    }
  }
}
