// Stand-in for the host SDK's CONTENT_EDITOR_TAB_ID_PROC: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate Guid CONTENT_EDITOR_TAB_ID_PROC(int serial, int k);
}
