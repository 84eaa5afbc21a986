// Stand-in for the node editor SDK's type hint for two-dimensional interval: a script input's type name and its cast.
using System;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Parameters.Hints
{
  public class GH_UVIntervalHint : IGH_TypeHint
  {
    public Guid HintID => new Guid("6ee255b4-2d65-52b9-ad42-9d5887d06af8");

    public string TypeName => "UVInterval";

    public bool Cast(object data, out object target)
    {
      if (data is UVInterval) { target = data; return true; }
      target = null;
      return false;
    }
  }
}
