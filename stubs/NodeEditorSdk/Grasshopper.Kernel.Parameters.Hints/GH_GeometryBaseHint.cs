// Stand-in for the node editor SDK's type hint for any geometry: a script input's type name and its cast.
using System;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Parameters.Hints
{
  public class GH_GeometryBaseHint : IGH_TypeHint
  {
    public Guid HintID => new Guid("5e9f0d79-786d-5735-8ace-3c2a7e35d2fa");

    public string TypeName => "GeometryBase";

    public bool Cast(object data, out object target)
    {
      if (data is GeometryBase) { target = data; return true; }
      target = null;
      return false;
    }
  }
}
