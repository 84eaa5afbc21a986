/*
 * Holds fixed build identity: version text and numbers, build-time parts, release and licensing
 * flags, the settings registry path and license GUIDs, all read as static members with no mutable
 * state.
 */
using System;

internal static class RhinoBuildConstants
{
  /// <summary>
  /// The two shorter strings repeat this one's leading fields, and nothing here keeps them in step
  /// with MAJOR_VERSION and MINOR_VERSION.
  /// </summary>
  public const string VERSION_STRING = "6.11.18348.17061";
  public const string MAJOR_MINOR_VERSION_STRING = "6.11";
  public const string MAJOR_VERSION_STRING = "6";
  public const int MAJOR_VERSION = 6;
  public const int MINOR_VERSION = 11;
  public const int YEAR = 2018;
  public const int MONTH = 12;
  public const int DAY_OF_MONTH = 14;
  public const int HOUR = 17;
  public const int MINUTE = 6;

  public const bool PRE_RELEASE = false;
  public const bool USE_COMMERCIAL_LICENSE = true;
  /// <summary>
  /// Built from MAJOR_VERSION, so version 6 gives "Software\TelteRa\Rhinoceros\6.0"; minor releases
  /// share one settings key.
  /// </summary>
  public static string RegistryRoot => string.Format("Software\\TelteRa\\Rhinoceros\\{0}.0", MAJOR_VERSION);

  public const string GoogleAnalyticsRhinoTrackingID = "YOUR_TRACKING_ID";

  /// <summary>
  /// Guid cannot be const, so these are static readonly values created when the class is first
  /// used.
  /// </summary>
  public static readonly Guid LICENSE_GUID_WINDOWS_WIP = new Guid("06BB1079-5A56-47A1-AD6D-0B45183D894B");
  public static readonly Guid LICENSE_GUID_COMMERCIAL = new Guid("55500D41-3A41-4474-99B3-684032A4F4DF");
  public static readonly Guid LICENSE_GUID_MAC_WIP = new Guid("647CE25D-B13A-4D7C-8C66-F08C9BFA41DB");
}
