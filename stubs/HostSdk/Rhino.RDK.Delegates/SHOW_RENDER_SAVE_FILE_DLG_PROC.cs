// Stand-in for the host SDK's SHOW_RENDER_SAVE_FILE_DLG_PROC: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate int SHOW_RENDER_SAVE_FILE_DLG_PROC(int serial, IntPtr sFilenameInOut, ref int iAlphaOut, Guid uuidRenderEngine);
}
