// Stand-in for the node editor SDK's type hint for date and time: a script input's type name and its cast.
using System;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Parameters.Hints
{
  public class GH_DateTimeHint : IGH_TypeHint
  {
    public Guid HintID => new Guid("09e4c494-e57c-5f70-8de9-e9389ca75bf4");

    public string TypeName => "DateTime";

    public bool Cast(object data, out object target)
    {
      if (data is DateTime) { target = data; return true; }
      target = null;
      return false;
    }
  }
}
