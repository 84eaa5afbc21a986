// Stand-in for the node editor SDK's type hint for a separator line in the hint menu, no type: a script input's type name and its cast.
using System;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Parameters.Hints
{
  public class GH_HintSeparator : IGH_TypeHint
  {
    public Guid HintID => new Guid("3105f3d2-dedf-5440-a253-59ec095660a9");

    public string TypeName => "";

    public bool Cast(object data, out object target)
    {
      target = null;
      return false;
    }
  }
}
