using System;
using Microsoft.Win32;
using Rhino;

#pragma warning disable 1591

internal static class RhinoBuildConstants
{
    public const String VERSION_STRING = "6.11.18317.13431";
    public const String MAJOR_MINOR_VERSION_STRING = "6.11";
    public const String MAJOR_VERSION_STRING = "6";
    public const Int32 MAJOR_VERSION = 6;
    public const Int32 MINOR_VERSION = 11;
    public const Int32 YEAR = 2018;
    public const Int32 MONTH = 11;
    public const Int32 DAY_OF_MONTH = 13;
    public const Int32 HOUR = 13;
    public const Int32 MINUTE = 43;
    public const Boolean PRE_RELEASE = false;
    public const Boolean USE_COMMERCIAL_LICENSE = true;
    public const String GoogleAnalyticsRhinoTrackingID = "<google-analytics-tracking-id>";

    public static string RegistryRoot {
        get { return string.Format("Software\\TelteRa\\Rhinoceros\\{0}.0", MAJOR_VERSION); } }

    public static readonly Guid LICENSE_GUID_WINDOWS_WIP = new Guid("06BB1079-5A56-47A1-AD6D-0B45183D894B");
    public static readonly Guid LICENSE_GUID_COMMERCIAL = new Guid("55500D41-3A41-4474-99B3-684032A4F4DF");
    public static readonly Guid LICENSE_GUID_MAC_WIP = new Guid("647CE25D-B13A-4D7C-8C66-F08C9BFA41DB");
}
