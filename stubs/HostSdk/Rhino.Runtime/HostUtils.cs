// Stand-in for the host SDK's host facts: this host runs under Mono on Linux, not macOS.
using System.Linq;

namespace Rhino.Runtime
{
  public static class HostUtils
  {
    public static bool RunningOnOSX => false;

    public static bool RunningOnWindows => false;

    public static bool RunningInMono => System.Type.GetType("Mono.Runtime") != null;

    /// <summary>This host has no dark mode.</summary>
    public static bool RunningInDarkMode => false;

    static readonly System.Collections.Generic.Dictionary<string, System.EventHandler<NamedParametersEventArgs>> g_namedCallbacks =
      new System.Collections.Generic.Dictionary<string, System.EventHandler<NamedParametersEventArgs>>();

    public static void RegisterNamedCallback(string name, System.EventHandler<NamedParametersEventArgs> callback) => g_namedCallbacks[name] = callback;

    /// <summary>Reports an exception on the command line, and to the handlers of OnExceptionReport.</summary>
    public static void ExceptionReport(System.Exception ex) => ExceptionReport(null, ex);

    public static void ExceptionReport(string source, System.Exception ex)
    {
      RhinoApp.WriteLine($"{(source == null ? "" : source + ": ")}{ex.GetType().FullName}: {ex.Message}");
      OnExceptionReport?.Invoke(source, ex);
    }

    public delegate void ExceptionReportDelegate(object source, System.Exception ex);

    /// <summary>Raised for each exception the host reports.</summary>
    public static event ExceptionReportDelegate OnExceptionReport;

    /// <summary>The name and version of the process the host runs in.</summary>
    public static void GetCurrentProcessInfo(out string processName, out System.Version processVersion)
    {
      processName = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
      processVersion = RhinoApp.Version;
    }

    /// <summary>The system's name as it gives it (os-release's PRETTY_NAME where there is one).</summary>
    public static string OperatingSystemProductName =>
      (System.IO.File.Exists("/etc/os-release") ? System.IO.File.ReadAllLines("/etc/os-release").FirstOrDefault(l => l.StartsWith("PRETTY_NAME="))?.Substring(12).Trim('"') : null)
      ?? System.Environment.OSVersion.VersionString;

    public static string OperatingSystemVersion => System.Environment.OSVersion.Version.ToString();

    /// <summary>Start-up timing marks go where debug strings go.</summary>
    public static void RecordInitInstanceTime(string description) => DebugString(description);

    /// <summary>Debug strings go nowhere unless HOST_TRACE is set.</summary>
    public static void DebugString(string msg)
    {
      if (System.Environment.GetEnvironmentVariable("HOST_TRACE") != null)
        RhinoApp.WriteLine(msg);
    }

    /// <summary>Registers a command made at run time under its English name, as the host registers command classes.</summary>
    public static bool RegisterDynamicCommand(PlugIns.PlugIn plugIn, Commands.Command command)
    {
      command.PlugIn = plugIn;
      Commands.Command.Registered[command.EnglishName] = command;
      return true;
    }

    /// <summary>Calls the callback registered under the name with the arguments; false when none is registered.</summary>
    public static bool ExecuteNamedCallback(string name, NamedParametersEventArgs args)
    {
      if (!g_namedCallbacks.TryGetValue(name, out var callback))
        return false;
      callback(null, args);
      return true;
    }

    public static void RemoveNamedCallback(string name) => g_namedCallbacks.Remove(name);

    /// <summary>A desktop host, not a server one.</summary>
    public static bool RunningOnServer => false;

    /// <summary>The platform's service of that type: this host's platform offers none.</summary>
    public static T GetPlatformService<T>() where T : class => null;

    /// <summary>Clears the floating-point unit's exception flags (after native drawing); managed code keeps none.</summary>
    public static void ClearFpuExceptionStatus() { }

    /// <summary>This computer's serial number: the machine id the system keeps (empty when it keeps none).</summary>
    public static string ComputerSerialNumber => System.IO.File.Exists("/etc/machine-id") ? System.IO.File.ReadAllText("/etc/machine-id").Trim() : "";

    /// <summary>This process is the host.</summary>
    public static bool RunningInRhino => true;

    public static string DeviceName => System.Environment.MachineName;

    /// <summary>Where packages are installed: HostData/Packages, or HostData/Packages (Debug) while the package manager's UseDebugFolder option is on.</summary>
    public static string AutoInstallPlugInFolder(bool currentUser) =>
      System.IO.Path.Combine(ApplicationSettings.FileSettings.GetDataFolder(currentUser), ApplicationSettings.PackageManagerSettings.UseDebugFolder ? "Packages (Debug)" : "Packages");

    /// <summary>The id of this device, made once and kept beside the host.</summary>
    public static System.Guid DeviceId => StoredId("deviceid.txt");

    /// <summary>"client": a desktop installation, not a server one.</summary>
    public static string OperatingSystemInstallationType => "client";

    /// <summary>A Guid kept in a file of the host's data folder, made the first time it is asked for.</summary>
    internal static System.Guid StoredId(string fileName)
    {
      var path = System.IO.Path.Combine(ApplicationSettings.FileSettings.GetDataFolder(false), fileName);
      if (System.IO.File.Exists(path) && System.Guid.TryParse(System.IO.File.ReadAllText(path), out var id))
        return id;
      id = System.Guid.NewGuid();
      System.IO.File.WriteAllText(path, id.ToString());
      return id;
    }
  }
}
