// Stand-in for the host SDK's CREATE_IN_PLACE_RENDER_VIEW_PROC: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate void CREATE_IN_PLACE_RENDER_VIEW_PROC(int serial, IntPtr pBackEnd, Guid session_id, uint doc_serial, int x, int y, int w, int h, IntPtr parent_wnd);
}
