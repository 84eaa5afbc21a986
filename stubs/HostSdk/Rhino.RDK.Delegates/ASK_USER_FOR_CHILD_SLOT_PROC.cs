// Stand-in for the host SDK's ASK_USER_FOR_CHILD_SLOT_PROC: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate int ASK_USER_FOR_CHILD_SLOT_PROC(int serial, IntPtr pChildSlotInfoArray, IntPtr pNewContent, IntPtr pOldContent, IntPtr pChildSlotNameOut);
}
