// Stand-in for the host SDK's localization: the host runs in English, so each string is its own translation.
namespace Rhino.UI
{
  public static class Localization
  {
    public static string LocalizeString(string english, int contextId) => english;

    public static string LocalizeString(string english, object assemblyOrObject, int contextId) => english;

    public static LocalizeStringPair LocalizeCommandOptionName(string english, int contextId) => new LocalizeStringPair(english, english);

    public static LocalizeStringPair LocalizeCommandOptionValue(string english, int contextId) => new LocalizeStringPair(english, english);
  }
}
