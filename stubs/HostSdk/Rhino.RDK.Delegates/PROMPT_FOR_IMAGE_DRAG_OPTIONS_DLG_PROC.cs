// Stand-in for the host SDK's PROMPT_FOR_IMAGE_DRAG_OPTIONS_DLG_PROC: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate int PROMPT_FOR_IMAGE_DRAG_OPTIONS_DLG_PROC(int serial, ref int choice, int bMultipleFiles, int bIsLDRBitmap);
}
