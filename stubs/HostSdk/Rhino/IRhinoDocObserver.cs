// Stand-in for the host SDK's IRhinoDocObserver: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino
{
  public interface IRhinoDocObserver
  {
  }
}
