// Stand-in for the host SDK's SHOW_NAMED_VIEW_PROPERTIES_DLG: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate int SHOW_NAMED_VIEW_PROPERTIES_DLG(int serial, uint doc_serial, IntPtr view);
}
