/// <summary>
/// Holds compile-time build constants: version parts, build timestamp fields, release and licensing
/// flags, a tracking identifier and three license GUIDs. It also provides a registry path derived
/// from the major version.
/// </summary>
internal static class RhinoBuildConstants
{
  public const string VERSION_STRING = "6.11.18317.13431";
  public const string MAJOR_MINOR_VERSION_STRING = "6.11";
  public const string MAJOR_VERSION_STRING = "6";
  public const int MAJOR_VERSION = 6;
  public const int MINOR_VERSION = 11;
  public const int YEAR = 2018;
  public const int MONTH = 11;
  public const int DAY_OF_MONTH = 13;
  public const int HOUR = 13;
  public const int MINUTE = 43;
  public const bool PRE_RELEASE = false;
  public const bool USE_COMMERCIAL_LICENSE = true;
  public const string GoogleAnalyticsRhinoTrackingID = "YOUR_TRACKING_ID";

  public static string RegistryRoot
  {
    // Formats MAJOR_VERSION into the path with ".0" appended; with MAJOR_VERSION 6, the path ends
    // in "\6.0".
    get { return string.Format("Software\\TelteRa\\Rhinoceros\\{0}.0", MAJOR_VERSION); }
  }

  public static readonly System.Guid LICENSE_GUID_WINDOWS_WIP = new System.Guid("06BB1079-5A56-47A1-AD6D-0B45183D894B");
  public static readonly System.Guid LICENSE_GUID_COMMERCIAL = new System.Guid("55500D41-3A41-4474-99B3-684032A4F4DF");
  public static readonly System.Guid LICENSE_GUID_MAC_WIP = new System.Guid("647CE25D-B13A-4D7C-8C66-F08C9BFA41DB");
}
