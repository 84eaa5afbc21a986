// Stand-in for the host SDK's UPDATE_TT_MAPPING_MESH_EDITOR_DOCKBAR: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate void UPDATE_TT_MAPPING_MESH_EDITOR_DOCKBAR(int serial, int hint, uint doc_serial);
}
