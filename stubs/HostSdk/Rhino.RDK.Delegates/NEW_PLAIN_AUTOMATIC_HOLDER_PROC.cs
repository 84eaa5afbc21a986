// Stand-in for the host SDK's NEW_PLAIN_AUTOMATIC_HOLDER_PROC: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate IntPtr NEW_PLAIN_AUTOMATIC_HOLDER_PROC(int serial);
}
