// Stand-in for the host SDK's SHOW_SMART_MERGE_NAME_COLLISION_DLG_PROC: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate void SHOW_SMART_MERGE_NAME_COLLISION_DLG_PROC(int serial, int is_paste, IntPtr contents, ref int choice, ref int option);
}
