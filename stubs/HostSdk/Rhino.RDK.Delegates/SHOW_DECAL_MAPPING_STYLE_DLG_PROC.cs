// Stand-in for the host SDK's SHOW_DECAL_MAPPING_STYLE_DLG_PROC: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate int SHOW_DECAL_MAPPING_STYLE_DLG_PROC(int serial, ref int mapping, ref int projection, ref int bMapToInside, ref int kind, ref Guid content_type);
}
