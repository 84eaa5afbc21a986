// Stand-in for the host SDK's SHOW_TT_MAPPING_MESH_EDITOR_DOCKBAR: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate void SHOW_TT_MAPPING_MESH_EDITOR_DOCKBAR(int serial, int bShow, uint doc_serial);
}
