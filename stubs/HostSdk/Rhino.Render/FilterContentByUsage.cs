// Stand-in for the host SDK's FilterContentByUsage: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public enum FilterContentByUsage
  {
    CurrentlyInUse,
    used_by_selected_object,
    used,
    not_used,
    no_filter,
    None,
  }
}
