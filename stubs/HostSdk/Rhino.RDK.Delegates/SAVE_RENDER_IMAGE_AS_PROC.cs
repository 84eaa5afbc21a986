// Stand-in for the host SDK's SAVE_RENDER_IMAGE_AS_PROC: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate int SAVE_RENDER_IMAGE_AS_PROC(int serialNumber, IntPtr pFileName, int bUseAlpha);
}
