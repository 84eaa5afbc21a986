// Stand-in for the host SDK's NEW_RENDER_FRAME_PROC: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate IntPtr NEW_RENDER_FRAME_PROC(int serial, IntPtr pSdkRender, IntPtr pBackEnd, IntPtr wszRenderer, int bCreateWindow, int bIsClone);
}
