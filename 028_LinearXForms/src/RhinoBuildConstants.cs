/*
 * Compile-time build constants: version numbers and strings, build time-stamp parts, release and
 * licence flags, and licence GUIDs. The this-version and previous-version licence fields are
 * aliases of the commercial GUIDs. Changing versions therefore means repointing those two fields,
 * not only the numbers.
 */
using System;

internal static class RhinoBuildConstants
{
  /// <summary>
  /// Built from MAJOR_VERSION on every read, so with MAJOR_VERSION at 7 the final key segment is
  /// "7.0".
  /// </summary>
  public static string RegistryRoot => string.Format("Software\\TelteRa\\Rhinoceros\\{0}.0", MAJOR_VERSION);

  public const string VERSION_STRING = "7.34.23267.11002";
  public const string MAJOR_MINOR_VERSION_STRING = "7.34";
  public const string MAJOR_VERSION_STRING = "7";
  public const Int32 MAJOR_VERSION = 7;
  public const Int32 MINOR_VERSION = 34;
  public const Int32 YEAR = 2023;
  public const Int32 MONTH = 9;
  public const Int32 DAY_OF_MONTH = 24;
  public const Int32 HOUR = 11;
  public const Int32 MINUTE = 0;
  public const bool PRE_RELEASE = false;
  public const bool USE_COMMERCIAL_LICENSE = true;
  public const string GoogleAnalyticsRhinoTrackingID = "<ANALYTICS_TRACKING_ID>";

  public static readonly Guid LICENSE_GUID_V6_COMMERCIAL = new Guid("55500D41-3A41-4474-99B3-684032A4F4DF");
  public static readonly Guid LICENSE_GUID_V7_COMMERCIAL = new Guid("59FF75C9-9C71-4EF8-A290-6B590F3FC63A");
  public static readonly Guid LICENSE_GUID_V6_WIP = new Guid("06BB1079-5A56-47A1-AD6D-0B45183D894B");
  public static readonly Guid LICENSE_GUID_THIS_VERSION = LICENSE_GUID_V7_COMMERCIAL;
  public static readonly Guid LICENSE_GUID_PREV_VERSION = LICENSE_GUID_V6_COMMERCIAL;
}
