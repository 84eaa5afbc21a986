// Stand-in for the host SDK's localization: the host runs in English, so each string is its own translation.
namespace Rhino.UI
{
  public static class Localization
  {
    public static string LocalizeString(string english, int contextId) => english;

    public static string LocalizeString(string english, object assemblyOrObject, int contextId) => english;

    /// <summary>The number in decimal form with that many decimal places (and the unit's name when asked).</summary>
    public static string FormatNumber(double x, UnitSystem units, DistanceDisplayMode mode, int precision, bool appendUnitSystemName) =>
      x.ToString("F" + System.Math.Max(0, precision), System.Globalization.CultureInfo.InvariantCulture) + (appendUnitSystemName ? " " + units.ToString().ToLowerInvariant() : "");

    public static LocalizeStringPair LocalizeCommandOptionName(string english, int contextId) => new LocalizeStringPair(english, english);

    public static LocalizeStringPair LocalizeCommandOptionValue(string english, int contextId) => new LocalizeStringPair(english, english);
  }
}
