// Stand-in for the host SDK's ParamIterator: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render.DataSources
{
  public class ParamIterator
  {
    public void DeleteThis() { }
    public bool Next(ref string paramName, Rhino.Render.Variant value) => default;
  }
}
