#pragma warning disable 1591
using System;

internal static class RhinoBuildConstants
{
  public static string RegistryRoot
  {
    // The format adds ".0" to the major version, so with MAJOR_VERSION 6 the path ends in "6.0".
    // Each escaped backslash becomes a single one in the path.
    get { return String.Format("Software\\TelteRa\\Rhinoceros\\{0}.0", MAJOR_VERSION); }
  }

  public const string VERSION_STRING = "6.11.18317.13431";
  public static readonly Guid LICENSE_GUID_WINDOWS_WIP = new Guid("06BB1079-5A56-47A1-AD6D-0B45183D894B");
  public static readonly Guid LICENSE_GUID_COMMERCIAL = new Guid("55500D41-3A41-4474-99B3-684032A4F4DF");
  public static readonly Guid LICENSE_GUID_MAC_WIP = new Guid("647CE25D-B13A-4D7C-8C66-F08C9BFA41DB");

  /// <summary>
  /// These strings are literals, not derived from MAJOR_VERSION and MINOR_VERSION, so any version
  /// change must update them together.
  /// </summary>
  public const string MAJOR_MINOR_VERSION_STRING = "6.11";
  public const string MAJOR_VERSION_STRING = "6";
  public const int MAJOR_VERSION = 6;
  public const int MINOR_VERSION = 11;
  public const int YEAR = 2018;
  public const int MONTH = 11;
  public const int DAY_OF_MONTH = 13;
  public const int HOUR = 13;
  public const int MINUTE = 43;
  /// <summary>
  /// As constants, these flags fix at compile time which side of any test on them runs.
  /// </summary>
  public const bool PRE_RELEASE = false;
  public const bool USE_COMMERCIAL_LICENSE = true;
  public const string GoogleAnalyticsRhinoTrackingID = "UA-XXXXXX-X";
}
