/*
 * Holds compile-time build identifiers, licensing flags and license GUIDs; the computed registry
 * path and the current and previous license aliases are derived from the other members.
 */
using System;

static class RhinoBuildConstants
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

  public const string GoogleAnalyticsRhinoTrackingID = "UA-000000-0";

  /// <summary>
  /// Rebuilt on each read; with MAJOR_VERSION 7 the key ends in "\7.0", so changing that constant
  /// moves it.
  /// </summary>
  public static string RegistryRoot
  {
    get { return string.Format("Software\\TelteRa\\Rhinoceros\\{0}.0", MAJOR_VERSION); }
  }

  public readonly static Guid LICENSE_GUID_V6_COMMERCIAL = new Guid("{55500D41-3A41-4474-99B3-684032A4F4DF}");
  public readonly static Guid LICENSE_GUID_V7_COMMERCIAL = new Guid("{59FF75C9-9C71-4EF8-A290-6B590F3FC63A}");
  public readonly static Guid LICENSE_GUID_V6_WIP = new Guid("{06BB1079-5A56-47A1-AD6D-0B45183D894B}");

  /// <summary>
  /// Static fields initialize in textual order, so these aliases must stay below the fields they
  /// copy or they would read Guid.Empty.
  /// </summary>
  public readonly static Guid LICENSE_GUID_THIS_VERSION = LICENSE_GUID_V7_COMMERCIAL;
  public readonly static Guid LICENSE_GUID_PREV_VERSION = LICENSE_GUID_V6_COMMERCIAL;
}
