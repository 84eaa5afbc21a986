// Stand-in for the node editor SDK's type hint for no type: the value as it comes: a script input's type name and its cast.
using System;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Parameters.Hints
{
  public class GH_NullHint : IGH_TypeHint
  {
    public Guid HintID => new Guid("2bead4af-6626-58d0-828a-0023b26c6f3a");

    public string TypeName => "object";

    public bool Cast(object data, out object target)
    {
      target = data;
      return true;
    }
  }
}
