// Stand-in for the host SDK's localization: the host runs in English, so each string is its own translation.
namespace Rhino.UI
{
  public static class Localization
  {
    /// <summary>The text in the host's language: English here, so the text itself.</summary>
    public static string Localize(this string english) => english;

    public static string LocalizeString(string english, int contextId) => english;

    public static string LocalizeString(string english, object assemblyOrObject, int contextId) => english;

    /// <summary>The unit's name: its English name, lower case (capitalized when asked), singular or plural, or its abbreviation.</summary>
    public static string UnitSystemName(UnitSystem units, bool capitalize, bool singular, bool abbreviate)
    {
      var name = abbreviate ? (units == UnitSystem.Millimeters ? "mm" : units == UnitSystem.Centimeters ? "cm" : units == UnitSystem.Meters ? "m"
        : units == UnitSystem.Inches ? "in" : units == UnitSystem.Feet ? "ft" : units.ToString().ToLowerInvariant())
        : singular ? units.ToString().ToLowerInvariant().TrimEnd('s') : units.ToString().ToLowerInvariant();
      return capitalize && name.Length > 0 ? char.ToUpperInvariant(name[0]) + name.Substring(1) : name;
    }

    /// <summary>The number in decimal form with that many decimal places (and the unit's name when asked).</summary>
    public static string FormatNumber(double x, UnitSystem units, DistanceDisplayMode mode, int precision, bool appendUnitSystemName) =>
      x.ToString("F" + System.Math.Max(0, precision), System.Globalization.CultureInfo.InvariantCulture) + (appendUnitSystemName ? " " + units.ToString().ToLowerInvariant() : "");

    /// <summary>A command's name in the host's language: its English name here.</summary>
    public static string LocalizeCommandName(string english) => english;

    public static LocalizeStringPair LocalizeCommandOptionName(string english, int contextId) => new LocalizeStringPair(english, english);

    public static LocalizeStringPair LocalizeCommandOptionValue(string english, int contextId) => new LocalizeStringPair(english, english);

    /// <summary>A command option value with its own context id for the option's local name (English here).</summary>
    public static LocalizeStringPair LocalizeCommandOptionValue(string english, int contextId, int localContextId) => new LocalizeStringPair(english, english);
  }
}
