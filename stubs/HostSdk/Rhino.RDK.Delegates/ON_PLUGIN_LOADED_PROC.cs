// Stand-in for the host SDK's ON_PLUGIN_LOADED_PROC: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.RDK.Delegates
{
  public delegate void ON_PLUGIN_LOADED_PROC(int serial, Guid uuidPlugIn);
}
