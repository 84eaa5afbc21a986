// Stand-in for the host SDK's ADD_SEPARATOR_PROC: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate void ADD_SEPARATOR_PROC(int serial);
}
