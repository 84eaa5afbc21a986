// Stand-in for the host SDK's DynamicIconUsage: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI
{
  public enum DynamicIconUsage
  {
    ChildSlotControl,
    Listview,
    SubnodeControl,
    TreeControl,
  }
}
