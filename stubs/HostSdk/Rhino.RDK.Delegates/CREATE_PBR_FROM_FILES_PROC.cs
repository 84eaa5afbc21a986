// Stand-in for the host SDK's CREATE_PBR_FROM_FILES_PROC: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate IntPtr CREATE_PBR_FROM_FILES_PROC(int serial, uint doc_serial, IntPtr pFiles);
}
