// Stand-in for the host SDK's FilterBy: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public enum FilterBy
  {
    any,
    notes,
    tags,
    name,
  }
}
