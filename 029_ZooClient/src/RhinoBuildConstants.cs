using System;

// used to keep all of the build version numbers and guids in one place
static class RhinoBuildConstants
{
  /// <summary>
  /// These version values must be kept in step with each other.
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

  public const string GoogleAnalyticsRhinoTrackingID = "UA-000000-00";

  /// <summary>
  /// The registry key uses the major version only, e.g. Software\TelteRa\Rhinoceros\7.0 for version
  /// 7.
  /// </summary>
  public static string RegistryRoot => $@"Software\TelteRa\Rhinoceros\{MAJOR_VERSION}.0";

  public static readonly Guid LICENSE_GUID_V6_COMMERCIAL = new Guid("55500D41-3A41-4474-99B3-684032A4F4DF");
  public static readonly Guid LICENSE_GUID_V7_COMMERCIAL = new Guid("59FF75C9-9C71-4EF8-A290-6B590F3FC63A");

  public static readonly Guid LICENSE_GUID_V6_WIP = new Guid("06BB1079-5A56-47A1-AD6D-0B45183D894B");


  /// <summary>
  /// Other code compares request product ids against these two values to decide whether cloud
  /// sign-in is offered, and this version's id is sent in refresh requests.
  /// </summary>
  public static readonly Guid LICENSE_GUID_THIS_VERSION = LICENSE_GUID_V7_COMMERCIAL;
  public static readonly Guid LICENSE_GUID_PREV_VERSION = LICENSE_GUID_V6_COMMERCIAL;
}
