// Stand-in for the host SDK's NEW_RENDER_SETTING_PAGE_PROC: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate IntPtr NEW_RENDER_SETTING_PAGE_PROC(int serial, uint doc_serial);
}
