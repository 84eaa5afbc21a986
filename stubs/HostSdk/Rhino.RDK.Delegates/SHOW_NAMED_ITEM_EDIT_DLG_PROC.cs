// Stand-in for the host SDK's SHOW_NAMED_ITEM_EDIT_DLG_PROC: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate int SHOW_NAMED_ITEM_EDIT_DLG_PROC(int serial, IntPtr wszCaption, IntPtr wszPrompt, IntPtr sFilenameInOut);
}
