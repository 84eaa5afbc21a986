// Stand-in for the host SDK's OPEN_NAMED_VIEW_ANIMATION_SETTINGS_DLG_PROC: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate int OPEN_NAMED_VIEW_ANIMATION_SETTINGS_DLG_PROC(int serial, ref int bAnimate, ref int bConstantSpeed, ref int frames, ref double unitsPerFrame, ref int delay);
}
