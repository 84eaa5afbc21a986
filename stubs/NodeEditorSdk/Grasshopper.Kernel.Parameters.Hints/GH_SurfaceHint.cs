// Stand-in for the node editor SDK's type hint for surface: a script input's type name and its cast.
using System;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Parameters.Hints
{
  public class GH_SurfaceHint : IGH_TypeHint
  {
    public Guid HintID => new Guid("ff5ff505-edb6-5008-9499-42651b8179d2");

    public string TypeName => "Surface";

    public bool Cast(object data, out object target)
    {
      if (data is Surface) { target = data; return true; }
      target = null;
      return false;
    }
  }
}
