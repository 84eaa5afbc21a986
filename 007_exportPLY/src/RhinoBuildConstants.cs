using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>Helps classes create a licensing ID for Rhino.</summary>
internal static class RhinoBuildConstants
{
  /// <summary>
  /// These constants are fixed at build time and are not read from the running host.
  /// </summary>
  public const string VERSION_STRING = "7.34.23267.11002";
  public const string MAJOR_MINOR_VERSION_STRING = "7.34";
  public const string MAJOR_VERSION_STRING = "7";
  public const int MAJOR_VERSION = 7;
  public const int MINOR_VERSION = 34;
  public const int YEAR = 2023;
  public const int MONTH = 9;
  public const int DAY_OF_MONTH = 24;
  public const int HOUR = 11;
  public const int MINUTE = 0;
  public const bool PRE_RELEASE = false;
  public const bool USE_COMMERCIAL_LICENSE = true;
  public const string GoogleAnalyticsRhinoTrackingID = "<google-analytics-tracking-id>";

  /// <summary>Unique ID to associate with Rhino Commercial version 6 that gets built and installed on a machine.</summary>
  public static readonly Guid LICENSE_GUID_V6_COMMERCIAL = new Guid("55500D41-3A41-4474-99B3-684032A4F4DF");
  /// <summary>Unique ID to associate with Rhino Commercial version 7 that gets built and installed on a machine.</summary>
  public static readonly Guid LICENSE_GUID_V7_COMMERCIAL = new Guid("59FF75C9-9C71-4EF8-A290-6B590F3FC63A");
  /// <summary>Unique ID to associate with Rhino Commercial version 6 work in process.</summary>
  public static readonly Guid LICENSE_GUID_V6_WIP = new Guid("06BB1079-5A56-47A1-AD6D-0B45183D894B");
  /// <summary>Unique ID for this specific version of Rhino</summary>
  public static readonly Guid LICENSE_GUID_THIS_VERSION = LICENSE_GUID_V7_COMMERCIAL;
  /// <summary>Unique ID for the previous version of Rhino</summary>
  public static readonly Guid LICENSE_GUID_PREV_VERSION = LICENSE_GUID_V6_COMMERCIAL;

  /// <summary>Gets the registry root to use for the current branded version of Rhino.</summary>
  public static string RegistryRoot { get { return string.Format("Software\\TelteRa\\Rhinoceros\\{0}.0", MAJOR_VERSION); } }
}
