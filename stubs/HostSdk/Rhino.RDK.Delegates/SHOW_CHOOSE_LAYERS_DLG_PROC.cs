// Stand-in for the host SDK's SHOW_CHOOSE_LAYERS_DLG_PROC: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate int SHOW_CHOOSE_LAYERS_DLG_PROC(int serial, uint doc_serial, Guid instance_uuid);
}
