// Stand-in for the host SDK's TagCommandType: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI
{
  public enum TagCommandType
  {
    Search,
    Edit,
    Remove,
    Add,
  }
}
