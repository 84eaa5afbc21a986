// Stand-in for the host SDK's RhinoDocObserverArgs: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino
{
  public class RhinoDocObserverArgs
  {
    public uint RuntimeSerialNumber { get; set; }
  }
}
