// Stand-in for the host SDK's UI host hooks: there is no main window here, so it is never activated.
using System;

namespace Rhino.UI.Runtime
{
  public static class HostUtils
  {
    public static event Action<bool> WindowsRhinoActivated;
  }
}
