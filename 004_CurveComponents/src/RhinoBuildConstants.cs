/*
 * Compile-time constants describing the Rhino build this project targets: version strings and
 * numbers, build timestamp fields, release and licensing switches, and license GUIDs.
 */
using System;

internal static class RhinoBuildConstants
{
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

    public static readonly System.Guid LICENSE_GUID_V6_COMMERCIAL = new System.Guid("55500D41-3A41-4474-99B3-684032A4F4DF");
    public static readonly System.Guid LICENSE_GUID_V7_COMMERCIAL = new System.Guid("59FF75C9-9C71-4EF8-A290-6B590F3FC63A");
    public static readonly System.Guid LICENSE_GUID_V6_WIP = new System.Guid("06BB1079-5A56-47A1-AD6D-0B45183D894B");

    /// <summary>
    /// The current and previous license GUIDs alias the V7 and V6 commercial entries.
    /// </summary>
    public static readonly System.Guid LICENSE_GUID_THIS_VERSION = LICENSE_GUID_V7_COMMERCIAL;
    public static readonly System.Guid LICENSE_GUID_PREV_VERSION = LICENSE_GUID_V6_COMMERCIAL;

    public const string GoogleAnalyticsRhinoTrackingID = "YOUR_TRACKING_ID";
    /// <summary>
    /// Rebuilt on each get from MAJOR_VERSION_STRING, so the registry path ends in the major
    /// version followed by ".0".
    /// </summary>
    public static string RegistryRoot { get { return $"Software\\TelteRa\\Rhinoceros\\{MAJOR_VERSION_STRING}.0"; } }
}
