// Stand-in for the host SDK's ParamBlock: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class ParamBlock
  {
    public enum UiHints
    {
      LatLong,
      SolarVector,
      Folder,
      Filename,
      Combo,
    }

    public Rhino.Render.Param GetParam(string paramName) => default;

    public Rhino.Render.DataSources.ParamIterator NewIterator() => default;
  }
}
