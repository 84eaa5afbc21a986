// Stand-in for the node editor SDK's type hint for mesh: a script input's type name and its cast.
using System;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Parameters.Hints
{
  public class GH_MeshHint : IGH_TypeHint
  {
    public Guid HintID => new Guid("c93ba700-13c3-5a3a-9ed8-8002aad6417c");

    public string TypeName => "Mesh";

    public bool Cast(object data, out object target)
    {
      Mesh value = null;
      if (GH_Convert.ToMesh(data, ref value, GH_Conversion.Both)) { target = value; return true; }
      target = null;
      return false;
    }
  }
}
