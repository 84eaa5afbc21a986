// Stand-in for the host SDK's NEW_AUTOMATIC_SECTION_PROC: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate IntPtr NEW_AUTOMATIC_SECTION_PROC(int serial, IntPtr pAutoUI, Guid uuidPlugIn, uint flags, int id, IntPtr wszLocalCaption, IntPtr wszEnglishCaption, IntPtr pHBH);
}
