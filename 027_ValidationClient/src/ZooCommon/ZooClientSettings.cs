namespace ZooCommon
{
  using System;
  using System.IO;
  using System.Linq;
  using System.Net;
  using Microsoft.Win32;
  using TelteRa.RhinoAccounts;

  /// <summary>
  /// Where the licence client keeps its files and which LAN licence server it asks. The server's
  /// name is the user's setting (HKEY_CURRENT_USER\Software\TelteRa\Zoo, value ServerName), or the
  /// one chosen in this session.
  /// </summary>
  public static class ZooClientSettings
  {
    const string ZooServerKey = @"Software\TelteRa\Zoo";
    const string ZooServerValue = "ServerName";
    static string g_server_name;

    public static string LocalHostName() => Environment.MachineName;

    public static ZooLicenseUser LocalLicenseUser()
    {
      return new ZooLicenseUser { UserName = Environment.UserName, ComputerName = LocalHostName() };
    }

    /// <summary>
    /// How often loaned licences are renewed with the server, in milliseconds.
    /// </summary>
    public static double UpdateInterval() => TimeSpan.FromMinutes(5).TotalMilliseconds;

    /// <summary>
    /// The shop's page for a product; the product id follows.
    /// </summary>
    public static string LicenseUrl() => "https://www.licensing.example/licenses/buy?productId=";

    public static string LicenseExtension() => "lic";

    public static string LicenseCheckoutExtension() => "lco";

    /// <summary>
    /// The user's licence folder, where the cloud store and avatar live too.
    /// </summary>
    public static string LicenseFolder() => LicenseFolder(true, false);

    /// <summary>
    /// The user's or this computer's licence folder, made when bCreate is set.
    /// </summary>
    public static string LicenseFolder(bool bUser, bool bCreate)
    {
      var folder = InternalRhinoAccountsManager.LicenseFolder();
      if (!bUser)
        folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), folder.Substring(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData).Length).TrimStart(Path.DirectorySeparatorChar));
      if (bCreate)
        Directory.CreateDirectory(folder);
      return folder;
    }

    public static string LicensePath(ZooLicenseHeader header, bool bUser, bool bCreate)
    {
      return Path.Combine(LicenseFolder(bUser, bCreate), header.ClientFileName() + "." + LicenseExtension());
    }

    public static string LicenseCheckoutPath(ZooLicenseHeader header)
    {
      return Path.Combine(LicenseFolder(true, true), header.ClientFileName() + "." + LicenseCheckoutExtension());
    }

    /// <summary>
    /// Makes the user's (bUser) or this computer's licence folder; false when it can't be made.
    /// </summary>
    public static bool ElevateAndCreateLicenseFolder(bool bUser)
    {
      try
      {
        return Directory.Exists(LicenseFolder(bUser, true));
      }
      catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
      {
        Log.Message("ElevateAndCreateLicenseFolder failed: ", e.Message);
        return false;
      }
    }

    /// <summary>
    /// The server saved in the user's setting; empty when none is.
    /// </summary>
    public static string DefaultHostName()
    {
      using (var key = Registry.CurrentUser.OpenSubKey(ZooServerKey))
        return key?.GetValue(ZooServerValue) as string ?? string.Empty;
    }

    public static void WriteZooServerKey(string hostName)
    {
      using (var key = Registry.CurrentUser.CreateSubKey(ZooServerKey))
        key.SetValue(ZooServerValue, hostName ?? string.Empty);
    }

    public static void RemoveZooServerKey()
    {
      using (var key = Registry.CurrentUser.OpenSubKey(ZooServerKey, true))
        key?.DeleteValue(ZooServerValue, false);
    }

    /// <summary>
    /// The server for this session; empty falls back to the saved one.
    /// </summary>
    public static void SetZooServerName(string hostName)
    {
      g_server_name = hostName;
    }

    /// <summary>
    /// The server to ask: this session's, else the saved one; null when there is none.
    /// </summary>
    public static string ChannelHostName()
    {
      var name = string.IsNullOrEmpty(g_server_name) ? DefaultHostName() : g_server_name;
      return string.IsNullOrEmpty(name) ? null : name;
    }

    public static string ChannelIpAddress()
    {
      var name = ChannelHostName();
      if (name == null)
        return null;
      try
      {
        return Dns.GetHostAddresses(name).FirstOrDefault()?.ToString();
      }
      catch (Exception e) when (e is System.Net.Sockets.SocketException || e is ArgumentException)
      {
        return null;
      }
    }

    /// <summary>
    /// The full name of a server as the name service knows it; null when it knows none.
    /// </summary>
    public static string LookupHostName(string hostName)
    {
      try
      {
        return Dns.GetHostEntry(hostName).HostName;
      }
      catch (Exception e) when (e is System.Net.Sockets.SocketException || e is ArgumentException)
      {
        return null;
      }
    }
  }
}
