// Stand-in for the host SDK's PEP_UI_ADD_SECTIONS_PROC: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate void PEP_UI_ADD_SECTIONS_PROC(int serial, IntPtr pPostEffectUI);
}
