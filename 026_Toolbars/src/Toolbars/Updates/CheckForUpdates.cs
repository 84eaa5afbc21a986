/*
 * Reads and writes per-user update preferences in the registry, asks a local update service
 * whether a newer installer exists, and launches that installer. GetUpdateStatus builds a
 * version-and-edition record, registers it with the service over a client channel, queries status
 * and stores the returned installer path in RhinoInstallerPath. InstallUpdates reads that path, so
 * it does nothing unless a status call has stored a path to an existing file. Each preference
 * setter deletes its registry value when given the default, and each getter falls back to the
 * default when the key or value is missing. ManualCheckForUpdates instead opens an update web page
 * built from the same record.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceModel;

using TelteRaUpdateClient;

using Microsoft.Win32;

using Rhino;
using Rhino.Runtime;
using Rhino.UI;
using ApplicationSettings = Rhino.ApplicationSettings;

namespace Toolbars.Updates
{
  static class CheckForUpdates
  {
    const bool DefaultUpdateEnabled = true;
    const bool DefaultDailyBuildsEnabled = false;
    static readonly StabilityLevel DefaultStabilityLevel = StabilityLevel.Commercial;

    /*
     * properites to work with other parts of Rhino UI
     */
    public static bool IsUpdateAvailable
    {
      // Any failure inside GetUpdateStatus yields null, which is reported here as no update.
      get
      {
        if (UseNewUpdateSystem)
        {
          ProductUpdateStatus status = GetUpdateStatus();
          if (status != null)
            return status.IsUpdateAvailable;
        }
        return false;
      }
    }

    /*
     * Method to spawn Windows Installer
     */
    public static void InstallUpdates()
    {
      // An empty or no longer existing path skips the install, leaving only a trace line.
      if( string.IsNullOrEmpty(RhinoInstallerPath)){
        DebugTrace("Install skipped because SplashData.Instance.RhinoInstallerPath is empty");
        return;
      }
      if( !File.Exists(RhinoInstallerPath) ){
        DebugTrace(string.Format("Install skipped because '{0}' does not exist.", RhinoInstallerPath));
        return;
      }
      // The extension picks the launcher: a .msi goes to msiexec with /i and the reduced /qb UI, a
      // .exe is started directly, and any other extension launches nothing. The comparison is
      // lower-cased, so Setup.MSI also matches.
      if( RhinoInstallerPath.ToLowerInvariant().EndsWith(".msi")){
        // Command line values:
        // /quiet means don't display any UI
        // /i  means Install
        // /x  means Uninstall
        // /qb is just a smaller UI
        // /norestart will not force a reboot at the end
        // /promptrestart will prompt the user for reboot at the end if necessary
        // /passive shows a progress bar, but no UI

        string options = string.Format("/i \"{0}\" /qb MIROZO_REQUIRE_DOTNET4_FULL=0", RhinoInstallerPath);

        DebugTrace(string.Format("Launching installer: {0} {1}", "msiexec.exe", options));

        Process.Start("msiexec.exe", options);
      }
      else if (RhinoInstallerPath.ToLowerInvariant().EndsWith(".exe"))
      {
        string options = "/passiveexceptrestart";

        DebugTrace(string.Format("Launching installer: {0} {1}", RhinoInstallerPath, options));

        Process.Start(RhinoInstallerPath, options);
      }
    }

    /*
     * Registry methods and properties
     */
    static string TelteRaUpdateRegistryKey
    {
      get
      {
        // The key is scoped by the running major version, so settings for different major versions
        // stay apart.
        return String.Format( @"Software\TelteRa\TelteRaUpdate\{0}", RhinoApp.Version.Major);
      }
    }

    public static bool UseNewUpdateSystem
    {
      get
      {
        using (RegistryKey updateKey = Registry.CurrentUser.OpenSubKey(TelteRaUpdateRegistryKey, false))
        {
          if (updateKey == null)
            return DefaultUpdateEnabled;

          string value = (string)updateKey.GetValue("Enabled");
          if (string.IsNullOrEmpty(value))
            return DefaultUpdateEnabled;

          // Only the first character decides: "Yes", "true", "True" and "1" count as on, anything
          // else as off. The setter writes bool.ToString(), "True" or "False", which reads back
          // correctly.
          var valueLower = value.ToLowerInvariant()[0];
          if ('y' == valueLower || 't' == valueLower || '1' == valueLower)
            return true;
          return false;
        }
      }
      set
      {
        using (RegistryKey updateKey = Registry.CurrentUser.CreateSubKey(TelteRaUpdateRegistryKey))
        {
          if (updateKey == null)
            return;

          // Errors are swallowed because DeleteValue throws when the value is absent.
          try { updateKey.DeleteValue("UseV5"); } catch { }

          // Writing the default deletes the value, so later reads fall back to
          // DefaultUpdateEnabled.
          if( value == DefaultUpdateEnabled)
          {
            try { updateKey.DeleteValue("Enabled"); }
            catch { }
          }
          else
            updateKey.SetValue("Enabled", value.ToString()); 
        }
      }
    }

    public static bool DailyBuildsEnabled
    {
      get
      {
        using (RegistryKey updateKey = Registry.CurrentUser.OpenSubKey(TelteRaUpdateRegistryKey, false))
        {
          if (updateKey == null)
            return DefaultDailyBuildsEnabled;

          // Parsed like Enabled: a first character of y, t or 1 means on.
          string value = (string)updateKey.GetValue("EnableDailyBuilds");
          if (string.IsNullOrEmpty(value))
            return DefaultDailyBuildsEnabled;

          var valueLower = value.ToLowerInvariant()[0];
          if ('y' == valueLower || 't' == valueLower || '1' == valueLower)
            return true;
          return false;
        }
      }
      set
      {
        using (RegistryKey updateKey = Registry.CurrentUser.CreateSubKey(TelteRaUpdateRegistryKey))
        {
          if (updateKey == null)
            return;

          if( value == DefaultDailyBuildsEnabled)
          {
            // The false argument stops DeleteValue from throwing when the value is missing.
            updateKey.DeleteValue("EnableDailyBuilds", false);
          }
          else
            updateKey.SetValue("EnableDailyBuilds", value.ToString()); 
        }
      }
    }

    /*
     * StabilityLevel Enum and methods
     */
    public static StabilityLevel MinimumStabilityLevel
    {
      get
      {
        using (RegistryKey updateKey = Registry.CurrentUser.OpenSubKey(TelteRaUpdateRegistryKey, false))
        {
          if (updateKey == null)
            return DefaultStabilityLevel;

          string value = (string)updateKey.GetValue("StabilityLevel");
          if (string.IsNullOrEmpty(value))
            return DefaultStabilityLevel;

          // Spaces are removed so a stored name written with spaces still matches an enum member
          // name; this Enum.TryParse overload is case-sensitive.
          value = value.Replace(" ", "");

          StabilityLevel stability = DefaultStabilityLevel;
          if (Enum.TryParse(value, out stability))
          {
            // A stored Daily level is honoured only while daily builds are enabled; otherwise the
            // default Commercial level is returned.
            if (StabilityLevel.Daily == stability && !DailyBuildsEnabled)
              return DefaultStabilityLevel;
            return stability;
          }

          return DefaultStabilityLevel;
        }
      }
      set
      {
        using (RegistryKey updateKey = Registry.CurrentUser.CreateSubKey(TelteRaUpdateRegistryKey))
        {
          // The value is checked first because DeleteValue without a false argument throws when it
          // is absent.
          if (value == DefaultStabilityLevel)
          {
            if (updateKey.GetValue("StabilityLevel")!=null)
              updateKey.DeleteValue("StabilityLevel");
          }
          else
          {
            updateKey.SetValue("StabilityLevel", value.ToString());
          }
        }
      }
    }

    private class RhinoVersionAndEdition
    {
      public Guid ID;
      public Platform Platform;
      public Edition Edition;
      public CultureInfo Locale;
      public Version Version;
      public StabilityLevel StabilityLevel;
    }

    /*
     * CheckForUpdatesCommand Call
     */
    public static void ManualCheckForUpdates()
    {
      var versionAndEdition = GetRhinoVersionAndEdition();
      if (versionAndEdition == null)
        return;

      // Segments are ID, edition, platform, locale, stability and version in that order; the whole
      // string is then lower-cased, so the GUID and names such as Win64 appear in lower case.
      string uriString = string.Format(
        "https://updates.vendor.example/updates/{0}/{1}/{2}/{3}/{4}/{5}",
        versionAndEdition.ID,
        versionAndEdition.Edition.ToString(),
        versionAndEdition.Platform.ToString(),
        versionAndEdition.Locale,
        versionAndEdition.StabilityLevel.ToString(),
        versionAndEdition.Version);
      uriString = uriString.ToLower(); 

      try
      {
        // A Win32Exception from launching the address is shown to the user and reported instead of
        // propagating.
        System.Diagnostics.Process.Start(uriString);
      }
      catch (System.ComponentModel.Win32Exception launchException)
      {
        Dialogs.ShowMessage(
          Localization.LocalizeString("Unable check for updates due to the following error:\n\n", 119) + launchException.Message,
          Localization.LocalizeString("Manual Check For Updates Error", 120),
          ShowMessageButton.OK,
          ShowMessageIcon.Information
        );
        HostUtils.ExceptionReport(launchException);
      }
    }

    /*
     * GetRhinoVersionAndEdition()
     */
    private static RhinoVersionAndEdition GetRhinoVersionAndEdition()
    {
      var info = new RhinoVersionAndEdition();

      info.ID = RhinoApp.CurrentRhinoId;
      // Platform follows the bitness of the current process, not of the operating system.
      info.Platform = Environment.Is64BitProcess ? Platform.Win64 : Platform.Win32;
      info.Edition = Edition.Invalid;
      info.Version = RhinoVersion;
      info.Edition = Edition.Commercial;

      if (info.Edition == Edition.Invalid)
      {
        DebugTrace("IsUpdateAvaliableEx returning false; Edition == " + info.Edition.ToString());
        return null;
      }

      try
      {
        // An unknown language identifier raises CultureNotFoundException, and the fixed identifier
        // 1033 is used instead.
        info.Locale = new CultureInfo(ApplicationSettings.AppearanceSettings.LanguageIdentifier);
      }
      catch (CultureNotFoundException)
      {
        info.Locale = new CultureInfo(1033);
      }

      // Reading MinimumStabilityLevel here also applies the rule that Daily falls back to the
      // default when daily builds are off.
      info.StabilityLevel = CheckForUpdates.MinimumStabilityLevel;

      return info;
    }

    /*
     * GetUpdateStatus()
     */
    public static ProductUpdateStatus GetUpdateStatus()
    {
      var info = GetRhinoVersionAndEdition();
      if (info == null)
        return null;

      // Send update information to the Update Service. The service will return
      // status information.
      try
      {
        // The channel is disposed on every path out of this block, including the early null return
        // and exceptions.
        using(ClientChannel channel = new ClientChannel())
        {
          DebugTrace("IsUpdateAvaliableEx() Connecting to TelteRaUpdate service.");
          channel.Create("localhost");
          DebugTrace("IsUpdateAvaliableEx() calling channel.RegisterProduct()");
          // Registration comes before the status query, and both pass the same caller and product
          // values.
          channel.RegisterProduct(CallerId.ForCurrentUser(), info.ID, info.Version,
            info.Platform, info.Edition, info.Locale, info.StabilityLevel);

          DebugTrace("IsUpdateAvaliableEx() calling channel.GetUpdateStatus()");
          ProductUpdateStatus result = channel.GetUpdateStatus(CallerId.ForCurrentUser(), info.ID, info.Version,
            info.Platform, info.Edition, info.Locale, info.StabilityLevel);

          if (result == null)
            return null;

          DebugTrace("IsUpdateAvaliableEx() setting RhinoInstallerPath to " + result.InstallerPath);
          // Each successful status call overwrites the stored path, even with an empty one, which
          // InstallUpdates then skips.
          RhinoInstallerPath = result.InstallerPath;

          DebugTrace(String.Format("IsUpdateAvaliableEx() received data: {0}", result.ToString()));
          DebugTrace(String.Format("IsUpdateAvaliableEx() returning {0}.", result.IsUpdateAvailable.ToString()));
          return result;
        }
      }
      catch (EndpointNotFoundException)
      {
        // Returns null instead of throwing, so callers such as IsUpdateAvailable treat any failure
        // as no update.
        DebugTrace("IsUpdateAvailableEx() caught a EndpointNotFoundException which means the update service is not running:");
        return null;
      }
      catch (Exception ex)
      {
        DebugTrace("IsUpdateAvailableEx() threw following exception:");
        // Any other failure is reported through the host and also ends in null.
        HostUtils.ExceptionReport(ex);
        return null;
      }
    }

    /*
     * Helper methods for Update-Rhino-Process
     */
    private static String RhinoInstallerPath { get; set; }

    public static int CountRunningRhinoProcesses()
    {
      int result = 0;
      // A process counts only if it is named Rhino and its main window title contains this text; a
      // process without a main window has an empty title and is not counted.
      string title = String.Format("Rhinoceros {0}", 6);
      var processes = Process.GetProcessesByName("Rhino");
      foreach (var p in processes)
      {
        if (p.MainWindowTitle.Contains(title))
          result++;
      }
      return result;
    }

    private static System.Version RhinoVersion
    {
      get
      {
        // The version comes from the file version of the process's first loaded module, not from
        // RhinoApp.Version.
        System.Diagnostics.FileVersionInfo info = System.Diagnostics.Process.GetCurrentProcess().Modules[0].FileVersionInfo;
        if (info == null || info.FileVersion == null)
          return null;
        // Built from the four numeric parts, so any text in the version string beyond the numbers
        // is dropped.
        return new System.Version(info.FileMajorPart, info.FileMinorPart, info.FileBuildPart, info.FilePrivatePart);
      }
    }

    private static void DebugTrace(string line)
    {
      // Output goes to the configured trace listeners, such as an attached debugger's output
      // window.
      System.Diagnostics.Trace.WriteLine(line);
    }
  }
}
