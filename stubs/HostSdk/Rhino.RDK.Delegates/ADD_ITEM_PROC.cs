// Stand-in for the host SDK's ADD_ITEM_PROC: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate int ADD_ITEM_PROC(int serial, IntPtr wszCaption, ushort cmd, int bEnabled);
}
