// Stand-in for the host SDK's host facts: this host runs under Mono on Linux, not macOS.
namespace Rhino.Runtime
{
  public static class HostUtils
  {
    public static bool RunningOnOSX => false;

    public static bool RunningOnWindows => false;

    static readonly System.Collections.Generic.Dictionary<string, System.EventHandler<NamedParametersEventArgs>> g_namedCallbacks =
      new System.Collections.Generic.Dictionary<string, System.EventHandler<NamedParametersEventArgs>>();

    public static void RegisterNamedCallback(string name, System.EventHandler<NamedParametersEventArgs> callback) => g_namedCallbacks[name] = callback;

    public static void RemoveNamedCallback(string name) => g_namedCallbacks.Remove(name);
  }
}
