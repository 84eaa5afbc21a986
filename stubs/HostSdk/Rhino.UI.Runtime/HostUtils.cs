// Stand-in for the host SDK's UI host hooks: there is no main window here, so it is never activated; the host facts
// that code inside Rhino.UI names as Runtime.HostUtils are Rhino.Runtime.HostUtils'.
using System;

namespace Rhino.UI.Runtime
{
  public static class HostUtils
  {
    public static event Action<bool> WindowsRhinoActivated;

    /// <summary>The host's exception report (Rhino.Runtime.HostUtils), as code inside Rhino.UI names it.</summary>
    public static void ExceptionReport(Exception ex) => Rhino.Runtime.HostUtils.ExceptionReport(ex);

    public static bool RunningInRhino => Rhino.Runtime.HostUtils.RunningInRhino;
  }
}
