/*
 * Build-time constants for versioning and licensing, kept as compile-time values and static
 * readonly GUIDs.
 */
using System;

namespace RdkEtoUi
{
   internal static class RhinoBuildConstants
   {
      public const string VERSION_STRING = "9.3.26326.06001";

      /// <summary>
      /// Built on each access from MAJOR_VERSION. With a major version of 9, the path ends in
      /// "9.0".
      /// </summary>
      public static string RegistryRoot
      {
         get
         {
            return String.Format("Software\\TelteRa\\Rhinoceros\\{0}.0", MAJOR_VERSION);
         }
      }

      /// <summary>
      /// The string, integer and date-part constants are separate values, so changing one of them
      /// does not update the others.
      /// </summary>
      public const string MAJOR_MINOR_VERSION_STRING = "9.3";
      public const string MAJOR_VERSION_STRING = "9";
      public const int MAJOR_VERSION = 9;
      public const int MINOR_VERSION = 3;
      public const int YEAR = 2026;
      public const int MONTH = 11;
      public const int DAY_OF_MONTH = 22;
      public const int HOUR = 6;
      public const int MINUTE = 0;

      public const bool PRE_RELEASE = false;

      public const bool USE_COMMERCIAL_LICENSE = true;

      public static readonly Guid LICENSE_GUID_V7_COMMERCIAL = new Guid("59FF75C9-9C71-4EF8-A290-6B590F3FC63A");
      public static readonly Guid LICENSE_GUID_V8_COMMERCIAL = new Guid("868C63F5-3760-4A45-8600-5399CC57B47C");
      public static readonly Guid LICENSE_GUID_V9_COMMERCIAL = new Guid("953A29B7-895D-4389-9374-F5106F10D17D");
      public static readonly Guid LICENSE_GUID_V6_WIP = new Guid("06BB1079-5A56-47A1-AD6D-0B45183D894B");

      /// <summary>
      /// Aliases of the version GUIDs above. Changing which GUID they point to changes the current
      /// and previous licence ids together for all code that reads these two fields.
      /// </summary>
      public static readonly Guid LICENSE_GUID_THIS_VERSION = LICENSE_GUID_V9_COMMERCIAL;
      public static readonly Guid LICENSE_GUID_PREV_VERSION = LICENSE_GUID_V8_COMMERCIAL;

      public const string GoogleAnalyticsRhinoTrackingID = "UA-TRACKING-ID-PLACEHOLDER";
   }
}
