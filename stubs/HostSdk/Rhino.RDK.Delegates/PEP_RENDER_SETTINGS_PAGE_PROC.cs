// Stand-in for the host SDK's PEP_RENDER_SETTINGS_PAGE_PROC: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate int PEP_RENDER_SETTINGS_PAGE_PROC(int serial, uint doc_serial, IntPtr pHost);
}
