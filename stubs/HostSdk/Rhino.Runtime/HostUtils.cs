// Stand-in for the host SDK's host facts: this host runs under Mono on Linux, not macOS.
namespace Rhino.Runtime
{
  public static class HostUtils
  {
    public static bool RunningOnOSX => false;

    public static bool RunningOnWindows => false;
  }
}
