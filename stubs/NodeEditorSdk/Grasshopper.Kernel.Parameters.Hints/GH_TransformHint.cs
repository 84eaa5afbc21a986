// Stand-in for the node editor SDK's type hint for transform: a script input's type name and its cast.
using System;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Parameters.Hints
{
  public class GH_TransformHint : IGH_TypeHint
  {
    public Guid HintID => new Guid("0534b2cb-6da6-57f5-92d6-d6c3d499af1e");

    public string TypeName => "Transform";

    public bool Cast(object data, out object target)
    {
      if (data is Transform) { target = data; return true; }
      target = null;
      return false;
    }
  }
}
