// Stand-in for the node editor SDK's type hint for Guid: a script input's type name and its cast.
using System;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Parameters.Hints
{
  public class GH_GuidHint : IGH_TypeHint
  {
    public Guid HintID => new Guid("dcb4bd47-ac5a-5f8b-af93-ab65a88907dc");

    public string TypeName => "Guid";

    public bool Cast(object data, out object target)
    {
      if (data is Guid) { target = data; return true; }
      target = null;
      return false;
    }
  }
}
