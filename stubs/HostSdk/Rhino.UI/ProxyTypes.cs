// Stand-in for the host SDK's ProxyTypes: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI
{
  public static class ProxyTypes
  {
    public static object ContentAsType { get; set; }
    public static object Instance { get; set; }
    public static object MaterialChildSlotProxy { get; set; }

    public static object ArrayInstance { get; set; }
  }
}
